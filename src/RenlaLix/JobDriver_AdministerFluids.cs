/*
 * Runs a carer pawn through bringing a drink to patient B, who must need feeding by someone and
 * must lie in a state fit for tending. Target A is the source, in one of four forms: an item
 * already in the carer's inventory, a building to fill a bottle from, a bare map cell to fill
 * from, or a loose item to pick up. Notify_Starting records which form applies in two flags,
 * ExposeData saves them, and MakeNewToils picks its fetch toils from them. Every path then walks
 * to the patient and has the patient consume what target A holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Verse.AI;
using Verse;
using RimWorld;

namespace RenlaLix
{
    class JobDriver_AdministerFluids : JobDriver
    {
        /// <summary>
        /// True when target A was in the carer's inventory as the job started; saved so a reloaded
        /// job keeps the branch chosen at start.
        /// </summary>
        public bool UsedCarriedWater = false;
        public bool usingBuilding = false;
        /// <summary>
        /// Food and WaterCell both read target A; Food is meant for when A holds a thing, WaterCell
        /// for when it is a bare cell.
        /// </summary>
        protected Thing Food
        {
            get
            {
                return this.job.targetA.Thing;
            }
        }

        protected IntVec3 WaterCell
        {
            get
            {
                return this.job.targetA.Cell;
            }
        }

        protected Pawn Patient
        {
            get
            {
                return (Pawn)this.job.targetB.Thing;
            }
        }

        /// <summary>
        /// The patient is reserved first, and any failure returns false at once. A thing in target
        /// A is reserved only when it is not already carried, and a cell only when it is valid; an
        /// invalid cell reserves nothing and still succeeds.
        /// </summary>
        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            Pawn pawn = this.pawn;
            LocalTargetInfo target = Patient;
            Job job = this.job;
            if (!pawn.Reserve(target, job, 1, -1, null, errorOnFailed))
            {
                return false;
            }
            if (job.targetA.HasThing)
            {
                if (pawn.inventory == null || !pawn.inventory.Contains(base.TargetThingA))
                {
                    target = this.Food;
                    if (!pawn.Reserve(target, job, 1, -1, null, errorOnFailed))
                    {
                        return false;
                    }
                }
            }
            else if (!job.targetA.HasThing)
            {
                if (this.WaterCell.IsValid)
                {
                    if (!pawn.Reserve(this.WaterCell, job, 1, -1, null, errorOnFailed))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look<bool>(ref this.UsedCarriedWater, "UsedCarriedWater");
            Scribe_Values.Look<bool>(ref this.usingBuilding, "usingBuilding");
        }

        public override void Notify_Starting()
        {
            base.Notify_Starting();
            this.usingBuilding = this.TargetThingA is Building;
            this.UsedCarriedWater = this.pawn.inventory != null && this.pawn.inventory.Contains(base.TargetThingA);
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            // These job-wide conditions stop the job whenever the patient is gone or forbidden, no
            // longer needs feeding by someone, or is not lying in a way fit for tending.
            this.FailOnDespawnedNullOrForbidden(TargetIndex.B);
            this.FailOn(delegate ()
            {
                return !FoodUtility.ShouldBeFedBySomeone(this.Patient);
            });
            this.FailOn(delegate ()
            {
                return !WorkGiver_Tend.GoodLayingStatusForTend(this.Patient, this.pawn);
            });
            // Only the flags set in Notify_Starting choose the branch, so they must be set before
            // the toils are built; the carried case skips any walk to the source.
            if (this.UsedCarriedWater)
            {
                yield return Toils_Misc.TakeItemFromInventoryToCarrier(this.pawn, TargetIndex.A);
            }
            else if (this.usingBuilding)
            {
                if(this.TargetThingA.def.hasInteractionCell)
                {
                    yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell).FailOnForbidden(TargetIndex.A);
                }
                else
                {
                    yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch).FailOnForbidden(TargetIndex.A);
                }
                // The source's reservation is dropped on arrival, before filling, so it is not
                // held during the trip to the patient.
                yield return Toils_Reserve.Release(TargetIndex.A);
                yield return SanitationToils.FillBottleFromThing(TargetIndex.A, true, ContaminationLevel.Untreated, false);
            }
            else if (!this.job.targetA.HasThing)
            {
                yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.Touch).FailOnForbidden(TargetIndex.A);
                yield return Toils_Reserve.Release(TargetIndex.A);
                yield return SanitationToils.FillBottleFromCell(TargetIndex.A, true, false);
            }
            else
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnForbidden(TargetIndex.A);
                yield return Toils_Reserve.Release(TargetIndex.A);
                yield return Toils_Ingest.PickupIngestible(TargetIndex.A, this.Patient);
            }
            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.Touch);
            // The patient is the one chewing, at 1.5 times the normal duration, and the toil fails
            // if the carer can no longer touch the patient.
            yield return Toils_Ingest.ChewIngestible(this.Patient, 1.5f, TargetIndex.A, TargetIndex.None).FailOnCannotTouch(TargetIndex.B, PathEndMode.Touch);
            yield return Toils_Ingest.FinalizeIngest(this.Patient, TargetIndex.A);
            yield break;
        }
    }
}
