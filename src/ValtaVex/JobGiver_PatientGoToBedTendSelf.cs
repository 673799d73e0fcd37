/*
 * Gives a wounded pawn wearing a MedicalKit a TendSelf job at a patient bed, adding the best
 * medicine as the second target when some is needed and found. Each guard returns NoJob: no
 * medical rest needed, not to be tended by the player now, no kit, or no bed.
 */
using RimWorld;
using System.Linq;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class JobGiver_PatientGoToBedTendSelf : ThinkNode
    {

        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
			if (!HealthAIUtility.ShouldSeekMedicalRest(pawn))
			{
				return ThinkResult.NoJob;
			}
			if (!HealthAIUtility.ShouldBeTendedNowByPlayer(pawn))
			{
				return ThinkResult.NoJob;
			}
			if(!pawn.apparel.WornApparel.Any(x => x.def == ThingDef.Named("MedicalKit")))
			{
				return ThinkResult.NoJob;
			}
			Thing thing = RestUtility.FindPatientBedFor(pawn);
			if (thing == null)
			{
				return ThinkResult.NoJob;
			}
			Job job;
			Thing thing2 = null;
			if (Medicine.GetMedicineCountToFullyHeal(pawn) > 0)
			{
				thing2 = HealthAIUtility.FindBestMedicine(pawn, pawn);
			}
			if (thing2 != null)
			{
				job = new Job(DefDatabase<JobDef>.GetNamed("TendSelf", true), thing, thing2);
			}
			else
			{
				job = new Job(DefDatabase<JobDef>.GetNamed("TendSelf", true), thing);
			}
			return new ThinkResult(job, this, null);
		}
	}
}
