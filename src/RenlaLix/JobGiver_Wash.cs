/*
 * Sends a pawn with low hygiene to the closest working basin or bath that it may use and reserve.
 */
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobGiver_Wash : ThinkNode_JobGiver
{
    public override float GetPriority(Pawn pawn)
    {
        // Returns 8 below a hygiene level of 0.3, else 0, which is below the 9.5 returned by the
        // toilet givers.
        return pawn.needs?.TryGetNeed<Need_Hygiene>()?.CurLevel < 0.3f ? 8f : 0f;
    }

    public override Job TryGiveJob(Pawn pawn)
    {
        if (GetPriority(pawn) <= 0f)
        {
            return null;
        }
        // Only Basin and Bath fixtures qualify; other fixture types are skipped even when they are
        // working.
        Thing fixture = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial), PathEndMode.InteractionCell, TraverseParms.For(pawn), 9999f,
            t => t is Building_AssignableFixture f && (f.fixture == FixtureType.Basin || f.fixture == FixtureType.Bath) && f.Working().Accepted && f.PawnAllowed(pawn).Accepted && !t.IsForbidden(pawn) && pawn.CanReserve(t));
        return fixture == null ? null : JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHWash"), fixture);
    }
}
