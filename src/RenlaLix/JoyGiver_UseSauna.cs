/*
 * Decides when a pawn may have a sauna session. CanInteractWith screens the pawn and the building,
 * and TryGivePlayJob requires a sauna-role room and a pawn without heatstroke. The job it makes
 * has the sauna as A, a seat's position as B and the seat itself as C, the three targets
 * JobDriver_UseSauna reserves.
 */
using Verse;
using Verse.AI;
using RimWorld;
using ValtaVex;

namespace RenlaLix
{
    public class JoyGiver_UseSauna : JoyGiver_InteractBuilding
    {
        public override bool CanInteractWith(Pawn pawn, Thing t, bool inBed)
        {
            if (!base.CanInteractWith(pawn, t, inBed))
            {
                return false;
            }
            // Suited-up pawns and pawns rejected by a gender restriction comp are refused; a pawn
            // in bed must be able to watch the sauna from that bed.
            if (pawn.SuitedUp())
            {
                return false;
            }

            var allowed = t.TryGetComp<CompGenderRestrict>();
            if (allowed != null && !allowed.PawnAllowed(pawn))
            {
                return false;
            }
            if (inBed)
            {
                Building_Bed bed = pawn.CurrentBed();
                return WatchBuildingUtility.CanWatchFromBed(pawn, bed, t);
            }
            return true;
        }

        public override Job TryGivePlayJob(Pawn pawn, Thing t)
        {
            var room = t.GetRoom();
            if (room.Role != DubDef.SaunaRoom)
            {
                return null;
            }
            if (pawn.health.hediffSet.HasHediff(HediffDefOf.Heatstroke))
            {
                return null;
            }
            
            // Seats are tried in random order. The first sittable building whose spot can be
            // reserved is chosen, and finding none gives null.
            foreach (Thing thing in room.ContainedAndAdjacentThings.InRandomOrder())
            {
                if (thing is Building building && building.def.building.isSittable && pawn.CanReserveSittableOrSpot(building.Position))
                {
                    return JobMaker.MakeJob(def.jobDef, t, building.Position, building);
                }
            }
            return null;
        }
    }
}
