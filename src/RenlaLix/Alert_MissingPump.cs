/*
 * Raises a medium alert for a plumbing net on a player home map that has water wells but no pumps,
 * pointing at the first well of the first such net.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Alert_MissingPump : Alert
{
    public Alert_MissingPump()
    {
        defaultLabel = "Alert_MissingPump".Translate();
        defaultExplanation = "Alert_MissingPumpDesc".Translate();
    }

    public override AlertPriority Priority => AlertPriority.Medium;

    public override AlertReport GetReport()
    {
        foreach (var map in Find.Maps)
        {
            if (!map.IsPlayerHome)
            {
                continue;
            }

            foreach (var item in map.PipeNet().PipeNets)
            {
                // NullOrEmpty treats a null list like an empty one, so a net whose well list is
                // null is never flagged, and one with a null pump list counts as pumpless.
                if (!item.WaterWells.NullOrEmpty() && item.WaterPumps.NullOrEmpty())
                {
                    // The check above guarantees at least one well, so FirstOrDefault is not null
                    // here.
                    return AlertReport.CulpritIs(item.WaterWells.FirstOrDefault().parent);
                }
            }
        }

        return false;
    }
}
