/*
 * Gets a water bottle into the pawn's inventory from target A in one of three ways: filling from a
 * bare cell, filling from a building, or taking one item of a thing lying on the map. Only thing
 * targets are reserved; a cell target needs no reservation. The branch is fixed from target A when
 * the toils are built.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;

namespace RenlaLix
{
    class JobDriver_PackWaterBottle : JobDriver
	{
        public ContaminationLevel waterQuality;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref this.waterQuality, "waterQuality", ContaminationLevel.Treated);
        }

        public override bool TryMakePreToilReservations(bool errorOnFailed)
		{
            // errorOnFailed is ignored; a thing reservation always reports errors.
            return (!this.job.targetA.HasThing) || this.pawn.Reserve(job.targetA, this.job, 1, -1, null, true);
		}

        public override IEnumerable<Toil> MakeNewToils()
        {
            // Checked once, as the job starts. A fixture target that reports not working fails the
            // job; cells and other things pass.
            yield return new Toil().FailOn(() => {
                if (this.job.targetA.HasThing)
                {
                    LocalTargetInfo target = this.pawn.CurJob.GetTarget(TargetIndex.A);
                    Building_AssignableFixture thing = target.Thing as Building_AssignableFixture;
                    if (thing != null)
                    {
                        if (!thing.Working(0f).Accepted)
                        {
                            return true;
                        }
                    }
                }
                return false;
            });
            if (!this.job.targetA.HasThing)
            {
                yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.ClosestTouch).FailOnForbidden(TargetIndex.A);
                yield return SanitationToils.FillBottleFromCell(TargetIndex.A, false, false);
            }
            else
            {
                Thing waterThing = this.TargetThingA;
                // Buildings are approached at their interaction cell if the def has one, otherwise
                // by touch.
                if(waterThing is Building building)
                {
                    yield return Toils_Reserve.Reserve(TargetIndex.A);
                    if (building.def.hasInteractionCell)
                    {
                        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell).FailOnForbidden(TargetIndex.A);
                    }
                    else
                    {
                        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch).FailOnForbidden(TargetIndex.A);
                    }
                    yield return SanitationToils.FillBottleFromThing(TargetIndex.A, false, ContaminationLevel.Untreated, false);
                }
                else
                {
                    yield return Toils_Reserve.Reserve(TargetIndex.A);
                    yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnForbidden(TargetIndex.A);
                    // Takes a count of one from the target into inventory.
                    yield return Toils_Haul.TakeToInventory(TargetIndex.A, 1);
                }
            }
            yield break;
        }
    }
}
