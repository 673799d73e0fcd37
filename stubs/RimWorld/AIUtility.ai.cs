// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;
using Verse.AI.Group;

namespace RimWorld
{
    // Member order matters: BestFoodSourceOnMap is member 14, so its validator is <>c__DisplayClass14_0.<BestFoodSourceOnMap>b__0.
    public static partial class FoodUtility
    {
        public const float NutritionForHungry = 0.3f;
        public const float NutritionForFull = 1f;
        public const float FoodSearchMaxDistance = 9999f;
        public static bool ShouldBeFedBySomeone(Pawn pawn) => FeedPatientUtility.ShouldBeFed(pawn);
        public static bool WillEat(Pawn p, ThingDef food, Pawn getter = null, bool careIfNotAcceptableForTitle = true) =>
            food?.ingestible != null && (!careIfNotAcceptableForTitle || !InappropriateForTitle(food, p, false));
        /// <summary>
        /// Always false here, so title food rules never apply, unlike RimWorld, which checks the
        /// food requirements of the pawn's royal title.
        /// </summary>
        public static bool InappropriateForTitle(ThingDef food, Pawn p, bool allowIfStarving) => false;
        public static bool WillIngestFromInventoryNow(Pawn pawn, Thing inv) => inv.def.IsNutritionGivingIngestible && WillEat(pawn, inv.def, pawn);
        public static int GetMaxAmountToPickup(Thing food, Pawn pawn, int wantedCount) => wantedCount < 0 ? food.stackCount : Math.Min(wantedCount, food.stackCount);
        public static ThingDef GetFinalIngestibleDef(Thing foodSource, bool harvest = false) => foodSource is Building_NutrientPasteDispenser ? ThingDefOf.MealNutrientPaste : foodSource.def;
        /// <summary>
        /// Only distance counts here: 300 minus distance, so food 12 cells away scores 288.
        /// RimWorld also weighs how much the food is preferred and the thoughts eating it would
        /// give.
        /// </summary>
        public static float FoodOptimality(Pawn eater, Thing foodSource, ThingDef foodDef, float dist, bool takingToInventory = false) => 300f - dist;
        public static bool IsFoodSourceOnMapSociallyProper(Thing t, Pawn getter, Pawn eater, bool allowSociallyImproper) => allowSociallyImproper || !t.Spawned || !t.Position.IsInPrisonCell(t.Map) || eater.IsPrisoner;
        public static Thing BestFoodInInventory(Pawn holder, Pawn eater = null) => holder.inventory?.innerContainer.FirstOrDefault(t => WillIngestFromInventoryNow(eater ?? holder, t));
        public static float GetNutrition(Thing foodSource, ThingDef foodDef) => foodDef?.ingestible?.CachedNutrition ?? 0f;
        public static float NutritionForEater(Pawn eater, Thing food) => GetNutrition(food, GetFinalIngestibleDef(food));
        public static Thing BestFoodSourceOnMap(Pawn getter, Pawn eater, bool desperate, out ThingDef foodDef, bool allowDispenserFull = true, bool allowForbidden = false, bool allowSociallyImproper = false)
        {
            Predicate<Thing> validator = t => (allowForbidden || !t.IsForbidden(getter)) && (allowDispenserFull || !(t is Building_NutrientPasteDispenser))
                && IsFoodSourceOnMapSociallyProper(t, getter, eater, allowSociallyImproper) && WillEat(eater, GetFinalIngestibleDef(t), getter);
            Thing best = getter.Map.listerThings.ThingsMatching(ThingRequest.ForGroup(ThingRequestGroup.FoodSourceNotPlantOrTree)).Where(t => validator(t) && t.Position.DistanceTo(getter.Position) <= FoodSearchMaxDistance)
                .OrderByDescending(t => FoodOptimality(eater, t, GetFinalIngestibleDef(t), (t.Position - getter.Position).LengthHorizontal)).FirstOrDefault();
            foodDef = best == null ? null : GetFinalIngestibleDef(best);
            return best;
        }
    }

    public static partial class FeedPatientUtility
    {
        public static bool ShouldBeFed(Pawn p) => p.Spawned && p.InBed() && HealthAIUtility.ShouldSeekMedicalRest(p) && (p.IsColonist || p.IsPrisonerOfColony);
    }

    public static partial class HealthAIUtility
    {
        public static bool ShouldSeekMedicalRest(Pawn pawn) => pawn.Downed || pawn.health.hediffSet.hediffs.Any(h => h.Visible);
        public static bool ShouldBeTendedNowByPlayer(Pawn pawn) => pawn.Faction == Faction.OfPlayerSilentFail && (pawn.Downed || pawn.health.hediffSet.hediffs.Any(h => h.Visible && !h.tended));
        public static Thing FindBestMedicine(Pawn healer, Pawn patient) =>
            GenClosest.ClosestThingReachable(patient.Position, patient.Map, ThingRequest.ForGroup(ThingRequestGroup.Everything), PathEndMode.ClosestTouch, TraverseParms.For(healer), 9999f, t => t is Medicine && !t.IsForbidden(healer) && healer.CanReserve(t));
    }

    public partial class Building_NutrientPasteDispenser
    {
        public const int CollectDuration = 50;
        public Thing TryDispenseFood() => ThingMaker.MakeThing(ThingDefOf.MealNutrientPaste);
    }

    public static partial class GenLocalDate
    {
        public static int HourOfDay(this Thing thing) => (int)GenDate.HourFloat(Find.TickManager.TicksAbs, 0f);
    }

    public partial class Medicine : ThingWithComps
    {
        public static int GetMedicineCountToFullyHeal(Pawn pawn) => pawn.health.hediffSet.hediffs.Count(h => h.Visible);
    }

    public static partial class RestUtility
    {
        public static bool Awake(this Pawn p) => p.health == null || !p.Downed && !(p.CurJob?.def.defName == "LayDown" && p.needs.rest != null && p.needs.rest.Resting);
        public static bool InBed(this Pawn p) => p.CurrentBed() != null;
        public static Building_Bed CurrentBed(this Pawn p) => p.Spawned ? p.Position.GetThingList(p.Map).OfType<Building_Bed>().FirstOrDefault() : null;
        public static float FallAsleepMaxLevel(Pawn p) => 0.75f;
        public static Building_Bed FindBedFor(Pawn p) => p.Map.listerBuildings.allBuildingsColonist.OfType<Building_Bed>().Where(b => p.CanReserve(b)).OrderBy(b => (b.Position - p.Position).LengthHorizontalSquared).FirstOrDefault();
        public static Building_Bed FindPatientBedFor(Pawn pawn) => FindBedFor(pawn);
    }

    public static partial class JobInBedUtility
    {
        public static bool InBedOrRestSpotNow(Pawn pawn, LocalTargetInfo bedOrRestSpot) => bedOrRestSpot.IsValid && pawn.Spawned && pawn.Position == bedOrRestSpot.Cell;
    }

    public static partial class WatchBuildingUtility
    {
        public static bool CanWatchFromBed(Pawn pawn, Building_Bed bed, Thing toWatch) => bed != null && toWatch.Spawned && (bed.Position - toWatch.Position).LengthHorizontalSquared <= 64;
    }

    public static partial class JoyUtility
    {
        public static bool EnjoyableOutsideNow(Pawn pawn) => pawn.Map.mapTemperature.OutdoorTemp > -20f && (pawn.Map.weatherManager.curWeather?.rainRate ?? 0f) < 0.25f;
        public static bool LordPreventsGettingJoy(Pawn pawn) => pawn.GetLord() != null;
        public static void JoyTickCheckEnd(Pawn pawn, JoyTickFullJoyAction fullJoyAction = JoyTickFullJoyAction.EndJob, float extraJoyGainFactor = 1f, Building joySource = null)
        {
            Need_Joy joy = pawn.needs?.joy;
            if (joy == null) { pawn.jobs.curDriver.EndJobWith(JobCondition.InterruptForced); return; }
            joy.GainJoy(extraJoyGainFactor * 0.000144f * 36f / 60f, pawn.CurJob.def.joyKind);
            if (joy.CurLevel > 0.9999f && fullJoyAction == JoyTickFullJoyAction.EndJob) pawn.jobs.curDriver.EndJobWith(JobCondition.Succeeded);
            else if (joy.CurLevel > 0.9999f && fullJoyAction == JoyTickFullJoyAction.GoToNextToil) pawn.jobs.curDriver.ReadyForNextToil();
        }
        /// <summary>
        /// Does nothing, unlike RimWorld, which can give a thought based on how impressive the room
        /// is.
        /// </summary>
        public static void TryGainRecRoomThought(Pawn pawn) { }
    }

    public static partial class PawnUtility
    {
        /// <summary>
        /// Does nothing, unlike RimWorld, where the pawn gains comfort from the chair or bed it is
        /// using.
        /// </summary>
        public static void GainComfortFromCellIfPossible(this Pawn p, bool chairsOnly = false) { }
        public static TimeAssignmentDef GetTimeAssignment(this Pawn pawn) => pawn.timetable?.CurrentAssignment ?? TimeAssignmentDefOf.Anything;
        public static bool AnimalOrWildMan(this Pawn p) => p.RaceProps.Animal || p.IsWildMan();
        public static Danger NormalMaxDanger(this Pawn p) => p.CurJob != null && p.CurJob.playerForced ? Danger.Deadly : Danger.Some;
    }

    public static partial class RCellFinder
    {
        public static bool CanWanderToCell(IntVec3 c, Pawn pawn, IntVec3 root, Func<Pawn, IntVec3, IntVec3, bool> validator, int tryIndex, Danger maxDanger) =>
            c.InBounds(pawn.Map) && c.Standable(pawn.Map) && (validator == null || validator(pawn, c, root));
    }

    public static partial class TrainableUtility
    {
        public static bool TamenessCanDecay(ThingDef def) => def.race != null && def.race.Animal;
    }

    public partial class LordJob_LoadAndEnterTransporters : Verse.AI.Group.LordJob { }

    public static partial class LovePartnerRelationUtility
    {
        /// <summary>
        /// Always false, unlike RimWorld, which checks for a lover, fiancé or spouse relation
        /// between the two pawns.
        /// </summary>
        public static bool LovePartnerRelationExists(Pawn first, Pawn second) => false;
    }
}

namespace Verse.AI.Group
{
    public enum PawnLostCondition : byte { Undefined, ForcedByPlayerAction }

    public partial class Lord
    {
        public LordJob curJob;
        public LordToil curLordToil;
        public List<Pawn> ownedPawns = new List<Pawn>();
        public LordJob LordJob => curJob;
        public LordToil CurLordToil => curLordToil;
        /// <summary>
        /// Only drops the pawn from ownedPawns, unlike RimWorld, which also notifies the lord job
        /// and can end the lord.
        /// </summary>
        public void Notify_PawnLost(Pawn pawn, PawnLostCondition cond) => ownedPawns.Remove(pawn);
    }

    public abstract partial class LordJob
    {
        public virtual bool CanOpenAnyDoor(Pawn p) => false;
    }

    public partial class LordToil
    {
        public virtual bool AllowSatisfyLongNeeds => true;
    }

    public static partial class LordUtility
    {
        public static List<Lord> lords = new List<Lord>();
        /// <summary>
        /// Searches the static lords list, unlike RimWorld, which asks the lord manager of the
        /// pawn's map.
        /// </summary>
        public static Lord GetLord(this Pawn p) => lords.FirstOrDefault(l => l.ownedPawns.Contains(p));
    }
}

namespace Verse
{
    using RimWorld;

    public static partial class ForbidUtility
    {
        public static bool IsForbidden(this Thing t, Pawn pawn) => t.Spawned && t.Position.IsForbidden(pawn);
        public static bool IsForbidden(this IntVec3 c, Pawn pawn) => pawn.playerSettings?.AreaRestriction != null && !pawn.playerSettings.AreaRestriction[c];
        public static bool IsForbiddenToPass(this Building_Door t, Pawn pawn) => t.IsForbidden(pawn);
    }
}
