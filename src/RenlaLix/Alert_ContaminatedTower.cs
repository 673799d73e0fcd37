/*
 * Raises a critical alert when a player home map has a water tower in its plumbing nets whose
 * water quality is Contaminated, naming the first such tower as the culprit.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Alert_ContaminatedTower : Alert
{
    public Alert_ContaminatedTower()
    {
        defaultLabel = "ContaminatiedTowerAlert".Translate();
        defaultExplanation = "ContaminatiedTowerAlertDesc".Translate();
    }

    public override AlertPriority Priority => AlertPriority.Critical;

    public override AlertReport GetReport()
    {
        var maps = Find.Maps;
        for (var i = 0; i < maps.Count; i++)
        {
            if (!maps[i].IsPlayerHome)
            {
                continue;
            }

            var mapComponent_Hygiene = maps[i].GetComponent<MapComponent_Hygiene>();
            // Towers from all nets of the map are flattened in net order, so the culprit is the
            // first contaminated tower found; a map without one falls through to the next map.
            var compWaterStorage = maps[i].PipeNet().PipeNets.SelectMany((PlumbingNet x) => x.WaterTowers).FirstOrDefault(x => x.WaterQuality == ContaminationLevel.Contaminated);
            if (compWaterStorage != null)
            {
                return AlertReport.CulpritIs(compWaterStorage.parent);
            }
        }

        return false;
    }
}
