/*
 * Lets any building that implements IFoodDispenser serve as a food source the way a nutrient paste
 * dispenser does. The prefix on BestFoodSourceOnMap stores the search arguments in static fields
 * and raises a flag. The patched predicate inside that search then sends dispenser candidates to
 * RepDel, which reads the stored fields. While the flag is up, GetFinalIngestibleDef reports what
 * a dispenser would produce. Feeding a patient, taking a meal, the ingest flag and the job reports
 * are rerouted for these dispensers. The Includes patch makes the food-source thing groups list
 * them so searches can find them at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Verse;
using Verse.AI;
using RimWorld;
using HarmonyLib;
using UnityEngine;

namespace ValtaVex
{
    public class ReplimatMod {
        /// <summary>
        /// Written by the BestFoodSourceOnMap prefix on every call and read by RepDel. These fields
        /// are only meaningful during that search.
        /// </summary>
        static bool allowForbidden;
        static bool allowDispenserFull;
        static Pawn getter;
        static Pawn eater;
        static bool allowSociallyImproper;

        [HarmonyPatch]
        private static class Patch_BestFoodSourceOnMapValid
        {
            /// <summary>
            /// The target is resolved by its full name string: the first predicate lambda nested in
            /// FoodUtility.BestFoodSourceOnMap.
            /// </summary>
            static System.Reflection.MethodBase TargetMethod() =>
            AccessTools.Method(
                "RimWorld.FoodUtility+<>c__DisplayClass14_0:<BestFoodSourceOnMap>b__0");

            /// <summary>
            /// For dispensers, the predicate's answer is replaced by RepDel and the original is
            /// skipped. Any other thing falls through to the vanilla test.
            /// </summary>
            static bool Prefix(Thing t, ref bool __result)
            {
                IFoodDispenser foodDispenser = t as IFoodDispenser;
                if (foodDispenser != null)
                {
                    __result = RepDel(foodDispenser);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Applies its checks in order and refuses at the first one that fails. A dispenser passes
        /// only if it is a ThingWithComps and full dispensers are allowed for this search. It also
        /// needs a tool-using getter with manipulation and a shared faction or host faction, and it
        /// must not be forbidden unless forbidden sources are allowed. Finally it must be powered
        /// or have no power comp, have a standable interaction cell, be able to dispense now and be
        /// socially proper, the getter must not be a wild man, the container must hold something
        /// the eater will eat, and there must be a dispensable def.
        /// </summary>
        static bool RepDel(IFoodDispenser t)
        {
            if (!(t is ThingWithComps thing))
            {
                return false;
            }
            if (!allowDispenserFull)
            {
                return false;
            }
            if (!getter.RaceProps.ToolUser || !getter.health.capacities.CapableOf(PawnCapacityDefOf.Manipulation))
            {
                return false;
            }
            if (thing.Faction != getter.Faction && thing.Faction != getter.HostFaction)
            {
                return false;
            }
            if (!allowForbidden && thing.IsForbidden(getter))
            {
                return false;
            }
            CompPowerTrader comp = thing.TryGetComp<CompPowerTrader>();
            // A building without a CompPowerTrader is not refused here; only a present but
            // unpowered comp blocks it.
            if (comp != null && !comp.PowerOn)
            {
                return false;
            }
            if (!thing.InteractionCell.Standable(thing.Map))
            {
                return false;
            }
            if (!t.CanDispenseNow)
            {
                return false;
            }
            if (!FoodUtility.IsFoodSourceOnMapSociallyProper(t as Thing, getter, eater, allowSociallyImproper))
            {
                return false;
            }
            if (getter.IsWildMan())
            {
                return false;
            }
            // At least one item in the dispenser's container must pass WillEat for this eater and
            // getter.
            if (!t.container.Any((Thing x) => FoodUtility.WillEat(eater, x.def, getter, true)))
            {
                return false;
            }
            if (t.DispensableDef == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only between this search's prefix and postfix, which limits the
        /// GetFinalIngestibleDef override to that window.
        /// </summary>
        static bool BestFoodSourceOnMap;
        [HarmonyPatch(typeof(FoodUtility), "BestFoodSourceOnMap")]
        [StaticConstructorOnStartup]
        private static class Patch_BestFoodSourceOnMap
        {
            /// <summary>
            /// The parameters are taken by ref only to read them. They are copied into the static
            /// fields the validator uses.
            /// </summary>
            static void Prefix(ref Pawn getter, ref Pawn eater, ref bool allowDispenserFull,
                ref bool allowForbidden, ref bool allowSociallyImproper)
            {
                BestFoodSourceOnMap = true;
                ReplimatMod.getter = getter;
                ReplimatMod.eater = eater;
                ReplimatMod.allowDispenserFull = allowDispenserFull;
                ReplimatMod.allowForbidden = allowForbidden;
                ReplimatMod.allowSociallyImproper = allowSociallyImproper;
            }
            static void Postfix()
            {
                BestFoodSourceOnMap = false;
            }
        }

        [HarmonyPatch(typeof(FoodUtility), "FoodOptimality")]
        private static class Patch_FoodOptimality
        {
            private static bool Prefix(ThingDef foodDef, Thing foodSource, ref float __result)
            {
                // A def with no ingestible data scores -9999999 and skips the original, so it
                // ranks below any real food instead of being evaluated.
                if (foodDef?.ingestible == null)
                {
                    __result = -9999999f;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(FoodUtility), "GetFinalIngestibleDef")]
        private static class Patch_GetFinalIngestibleDef
        {
            static bool Prefix(ref Thing foodSource, ref ThingDef __result)
            {
                // Outside a BestFoodSourceOnMap search the flag is false, and dispensers get the
                // vanilla final def.
                if (foodSource is IFoodDispenser foodDispenser && BestFoodSourceOnMap)
                {
                    __result = foodDispenser.DispensableDef;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(JobDriver_FoodFeedPatient), "TryMakePreToilReservations")]
        private static class H_JobDriver_FoodFeedPatient_TryMakePreToilReservations
        {
            /// <summary>
            /// Rebuilds the reservation step and always skips the original. The patient is reserved
            /// first. Dispenser targets need no food reservation, and neither does food already in
            /// the feeder's inventory. Other food is reserved for up to 10 claimants with the
            /// amount the feeder can pick up, which also becomes the job count.
            /// </summary>
            static bool Prefix(ref JobDriver_FoodFeedPatient __instance, bool errorOnFailed, ref bool __result)
            {
                if (!__instance.pawn.Reserve(__instance.Deliveree, __instance.job, 1, -1, null, errorOnFailed))
                {
                    __result = false;
                    return false;
                }
                if (!(__instance.TargetThingA is Building_NutrientPasteDispenser) && !(__instance.TargetThingA is IFoodDispenser))
                {
                    if (__instance.pawn.inventory == null || !__instance.pawn.inventory.Contains(__instance.TargetThingA))
                    {
                        int maxAmountToPickup = FoodUtility.GetMaxAmountToPickup(__instance.Food, __instance.pawn, __instance.job.count);
                        if (!__instance.pawn.Reserve(__instance.Food, __instance.job, 10, maxAmountToPickup, null, errorOnFailed))
                        {
                            __result = false;
                            return false;
                        }
                        __instance.job.count = maxAmountToPickup;
                    }
                }
                __result = true;
                return false;
            }
        }

        [HarmonyPatch(typeof(JobDriver_FoodFeedPatient), "MakeNewToils")]
        private static class H_JobDriver_FoodFeedPatient_MakeNewToils
        {
            /// <summary>
            /// Fails the job if the patient despawns or becomes forbidden, or no longer needs
            /// feeding. Food comes from inventory if the feeder carries it. Both dispenser kinds
            /// are reached at their interaction cell and picked from; anything else is touched and
            /// picked up. The feeder then walks to the patient, and the patient chews and finishes
            /// eating.
            /// </summary>
            static IEnumerable<Toil> MakeNewToils(JobDriver_FoodFeedPatient __instance)
            {
                __instance.FailOnDespawnedNullOrForbidden(TargetIndex.B);
                __instance.FailOn(() => !FoodUtility.ShouldBeFedBySomeone(__instance.Deliveree));

                if (__instance.pawn.inventory != null && __instance.pawn.inventory.Contains(__instance.TargetThingA))
                {
                    yield return Toils_Misc.TakeItemFromInventoryToCarrier(__instance.pawn, TargetIndex.A);
                }
                else
                {
                    if (__instance.TargetThingA is Building_NutrientPasteDispenser || __instance.TargetThingA is IFoodDispenser)
                    {
                        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell).FailOnForbidden(TargetIndex.A);
                        yield return Toils_Ingest.TakeMealFromDispenser(TargetIndex.A, __instance.pawn);
                    }
                    else
                    {
                        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnForbidden(TargetIndex.A);
                        yield return Toils_Ingest.PickupIngestible(TargetIndex.A, __instance.Deliveree);
                    }
                }
                yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.Touch);
                yield return Toils_Ingest.ChewIngestible(__instance.Deliveree, 1.5f, TargetIndex.A, TargetIndex.None).FailOnCannotTouch(TargetIndex.B, PathEndMode.Touch);
                yield return Toils_Ingest.FinalizeIngest(__instance.Deliveree, TargetIndex.A);
            }

            /// <summary>
            /// Hands back this replacement toil sequence and never runs the vanilla MakeNewToils.
            /// </summary>
            static bool Prefix(ref JobDriver_FoodFeedPatient __instance, ref IEnumerable<Toil> __result)
            {
                __result = MakeNewToils(__instance);
                return false;
            }
        }

        [HarmonyPatch(typeof(Toils_Ingest), "TakeMealFromDispenser")]
        private static class Patch_TakeMealFromDispenser
        {
            /// <summary>
            /// Only IFoodDispenser targets get this toil; a vanilla paste dispenser falls through
            /// to the original.
            /// </summary>
            private static bool Prefix(ref TargetIndex ind, ref Pawn eater, ref Toil __result)
            {
                if (eater.jobs.curJob.GetTarget(ind).Thing is IFoodDispenser)
                {
                    // A ref parameter cannot be captured by the lambda, so the index is copied
                    // into a local first.
                    TargetIndex windex = ind;
                    Toil toil = new Toil();
                    toil.initAction = delegate
                    {
                        Pawn actor = toil.actor;
                        Job curJob = actor.jobs.curJob;
                        IFoodDispenser foodDispenser = (IFoodDispenser)curJob.GetTarget(windex).Thing;
                        Pawn recipient = actor;
                        Pawn pawn;
                        // When target B is a pawn, as in feeding a patient, food is dispensed for
                        // that pawn; otherwise it is dispensed for the actor.
                        if ((pawn = (curJob.GetTarget(TargetIndex.B).Thing as Pawn)) != null)
                        {
                            recipient = pawn;
                        }
                        // A null dispense ends the job as incompletable. Otherwise at most the
                        // job's count is split off and carried, and target A is pointed at the
                        // carried meal so the following toils use it.
                        Thing thing = foodDispenser.TryDispenseFood(recipient, actor);
                        if (thing == null)
                        {
                            actor.jobs.curDriver.EndJobWith(JobCondition.Incompletable);
                        }
                        else
                        {
                            // Example: a dispensed stack of 1 with a job count of 2 gives min(1,
                            // 2) = 1, so one item is carried.
                            int num = Mathf.Min(thing.stackCount, curJob.count);
                            Thing thing2 = thing.SplitOff(num);
                            actor.carryTracker.TryStartCarry(thing2, num, true);
                            actor.CurJob.SetTarget(windex, actor.carryTracker.CarriedThing);
                        }
                    };
                    toil.FailOnCannotTouch(ind, PathEndMode.Touch);
                    toil.defaultCompleteMode = ToilCompleteMode.Delay;
                    // Completes after the same delay that vanilla paste dispensers use for
                    // collecting.
                    toil.defaultDuration = Building_NutrientPasteDispenser.CollectDuration;
                    __result = toil;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(JobDriver_Ingest), "Notify_Starting")]
        private static class Patch_JobDriver_IngestNotify_Starting
        {
            static void Postfix(JobDriver_Ingest __instance)
            {
                // The flag is never cleared here, only raised, so ingest jobs from these
                // dispensers are treated as dispenser use. The Ingest report patch below reads the
                // same flag.
                if (!__instance.usingNutrientPasteDispenser)
                {
                    __instance.usingNutrientPasteDispenser = (__instance.IngestibleSource is IFoodDispenser);
                }
            }
        }


        [HarmonyPatch(typeof(JobDriver_FoodDeliver), "GetReport")]
        private static class Patch_JobDriver_FoodDeliver_GetReport
        {
            static void Postfix(JobDriver_FoodDeliver __instance, ref string __result)
            {
                // Only when a dispenser feeds another pawn: TargetA becomes the translated
                // "ReplicatedMeal" text and TargetB the recipient's short label. Otherwise the
                // vanilla report is kept.
                if (__instance.job.GetTarget(TargetIndex.A).Thing is IFoodDispenser && __instance.job.targetB.Thing is Pawn)
                {
                    __result = __instance.job.def.reportString.Replace("TargetA", "ReplicatedMeal".Translate()).Replace("TargetB", __instance.job.targetB.Thing.LabelShort);
                    return;
                }
            }
        }

        [HarmonyPatch(typeof(JobDriver_FoodFeedPatient), "GetReport")]
        private static class Patch_JobDriver_FoodFeedPatient_GetReport
        {
            static void Postfix(JobDriver_FoodFeedPatient __instance, ref string __result)
            {
                if (__instance.job.GetTarget(TargetIndex.A).Thing is IFoodDispenser && __instance.job.targetB.Thing is Pawn)
                {
                    __result = __instance.job.def.reportString.Replace("TargetA", "ReplicatedMeal".Translate()).Replace("TargetB", __instance.job.targetB.Thing.LabelShort);
                    return;
                }
            }
        }

        [HarmonyPatch(typeof(JobDriver_Ingest), "GetReport")]
        private static class Patch_JobDriver_Ingest_GetReport
        {
            static void Postfix(JobDriver_Ingest __instance, ref string __result)
            {
                // Rewrites the report only for dispenser-based ingestion. These dispensers show
                // the replicated-meal text, and any other dispenser shows its own label.
                if (__instance.usingNutrientPasteDispenser)
                {
                    if (__instance.job.GetTarget(TargetIndex.A).Thing is IFoodDispenser)
                    {
                        __result = __instance.job.def.reportString.Replace("TargetA", "ReplicatedMeal".Translate());
                        return;
                    }

                    __result = __instance.job.def.reportString.Replace("TargetA", __instance.job.GetTarget(TargetIndex.A).Thing.Label);
                    return;
                }
            }
        }

        [HarmonyPatch(typeof(ThingListGroupHelper), "Includes")]
        private static class Patch_Includes
        {
            /// <summary>
            /// Makes any def whose thing class implements IFoodDispenser belong to both food-source
            /// request groups, so lister-based food searches return these buildings. Every other
            /// group and def uses the vanilla answer.
            /// </summary>
            static bool Prefix(ThingRequestGroup group, ThingDef def, ref bool __result)
            {
                if (group == ThingRequestGroup.FoodSource || group == ThingRequestGroup.FoodSourceNotPlantOrTree)
                {
                    if (typeof(IFoodDispenser).IsAssignableFrom(def.thingClass))
                    {
                        __result = true;
                        return false;
                    }
                }
                return true;
            }
        }
    }

    [HarmonyPatch]
    static class H_Notify_ApparelAdded {
        /// <summary>
        /// Patches Notify_ApparelChanged, looked up by name.
        /// </summary>
        static MethodInfo TargetMethod() {
            return AccessTools.Method(typeof(Pawn_ApparelTracker), "Notify_ApparelChanged");
        }

        static void Postfix(Pawn_ApparelTracker __instance) {
            // Clears the pawn's reachability cache after any apparel change, deferred until the
            // current long event finishes. Cached paths that depend on what the pawn wears are
            // then recomputed. The null-conditional chain skips pawns that have no map.
            LongEventHandler.ExecuteWhenFinished(() => __instance.pawn?.MapHeld?.reachability?.ClearCacheFor(__instance.pawn));
        }
    }
}
