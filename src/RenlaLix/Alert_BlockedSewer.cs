/*
 * Raises a high-priority alert when, on a player home map, a plumbing net has sewers that are all
 * blocked. Maps and their nets are scanned in order, the first matching net wins, and its first
 * blocked sewer becomes the culprit.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Alert_BlockedSewer : Alert
{
    public Alert_BlockedSewer()
    {
        defaultLabel = "BlockedSewage".Translate();
        defaultExplanation = "BlockedSewageDesc".Translate();
    }

    public override AlertPriority Priority => AlertPriority.High;

    public override AlertReport GetReport()
    {
        var maps = Find.Maps;
        for (var i = 0; i < maps.Count; i++)
        {
            if (!maps[i].IsPlayerHome)
            {
                continue;
            }

            foreach (var net in maps[i].PipeNet().PipeNets)
            {
                if (!net.Sewers.All(x => x.Blocked))
                {
                    continue;
                }

                // All returns true for a net with no sewers, so this lookup comes back null there
                // and such a net is skipped instead of flagged.
                var first = net.Sewers.FirstOrDefault(x => x.Blocked);
                if (first != null)
                {
                    return AlertReport.CulpritIs(first.parent);
                }
            }
        }

        return false;
    }
}
