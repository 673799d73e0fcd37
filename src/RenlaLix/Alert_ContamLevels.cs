/*
 * Reports the first fully polluted water source on a player home map: inlets in the plumbing nets
 * are checked before primitive wells. The culprit's pollution log is stored in pl so
 * GetExplanation can fill it into the description, which means GetReport must run before the
 * explanation is shown.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Alert_ContamLevels : Alert
{
    /// <summary>
    /// Pollution log of the last culprit found; it is only written when a culprit is returned, so
    /// otherwise it keeps its previous text.
    /// </summary>
    private string pl;

    public Alert_ContamLevels()
    {
        defaultLabel = "ContaminationAlert".Translate();
        defaultExplanation = "ContaminationAlertDesc".Translate();
    }

    public override TaggedString GetExplanation()
    {
        return "ContaminationAlertDesc".Translate(pl);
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

            // A PollutionPct of 1 or more counts as fully polluted; wells from all nets of the map
            // are flattened in net order and the first match is taken.
            var compWaterInlet = maps[i].PipeNet().PipeNets.SelectMany((PlumbingNet x) => x.WaterWells).FirstOrDefault(x => x.PollutionPct >= 1f);
            if (compWaterInlet != null)
            {
                pl = compWaterInlet.PolutionLog;
                return AlertReport.CulpritIs(compWaterInlet.parent);
            }

            // Primitive wells are found through the map's lister by def, not through the pipe
            // nets.
            var compBaseWell = from x in maps[i].listerThings.ThingsOfDef(DubDef.PrimitiveWell)
                select x.TryGetComp<CompBaseWell>() into x
                where x.PollutionPct >= 1f
                select x;
            // The query is lazy, so Any and First each run it again; an empty result moves the
            // scan on to the next map.
            if (!compBaseWell.Any())
            {
                continue;
            }

            var first = compBaseWell.First();
            pl = first.PolutionLog;
            return AlertReport.CulpritIs(first.parent);
        }

        return false;
    }
}
