/*
 * Raises a medium alert for a player-owned hot water tank on a player home map whose heater
 * temperature has fallen to 0.15 or lower, naming the first such tank as the culprit.
 */
using System.Linq;
using DubCore;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Alert_WaterTemp : Alert
{
    public Alert_WaterTemp()
    {
        defaultLabel = "LowWaterTemp".Translate();
        defaultExplanation = "LowWaterTempDesc".Translate();
    }

    public override AlertPriority Priority => AlertPriority.Medium;

    public override AlertReport GetReport()
    {
        var maps = Find.Maps;
        for (var i = 0; i < maps.Count; i++)
        {
            if (!maps[i].IsPlayerHome)
            {
                continue;
            }

            // Tanks are filtered by faction as well as temperature, so tanks of other factions on
            // the map never trigger the alert.
            var heatStore = maps[i].PipeNet().PipeNets.SelectMany((PlumbingNet x) => x.HotWaterTanks).FirstOrDefault(delegate(HeatStore x)
            {
                // The bound is inclusive: a HeaterTemp of exactly 0.15 already counts as low.
                return (x as ThingComp).parent.Faction == Faction.OfPlayer && x.HeaterTemp <= 0.15f;
            });
            if (heatStore != null)
            {
                return AlertReport.CulpritIs((heatStore as ThingComp).parent);
            }
        }

        return false;
    }
}
