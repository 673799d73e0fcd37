/*
 * Sends the pawn to talk with another pawn in target A, built as six toils yielded in fixed order
 * from a loop over a switch. The first toil only carries fail checks: target gone, in a mental
 * state, not awake, or the pawn itself. The pawn then walks to the target's interaction cell,
 * waits until it can interact, tries a BuildRapport interaction held for 350 ticks, stamps the
 * last-interaction time, and ends with an empty toil.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;
using UnityEngine;

namespace ValtaVex
{
    public class JobDriver_ShrinkPatient : JobDriver
    {
		public override bool TryMakePreToilReservations(bool errorOnFailed)
		{
			return this.pawn.Reserve(this.job.targetA, this.job, 1, -1, null, true);
		}

		public override IEnumerable<Toil> MakeNewToils()
        {
            int num;
            // The counter advances through num, so i takes each value from 0 to 5 once and each
            // case yields exactly one toil.
            for (int i = 0; i < 6; i = num + 1)
            {
                Toil toil;
                switch (i)
                {
                    case 0:
                        toil = new Toil();
                        toil.FailOnDespawnedOrNull(TargetIndex.A);
                        toil.FailOnMentalState(TargetIndex.A);
                        toil.FailOnNotAwake(TargetIndex.A);
                        toil.AddFailCondition(() => this.Talkee == this.pawn);
                        yield return toil;
                        break;
                    case 1:
                        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell);
                        break;
                    case 2:
                        yield return Toils_Interpersonal.WaitToBeAbleToInteract(this.pawn);
                        break;
                    case 3:
                        yield return new Toil
                        {
                            initAction = delegate ()
                            {
                                // If the interaction fails, the 350-tick delay is skipped by
                                // moving straight on; on success the PrisonersChatted record goes
                                // up, whatever the target pawn is.
                                if (!this.pawn.interactions.TryInteractWith(this.Talkee, InteractionDefOf.BuildRapport))
                                {
                                    this.pawn.jobs.curDriver.ReadyForNextToil();
                                    return;
                                }
                                this.pawn.records.Increment(RecordDefOf.PrisonersChatted);
                            },
                            socialMode = RandomSocialMode.Off,
                            defaultCompleteMode = ToilCompleteMode.Delay,
                            defaultDuration = 350
                        };
                        break;
                    case 4:
                        yield return Toils_Interpersonal.SetLastInteractTime(TargetIndex.A);
                        break;
                    case 5:
                        yield return new Toil
                        {
                            initAction = delegate ()
                            {
                                // Moves on at once, so the job ends right after the
                                // last-interaction time is set.
                                this.pawn.jobs.curDriver.ReadyForNextToil();
                            }
                        };
                        break;
                }
                num = i;
            }
            yield break;
        }

        protected Pawn Talkee
		{
			get
			{
				// A direct cast: a target A that is not a Pawn throws, and a missing one gives
				// null.
				return (Pawn)this.job.targetA.Thing;
			}
		}
	}
}
