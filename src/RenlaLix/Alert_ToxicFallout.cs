/*
 * Raises a high-priority alert while a toxic fallout condition on a player home map is still
 * recent. It returns a plain true report, so no culprit thing is selected.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Alert_ToxicFallout : Alert
{
    public Alert_ToxicFallout()
    {
        defaultLabel = "DBHFalloutWarning".Translate();
        defaultExplanation = "DBHFalloutWarningEx".Translate();
    }

    public override AlertPriority Priority => AlertPriority.High;

    public override AlertReport GetReport()
    {
        foreach (var map in Find.Maps)
        {
            if (!map.IsPlayerHome)
            {
                continue;
            }

            var gameCondition_ToxicFallout = map.GameConditionManager.ActiveConditions.OfType<GameCondition_ToxicFallout>().FirstOrDefault();
            // Only the first active fallout condition of the map is checked, and the alert drops
            // once more than 120000 ticks have passed since that condition started.
            if (gameCondition_ToxicFallout != null && gameCondition_ToxicFallout.TicksPassed <= 120000)
            {
                return true;
            }
        }

        return false;
    }
}
