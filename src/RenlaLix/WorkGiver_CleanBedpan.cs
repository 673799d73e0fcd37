/*
 * Offers a cleaning job for each DBH_Bedpan thing that the pawn may use and reserve.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_CleanBedpan : WorkGiver_Scanner
{
    /// <summary>
    /// The def is looked up by name each time this property is read.
    /// </summary>
    public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForDef(ThingDef.Named("DBH_Bedpan"));

    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        return !t.IsForbidden(pawn) && pawn.CanReserve(t, 1, -1, null, forced) ? JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHCleanBedpan"), t) : null;
    }
}
