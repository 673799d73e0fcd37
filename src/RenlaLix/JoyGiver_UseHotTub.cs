/*
 * Offers a hot tub joy job, also during gatherings, only for a working tub that allows the pawn,
 * is not forbidden to it, and can be reached and reserved.
 */
using Verse;
using Verse.AI;
using RimWorld;

namespace RenlaLix
{
    public class JoyGiver_UseHotTub : JoyGiver_InteractBuilding
    {
        public override bool CanDoDuringGathering => true;
        public override Job TryGivePlayJob(Pawn pawn, Thing t)
        {
            if (t is Building_HotTub tub)
            {
                if (tub.Working().Accepted && tub.PawnAllowed(pawn).Accepted)
                {
                    if (!t.IsForbidden(pawn))
                    {
                        // The tub must be reachable onto its cell at Danger.Some, with the
                        // reservation allowing up to two pawns.
                        if (pawn.CanReserveAndReach(tub, PathEndMode.OnCell, Danger.Some, 2, 0))
                        {
                            return JobMaker.MakeJob(def.jobDef, t);
                        }
                    }
                }
            }

            return null;
        }
    }
}
