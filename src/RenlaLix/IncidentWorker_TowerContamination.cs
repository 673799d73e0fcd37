/*
 * Contaminates one random water tower on a map. Candidates are towers in pipe nets without a
 * filter that still hold water and are not already contaminated. The same query gates whether the
 * incident can fire.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

internal class IncidentWorker_TowerContamination : IncidentWorker
{
    /// <summary>
    /// Nets with a filter are skipped entirely. A tower that is already contaminated, or that
    /// stores no water, cannot be picked.
    /// </summary>
    public IEnumerable<CompWaterStorage> pango(Map map)
    {
        return DubUtils.PipeNet(map).PipeNets.Where(x => x.WaterTowers.Any() && !x.HasFilter)
            .SelectMany(x => x.WaterTowers).Where(x => x.WaterQuality != ContaminationLevel.Contaminated && x.WaterStorage > 0);
    }

    public override bool CanFireNowSub(IncidentParms parms)
    {
        var map = (Map)parms.target;
        return pango(map).Any();
    }

    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;
        _ = map.GetComponent<MapComponent_Hygiene>();
        if (!pango(map).TryRandomElement(out var pipe))
        {
            return false;
        }

        // The letter targets the tower's building rather than the comp.
        pipe.WaterQuality = ContaminationLevel.Contaminated;
        SendStandardLetter(parms, pipe.parent);
        return true;
    }
}
