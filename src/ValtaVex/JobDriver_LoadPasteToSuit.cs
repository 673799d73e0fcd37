/*
 * A job that brings food from target A to the suit station in target B, then sets the station
 * suit's nutrients and destroys the food. The food is taken from the pawn's inventory, from a
 * dispenser that hands out a ration pack, or from an item picked up off the map. Reservations are
 * made before any toil runs. The dispenser toil retargets A to the carried item, so the final toil
 * destroys the meal and not the dispenser.
 */
using System.Collections.Generic;

using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class JobDriver_LoadPasteToSuit : JobDriver
    {
        /// <summary>
        /// Evaluated on each read, so after retargeting it returns the carried item.
        /// </summary>
        protected Thing Food => job.targetA.Thing;
        protected Building_suitStation Deliveree => (Building_suitStation)job.targetB.Thing;

        public override string GetReport()
        {
            // At a paste dispenser no meal exists yet, so the report names the paste meal def.
            if (job.GetTarget(TargetIndex.A).Thing is Building_NutrientPasteDispenser && Deliveree != null)
                return JobUtility.GetResolvedJobReportRaw(job.def.reportString,
                    ThingDefOf.MealNutrientPaste.label, ThingDefOf.MealNutrientPaste, Deliveree.LabelShort, Deliveree);
            return base.GetReport();
        }

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            if (!pawn.Reserve(Deliveree, job, 1, -1, null, errorOnFailed))
            {
                return false;
            }

            // Only loose map items are reserved; dispensers and items in the pawn's inventory skip
            // this step.
            if (!(TargetThingA is Building_NutrientPasteDispenser) && !(TargetThingA is IFoodDispenser) &&
                (pawn.inventory == null || !pawn.inventory.Contains(TargetThingA)))
            {
                // Up to 10 pawns may share the reservation; job.count is then set to the amount
                // reserved.
                var maxAmountToPickup = FoodUtility.GetMaxAmountToPickup(Food, pawn, job.count);
                if (!pawn.Reserve(Food, job, 10, maxAmountToPickup, null, errorOnFailed))
                {
                    return false;
                }

                job.count = maxAmountToPickup;
            }

            return true;
        }

        public static Toil TakeMealFromDispenser(TargetIndex ind, Pawn eater, ThingDef mealDef)
        {
            var toil = new Toil();
            var takeToil = toil;
            var thing = eater.jobs.curJob.GetTarget(ind).Thing;

            // The dispenser type is chosen when the toil is built, not when it runs.
            if (!(thing is IFoodDispenser dis))
            {
                takeToil.initAction = () =>
                {
                    var actor = toil.actor;
                    // This is not an IFoodDispenser, so the target is cast to a paste dispenser;
                    // if nothing is dispensed, the job ends as incompletable.
                    var dispensed = ((Building_NutrientPasteDispenser)actor.jobs.curJob.GetTarget(ind).Thing)
                        .TryDispenseFood();
                    if (dispensed == null)
                    {
                        actor.jobs.curDriver.EndJobWith(JobCondition.Incompletable);
                        return;
                    }

                    actor.carryTracker.TryStartCarry(dispensed);
                    // Points the target at the carried meal, so later toils and Food refer to it.
                    actor.CurJob.SetTarget(ind, actor.carryTracker.CarriedThing);
                };

                takeToil.FailOnCannotTouch(ind, PathEndMode.Touch);
                takeToil.defaultCompleteMode = ToilCompleteMode.Delay;
                takeToil.defaultDuration = Building_NutrientPasteDispenser.CollectDuration;
                return takeToil;
            }

            takeToil.initAction = () =>
            {
                var actor = toil.actor;
                var job2 = actor.jobs.curJob;
                var thing3 = dis.container.FirstOrDefault(x => x.def == mealDef);
                if (thing3 == null)
                {
                    actor.jobs.curDriver.EndJobWith(JobCondition.Incompletable);
                    return;
                }

                // Takes at most job.count from the first matching stack; e.g. a stack of 5 with
                // count 1 splits off 1.
                var num = Mathf.Min(thing3.stackCount, job2.count);
                var thing2 = thing3.SplitOff(num);
                actor.carryTracker.TryStartCarry(thing2, num);
                actor.CurJob.SetTarget(ind, actor.carryTracker.CarriedThing);
            };

            takeToil.FailOnCannotTouch(ind, PathEndMode.Touch);
            takeToil.defaultCompleteMode = ToilCompleteMode.Delay;
            takeToil.defaultDuration = Building_NutrientPasteDispenser.CollectDuration;
            return takeToil;
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            // If the station despawns, becomes null or is forbidden, the job ends at any toil.
            this.FailOnDespawnedNullOrForbidden(TargetIndex.B);
            if (pawn.inventory != null && pawn.inventory.Contains(TargetThingA))
            {
                yield return Toils_Misc.TakeItemFromInventoryToCarrier(pawn, TargetIndex.A);
            }
            else if (TargetThingA is Building_NutrientPasteDispenser or IFoodDispenser)
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell)
                    .FailOnForbidden(TargetIndex.A);
                yield return TakeMealFromDispenser(TargetIndex.A, pawn, DubDef.RationPack);
            }
            else
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnForbidden(TargetIndex.A);
                yield return Toils_Ingest.PickupIngestible(TargetIndex.A, pawn);
            }

            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.Touch);
            // A 120-tick pause at the station with a progress bar.
            yield return new Toil
            {
                defaultCompleteMode = ToilCompleteMode.Delay,
                defaultDuration = 120
            }.WithProgressBarToilDelay(TargetIndex.B);
            yield return new Toil
            {
                initAction = () =>
                {
                    // Nutrients are set to 1 however much food was carried.
                    Deliveree.EVAsuit.nutrients = 1;
                    Food.Destroy();
                }
            };
        }
    }
}
