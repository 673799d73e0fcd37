/*
 * Finds latrines holding sewage and septic tanks flagged EmptyNow, and gives each the matching
 * empty job.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_EmptySewage : WorkGiver_Scanner
{
    public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
    {
        // Scans every thing on the map on each call. TryGetComp gives null for things without a
        // CompSepticTank, and the == true test rejects that null.
        return pawn.Map.listerThings.AllThings.Where(t => t is Building_Latrine { sewage: > 0f } || t.TryGetComp<CompSepticTank>()?.EmptyNow == true);
    }

    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        if (t.IsForbidden(pawn) || !pawn.CanReserve(t, 1, -1, null, forced))
        {
            return null;
        }
        return JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed(t is Building_Latrine ? "DBHEmptyLatrine" : "DBHEmptySepticTank"), t);
    }
}
