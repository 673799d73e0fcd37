/*
 * Runs a pawn's work on a Rimatomics research bench's current project step. The pawn reserves and
 * walks to the bench's interaction cell, then works for up to 4000 ticks. Each tick, the step's
 * work type picks both the speed stat and the skill trained. That speed is scaled by the bench's
 * ResearchSpeedFactor and passed to Bench.ResearchPerformed.
 */
using RimWorld;
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace Rimatomics
{
	public class JobDriver_RimatomicsResearch : JobDriver
	{
		private const int JobEndInterval = 4000;

		private RimatomicResearchDef Proj => Bench.currentProj;

		private Building_RimatomicsResearchBench Bench => (Building_RimatomicsResearchBench)TargetThingA;

		public override bool TryMakePreToilReservations(bool errorOnFailed)
		{
			return pawn.Reserve(job.targetA, job);
		}

		public override IEnumerable<Toil> MakeNewToils()
		{
			this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
			yield return Toils_Reserve.Reserve(TargetIndex.A);
			yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell);
			// The step is captured once at this point, so later checks against Proj.CurrentStep
			// detect that the project moved to a different step.
			var step = Proj.CurrentStep;
			var research = new Toil();
			research.tickAction = delegate
			{
				var actor = research.actor;
				// A work type other than these three adds no progress, but comfort is still
				// gained.
				if (step.WorkType == DubDef.Research)
				{
					var num = actor.GetStatValue(StatDefOf.ResearchSpeed);
					num *= TargetThingA.GetStatValue(StatDefOf.ResearchSpeedFactor);
					Bench.ResearchPerformed(num, actor, Bench);
					actor.skills.GetSkill(SkillDefOf.Intellectual).Learn(0.11f);
				}
				else if (step.WorkType == DubDef.Crafting)
				{
					var num = actor.GetStatValue(DubDef.CraftingResearchSpeed);
					num *= TargetThingA.GetStatValue(StatDefOf.ResearchSpeedFactor);
					Bench.ResearchPerformed(num, actor, Bench);
					actor.skills.GetSkill(SkillDefOf.Crafting).Learn(0.11f);
				}
				else if (step.WorkType == DubDef.Construction)
				{
					var num = actor.GetStatValue(DubDef.ConstructionResearchSpeed);
					num *= TargetThingA.GetStatValue(StatDefOf.ResearchSpeedFactor);
					Bench.ResearchPerformed(num, actor, Bench);
					actor.skills.Learn(SkillDefOf.Construction, 0.11f);
				}

				actor.GainComfortFromCellIfPossible();
			};
			// Each failure condition is re-checked while the toil runs. The job stops if the
			// project is cleared, if the step's work type changes, or if the step can no longer be
			// done at this bench.
			research.FailOn(() => Proj == null);
			research.FailOn(() => step.WorkType != Proj.CurrentStep.WorkType);
			research.FailOn(() => !step.CanBeResearchedAt(Bench, false));
			// Steps that list required research facilities are not worked by this driver.
			research.FailOn(() => !Proj.CurrentStep.requiredResearchFacilities.NullOrEmpty());
			research.FailOnCannotTouch(TargetIndex.A, PathEndMode.InteractionCell);
			research.WithEffect(DubDef.RimatomicsResearchEffect, TargetIndex.A);
			// The bar shows the captured step's progress, not the project's current step.
			research.WithProgressBar(TargetIndex.A, () => Bench.Research.GetProgressPct(step));
			research.defaultCompleteMode = ToilCompleteMode.Delay;
			research.defaultDuration = JobEndInterval;
			yield return research;
			yield return Toils_General.Wait(2);
		}
	}
}
