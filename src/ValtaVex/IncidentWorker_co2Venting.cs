/*
 * Incident that breaks down one active air outlet whose gas grid holds more than 10000 of gas
 * index 1 across its tanks. It flags that outlet with co2incident and sends the def's letter.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ValtaVex;

public class IncidentWorker_co2Venting : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;

        // Same filter as the toxic venting incident, but summing Gas(1) instead of Gas(4).
        var activeOutlets = map.listerThings.ThingsOfDef(DubDef.airOutlet).OfType<Building_AirOutlet>().Where(x => x.Active && SiphonWokers.AllStorageTanks(PipeType.Gas, map, x.GasGridID, 1).Sum(g => g.Gas(1)) > 10000f).ToList();
        if (activeOutlets.NullOrEmpty())
        {
            return false;
        }

        var targetOutlet = activeOutlets.RandomElement();
        targetOutlet.co2incident = true;
        // The co2incident flag is set before the breakdown, so it is already in place when the
        // breakdown runs.
        targetOutlet.GetComp<CompBreakdownable>()?.DoBreakdown();
        Find.LetterStack.ReceiveLetter(def.letterLabel, def.letterText, LetterDefOf.ThreatSmall, new TargetInfo(targetOutlet.Position, map));
        return true;
    }
}
