/*
 * Offers a fix job for each thing in the blockage manager's blockedThings that the pawn may use
 * and reserve.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_FixBlockage : WorkGiver_Scanner
{
    public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
    {
        return DubUtils.Hygiene(pawn.Map).blockageManager.blockedThings;
    }

    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        // The reservation check allows one pawn per thing.
        return !t.IsForbidden(pawn) && pawn.CanReserve(t, 1, -1, null, forced) ? JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHFixBlockage"), t) : null;
    }
}
