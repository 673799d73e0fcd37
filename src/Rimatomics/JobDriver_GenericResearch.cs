/*
 * Has a pawn work at a building that carries a CompResearchFacility. The pawn stands on the
 * building's interaction cell; if there is none, it reserves and walks to a random adjacent
 * reachable cell stored in target C. A supervising toil then runs for up to 6000 ticks. Each tick
 * it lowers the facility's Progress counter by the pawn's research speed. When Progress drops
 * below zero, the pawn gains a completion or breakthrough memory and Progress is reset.
 */
using Verse;
using Verse.AI;
using RimWorld;
using System.Collections.Generic;

namespace Rimatomics
{
    class JobDriver_GenericResearch : JobDriver
    {

        public CompResearchFacility Facility
        {
            get
            {
                return TargetThingA.TryGetComp<CompResearchFacility>();
            }
        }

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            // Allows up to two pawns to hold target A at the same time.
            return pawn.Reserve(job.targetA, job, 2, 0);
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            this.EndOnDespawnedOrNull(TargetIndex.A);

            // Interact if possible, else goto random adjacent cell and face target.
            if (TargetThingA.def.hasInteractionCell)
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell);
            else
            {
                // The chosen cell is written into TargetIndex.C, which the next two toils use.
                Toil Adjacent = Toils_Misc.FindRandomAdjacentReachableCell(TargetIndex.A, TargetIndex.C);
                yield return Adjacent;
                // Reserving C keeps a second worker from picking the same standing cell.
                yield return Toils_Reserve.Reserve(TargetIndex.C);
                yield return Toils_Goto.GotoCell(TargetIndex.C, PathEndMode.OnCell);
            }
            var supervise = new Toil();
            supervise.tickAction = delegate
            {
                // The pawn faces the nearest occupied cell every tick, so the toil sets
                // handlingFacing below.
                pawn.rotationTracker.FaceCell(TargetA.Thing.OccupiedRect().ClosestCellTo(pawn.Position));
                Pawn actor = supervise.actor;

                // The job ends as Incompletable whenever Used returns true for the pawn's
                // Intellectual level and the facility's Fails value.
                if (Facility.Used(actor.skills.GetSkill(SkillDefOf.Intellectual).Level, Facility.Fails))
                {
                    EndJobWith(JobCondition.Incompletable);
                    return;
                }

                // Do Work
                float num = actor.GetStatValue(StatDefOf.ResearchSpeed);
                // At research speed 1 and difficulty factor 1, one 6000-tick toil removes 49.5
                // points, so a reset value of 10000 takes about 202 toils.
                num *= 0.00825f;
                num *= Find.Storyteller.difficulty.researchSpeedFactor;
                if (DebugSettings.fastResearch)
                {
                    num *= 500f;
                }
                actor.records.AddTo(RecordDefOf.ResearchPointsResearched, num);

                // Progress is read into a local, decreased, then written back through the
                // property.
                var progress = Facility.Progress;
                progress -= num;
                Facility.Progress = progress;
                if (Facility.Progress < 0f)
                {
                    // 2% chance to break through
                    if (Rand.Chance(0.02f))
                    {
                        actor.needs.mood.thoughts.memories.TryGainMemory(ThoughtDef.Named("ResearchBreakthrough"));
                    }
                    else
                    {
                        actor.needs.mood.thoughts.memories.TryGainMemory(ThoughtDef.Named("ResearchCompleted"));
                    }
                    // Reset the thing. Needs to be randomized at least a bit to prevent the same cycle every time.
                    Facility.Progress = Rand.Range(10000, 20000);
                }
                // Intellectual XP is granted every tick, whether or not progress was reset this
                // tick.
                actor.skills.Learn(SkillDefOf.Intellectual, 0.1f);
                
            };
            supervise.handlingFacing = true;
            supervise.defaultCompleteMode = ToilCompleteMode.Delay;
            supervise.defaultDuration = 6000;
            // The power check runs only when powerComp is non-null, so an unpowered facility fails
            // only through IsSafe.
            supervise.FailOn(() => !Facility.IsSafe || Facility.powerComp != null && !Facility.powerComp.PowerOn);
            supervise.activeSkill = () => SkillDefOf.Intellectual;
            supervise.socialMode = RandomSocialMode.Normal;
            yield return supervise;

            // If it doesn't have an interaction cell, release the reserved C cell
            if (!TargetThingA.def.hasInteractionCell)
                yield return Toils_Reserve.Release(TargetIndex.C);
        }
    }
}
