/*
 * Raises a medium alert for a plumbing net on a player home map that has pumps but no water
 * towers, pointing at the first pump of the first such net.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Alert_MissingTower : Alert
{
    public Alert_MissingTower()
    {
        defaultLabel = "Alert_MissingTower".Translate();
        defaultExplanation = "Alert_MissingTowerDesc".Translate();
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
                // Only nets with at least one pump and zero towers are flagged, so the pump list
                // is known to be non-empty when its first entry is read.
                if (item.WaterPumps.Any() && !item.WaterTowers.Any())
                {
                    return AlertReport.CulpritIs(item.WaterPumps.FirstOrDefault().parent);
                }
            }
        }

        return false;
    }
}
