/*
 * Carries the job's B target to the ice crystal extractor in target A and hands it over. Only the
 * extractor is reserved before the toils start; the toils then reserve both targets, walk to B,
 * pick it up, and may loop back to grab more of the same thing. Then they walk to the extractor,
 * wait 200 ticks under a progress bar, and finish by passing the carried thing to AddWort.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class JobDriver_HaulSlushToMiwex : JobDriver
    {
        private const TargetIndex BarrelInd = TargetIndex.A;

        private const TargetIndex WortInd = TargetIndex.B;

        private const int Duration = 200;

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return this.pawn.Reserve(this.job.targetA, this.job, 1, -1, null, true);
        }

        protected Building_IceCrystalExtractor Barrel
        {
            get
            {
                return (Building_IceCrystalExtractor)this.job.GetTarget(TargetIndex.A).Thing;
            }
        }

        protected Thing Wort
        {
            get
            {
                return this.job.GetTarget(TargetIndex.B).Thing;
            }
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
            this.FailOnBurningImmobile(TargetIndex.A);

            yield return Toils_Reserve.Reserve(TargetIndex.A, 1, -1, null);

            // Kept in a variable so CheckForGetOpportunityDuplicate can jump back to this
            // reservation when it finds more of the same thing to pick up.
            Toil reserveWort = Toils_Reserve.Reserve(TargetIndex.B, 1, -1, null);
            yield return reserveWort;

            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.ClosestTouch).FailOnDespawnedNullOrForbidden(TargetIndex.B).FailOnSomeonePhysicallyInteracting(TargetIndex.B);

            yield return Toils_Haul.StartCarryThing(TargetIndex.B, false, false, false).FailOnDestroyedNullOrForbidden(TargetIndex.B);

            yield return Toils_Haul.CheckForGetOpportunityDuplicate(reserveWort, TargetIndex.B, TargetIndex.None, false, null);

			yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);

			// Fails if either target is destroyed or forbidden during the 200-tick wait; the
			// progress bar is drawn over the extractor, not the carried thing.
			yield return Toils_General.Wait(Duration, TargetIndex.None).FailOnDestroyedNullOrForbidden(TargetIndex.B).FailOnDestroyedNullOrForbidden(TargetIndex.A).WithProgressBarToilDelay(TargetIndex.A);

            yield return new Toil
            {
                initAction = delegate ()
                {
                    // Runs once, as an instant toil after the wait; Wort is read from target B,
                    // the thing the pawn is now carrying.
                    Barrel.AddWort(this.Wort);
                },
                defaultCompleteMode = ToilCompleteMode.Instant
            };
            yield break;
        }
    }
}
