/*
 * Offers the Rimatomics research job at a research bench whose current step matches this giver's
 * work type and lists no required research facilities. The bench must be powered unless it has no
 * power trader. Only one pawn may reserve it, and the job is reached at the interaction cell.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace Rimatomics
{
    // One giver def per work type: each takes the benches whose current step needs its work type.
    public class WorkGiver_RimatomicsResearch : WorkGiver_Scanner
    {
        public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial);

        public override PathEndMode PathEndMode => PathEndMode.InteractionCell;

        public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            // The pattern matches bind bench and step before the later tests use them, so the
            // order of these conditions matters.
            if (t is not Building_RimatomicsResearchBench bench || bench.currentProj?.CurrentStep is not ResearchStepDef step || step.WorkType != def.workType
                || !step.requiredResearchFacilities.NullOrEmpty() || !step.CanBeResearchedAt(bench, false) || !pawn.CanReserve(t, 1, -1, null, forced))
            {
                return null;
            }

            return JobMaker.MakeJob(DubDef.RimatomicsResearch, t);
        }
    }
}
