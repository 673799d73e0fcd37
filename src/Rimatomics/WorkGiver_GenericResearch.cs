/*
 * Offers the generic research job at an artificial building with a research facility comp, under
 * three conditions. The building must not be broken down and must be powered if it has a power
 * trader. The pawn must be able to reserve it, with up to two pawns allowed on one reservation.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace Rimatomics
{
    public class WorkGiver_GenericResearch : WorkGiver_Scanner
    {
        public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial);

        public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            var facility = t.TryGetComp<CompResearchFacility>();
            if (facility == null || !facility.IsSafe || facility.powerComp != null && !facility.powerComp.PowerOn || !pawn.CanReserve(t, 2, 0, null, forced))
            {
                return null;
            }

            return JobMaker.MakeJob(DubDef.GenericResearch, t);
        }
    }
}
