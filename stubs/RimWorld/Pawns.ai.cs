// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.AI;

namespace RimWorld
{
    public enum RestCategory : byte { Rested, Tired, VeryTired, Exhausted }
    public enum JoyTickFullJoyAction : byte { None, EndJob, GoToNextToil }
    public enum RandomSocialMode : byte { Off, Quiet, Normal, SuperActive }

    [DefOf] public static partial class SkillDefOf { public static SkillDef Construction, Crafting, Intellectual, Shooting; }
    [DefOf] public static partial class HediffDefOf { public static HediffDef Heatstroke, ToxicBuildup; }
    [DefOf] public static partial class TimeAssignmentDefOf { public static TimeAssignmentDef Anything, Joy, Meditate, Sleep, Work; }
    [DefOf] public static partial class BodyTypeDefOf { public static BodyTypeDef Fat, Female, Hulk, Male, Thin; }
    [DefOf] public static partial class ApparelLayerDefOf { public static ApparelLayerDef Overhead; }
    [DefOf] public static partial class BodyDefOf { public static BodyDef Human; }
    [DefOf] public static partial class PawnCapacityDefOf { public static PawnCapacityDef Manipulation; }
    [DefOf] public static partial class TraitDefOf { public static TraitDef DislikesMen, DislikesWomen, Nudist; }
    [DefOf] public static partial class InteractionDefOf { public static InteractionDef BuildRapport; }

    public partial class SkillDef : Def { public bool visible = true, pawnCreatorSummaryVisible = true; public int listOrder; public string skillLabel; }
    public partial class RecordDef : Def { }
    public partial class BodyTypeDef : Def { }
    public partial class ApparelLayerDef : Def { }
    public partial class TraitDef : Def { }
    public partial class InteractionDef : Def { }
    public partial class TimeAssignmentDef : Def
    {
        public bool allowJoy = true, allowRest = true;
        public Color color;
        public Texture2D ColorTexture => BaseContent.WhiteTex;
        public string cachedHighlightNotSelectedTag;
    }

    public partial class SkillRecord
    {
        public Pawn pawn;
        public SkillDef def;
        public int levelInt;
        public float xpSinceLastLevel;
        public int Level { get => levelInt; set => levelInt = Mathf.Clamp(value, 0, 20); }
        /// <summary>
        /// Each level here costs a flat 1000 × (level + 1) XP, and the direct flag is ignored, so
        /// no learning-rate factor applies. RimWorld scales XP by the pawn's learning rate unless
        /// direct is set, and reads its thresholds from a curve. For example, at level 0, 3500 XP
        /// spends 1000 to reach level 1 and 2000 to reach level 2, leaving 500.
        /// </summary>
        public void Learn(float xp, bool direct = false)
        {
            xpSinceLastLevel += xp;
            while (xpSinceLastLevel >= 1000f * (levelInt + 1) && levelInt < 20) { xpSinceLastLevel -= 1000f * (levelInt + 1); levelInt++; }
        }
    }

    public partial class Pawn_SkillTracker
    {
        public Pawn pawn;
        public List<SkillRecord> skills;
        public Pawn_SkillTracker(Pawn newPawn) { pawn = newPawn; skills = DefDatabase<SkillDef>.AllDefs.Select(d => new SkillRecord { pawn = pawn, def = d }).ToList(); }
        /// <summary>
        /// A missing skill is added here as a new level-0 record, whereas RimWorld logs an error
        /// and returns the pawn's first skill.
        /// </summary>
        public SkillRecord GetSkill(SkillDef skillDef)
        {
            SkillRecord r = skills.Find(s => s.def == skillDef);
            if (r == null) skills.Add(r = new SkillRecord { pawn = pawn, def = skillDef });
            return r;
        }
        public void Learn(SkillDef sDef, float xp, bool direct = false) => GetSkill(sDef).Learn(xp, direct);
    }

    public partial class Pawn_RecordsTracker
    {
        public Pawn pawn;
        public Dictionary<RecordDef, float> records = new Dictionary<RecordDef, float>();
        public Pawn_RecordsTracker(Pawn pawn) { this.pawn = pawn; }
        public float GetValue(RecordDef def) => records.TryGetValue(def, out float v) ? v : 0f;
        public void AddTo(RecordDef def, float value) => records[def] = GetValue(def) + value;
        public void Increment(RecordDef def) => AddTo(def, 1f);
    }

    public partial class Trait
    {
        public TraitDef def;
        public int degree;
    }

    public partial class TraitSet
    {
        public List<Trait> allTraits = new List<Trait>();
        public bool HasTrait(TraitDef tDef) => allTraits.Any(t => t.def == tDef);
    }

    public partial class Pawn_StoryTracker
    {
        public Pawn pawn;
        public BodyTypeDef bodyType;
        public TraitSet traits = new TraitSet();
        public Pawn_StoryTracker(Pawn pawn) { this.pawn = pawn; }
    }

    public partial class Pawn_GuestTracker
    {
        public Pawn pawn;
        public Faction hostFactionInt;
        public bool isPrisonerInt, Released;
        public Pawn_GuestTracker(Pawn pawn) { this.pawn = pawn; }
        public Faction HostFaction => hostFactionInt;
        public bool IsPrisoner => isPrisonerInt;
    }

    public partial class Pawn_TrainingTracker
    {
        public Pawn pawn;
        public Pawn_TrainingTracker(Pawn pawn) { this.pawn = pawn; }
    }

    public partial class Pawn_TimetableTracker
    {
        public Pawn pawn;
        public List<TimeAssignmentDef> times;
        public Pawn_TimetableTracker(Pawn pawn) { this.pawn = pawn; times = Enumerable.Repeat(TimeAssignmentDefOf.Anything, 24).ToList(); }
        public TimeAssignmentDef CurrentAssignment => times[pawn.HourOfDay()] ?? TimeAssignmentDefOf.Anything;
        public void SetAssignment(int hour, TimeAssignmentDef ta) => times[hour] = ta;
    }

    public partial class OutfitForcedHandler
    {
        public List<Apparel> forcedAps = new List<Apparel>();
        public bool IsForced(Apparel ap) => forcedAps.Contains(ap);
        public void SetForced(Apparel ap, bool forced) { forcedAps.Remove(ap); if (forced) forcedAps.Add(ap); }
    }

    public partial class Pawn_OutfitTracker
    {
        public Pawn pawn;
        public OutfitForcedHandler forcedHandler = new OutfitForcedHandler();
        public Pawn_OutfitTracker(Pawn pawn) { this.pawn = pawn; }
    }

    public partial class Pawn_PlayerSettings
    {
        public Pawn pawn;
        public Area AreaRestriction;
        public Pawn_PlayerSettings(Pawn pawn) { this.pawn = pawn; }
    }

    public partial class Pawn_WorkSettings
    {
        public Pawn pawn;
        public List<WorkTypeDef> disabled = new List<WorkTypeDef>();
        public Pawn_WorkSettings(Pawn pawn) { this.pawn = pawn; }
        public bool EverWork => pawn.RaceProps.Humanlike && pawn.Faction == Faction.OfPlayerSilentFail;
        public void Disable(WorkTypeDef w) { if (!disabled.Contains(w)) disabled.Add(w); }
        /// <summary>
        /// Yields workers in def-database order, dropping only those whose work type is disabled.
        /// RimWorld orders them by the pawn's work priorities.
        /// </summary>
        public IEnumerable<WorkGiver> WorkGiversInOrderNormal => DefDatabase<WorkGiverDef>.AllDefs.Where(d => d.workType != null && !disabled.Contains(d.workType)).Select(d => d.Worker);
    }

    public partial class Pawn_InteractionsTracker
    {
        public Pawn pawn;
        public Pawn_InteractionsTracker(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Only checks that both pawns are spawned and are different pawns. No interaction effect,
        /// social log entry or cooldown happens here, unlike in RimWorld.
        /// </summary>
        public bool TryInteractWith(Pawn recipient, InteractionDef intDef) => recipient != pawn && recipient.Spawned && pawn.Spawned;
    }

    public partial class Pawn_RelationsTracker
    {
        public Pawn pawn;
        public bool everSeenByPlayer;
        public Pawn_RelationsTracker(Pawn pawn) { this.pawn = pawn; }
    }

    public partial class Apparel : ThingWithComps
    {
        public Pawn wearerInt;
        public Pawn Wearer => wearerInt ?? (holdingOwner as Pawn_ApparelTracker)?.pawn;
        public virtual IEnumerable<Gizmo> GetWornGizmos() { yield break; }
    }

    public partial class ApparelProperties
    {
        public List<ApparelLayerDef> layers = new List<ApparelLayerDef>();
        public string wornGraphicPath;
        public bool useWornGraphicMask;
        public ApparelLayerDef LastLayer => layers.Count == 0 ? null : layers[layers.Count - 1];
    }

    public partial class Ideo
    {
        public bool prefersNudity;
        public bool IdeoPrefersNudity() => prefersNudity;
    }

    public partial class Pawn_ApparelTracker : IThingHolder
    {
        public Pawn pawn;
        public ThingOwner<Apparel> wornApparel;
        public Pawn_ApparelTracker(Pawn pawn) { this.pawn = pawn; wornApparel = new ThingOwner<Apparel>(this); }
        public List<Apparel> WornApparel => wornApparel.InnerListForReading;
        public IThingHolder ParentHolder => pawn;
        public ThingOwner GetDirectlyHeldThings() => wornApparel;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
        /// <summary>
        /// dropReplacedApparel and locked are ignored, so apparel already worn on the same layers
        /// stays on. RimWorld removes or drops such apparel and can lock the new piece.
        /// </summary>
        public void Wear(Apparel newApparel, bool dropReplacedApparel = true, bool locked = false)
        {
            if (newApparel.Spawned) newApparel.DeSpawn();
            newApparel.holdingOwner?.GetDirectlyHeldThings().Remove(newApparel);
            wornApparel.TryAdd(newApparel);
            newApparel.wearerInt = pawn;
            Notify_ApparelChanged();
        }
        public void Notify_ApparelChanged() { }
        public void ApparelTrackerTick()
        {
            foreach (Apparel a in WornApparel.ToList()) if (a.def.tickerType == TickerType.Normal) a.Tick();
        }
    }

    public static partial class PawnComponentsUtility
    {
        public static void CreateInitialComponents(Pawn pawn)
        {
            pawn.jobs = new Pawn_JobTracker(pawn);
            pawn.drawer = new Pawn_DrawTracker(pawn);
            pawn.pather = new Pawn_PathFollower(pawn);
            pawn.mindState = new Pawn_MindState(pawn);
            pawn.health = new Pawn_HealthTracker(pawn);
            pawn.rotationTracker = new Pawn_RotationTracker(pawn);
            pawn.carryTracker = new Pawn_CarryTracker(pawn);
            pawn.inventory = new Pawn_InventoryTracker(pawn);
            pawn.records = new Pawn_RecordsTracker(pawn);
            pawn.relations = new Pawn_RelationsTracker(pawn);
            if (!pawn.RaceProps.Humanlike) { pawn.training = new Pawn_TrainingTracker(pawn); return; }
            pawn.story = new Pawn_StoryTracker(pawn);
            pawn.skills = new Pawn_SkillTracker(pawn);
            pawn.apparel = new Pawn_ApparelTracker(pawn);
            pawn.guest = new Pawn_GuestTracker(pawn);
            pawn.timetable = new Pawn_TimetableTracker(pawn);
            pawn.outfits = new Pawn_OutfitTracker(pawn);
            pawn.playerSettings = new Pawn_PlayerSettings(pawn);
            pawn.workSettings = new Pawn_WorkSettings(pawn);
            pawn.interactions = new Pawn_InteractionsTracker(pawn);
        }
        public static void AddComponentsForSpawn(Pawn pawn) => pawn.needs?.AddOrRemoveNeedsAsAppropriate();
    }

    public static partial class PawnBioAndNameGenerator
    {
        /// <summary>
        /// No backstory is ever given here. TryGiveSolidBioTo always fails, and the shuffled path
        /// only sets a single name: the kind label plus the required last name or the thing ID.
        /// RimWorld generates backstories and full names.
        /// </summary>
        public static void GiveAppropriateBioAndNameTo(Pawn pawn, string requiredLastName, FactionDef factionType, bool forceNoBackstory = false)
        {
            List<BackstoryCategoryFilter> filters = GetBackstoryCategoryFiltersFor(pawn, factionType);
            if (!TryGiveSolidBioTo(pawn, requiredLastName, filters)) GiveShuffledBioTo(pawn, factionType, requiredLastName, filters, forceNoBackstory);
        }
        public static List<BackstoryCategoryFilter> GetBackstoryCategoryFiltersFor(Pawn pawn, FactionDef faction) => new List<BackstoryCategoryFilter> { new BackstoryCategoryFilter() };
        public static bool TryGiveSolidBioTo(Pawn pawn, string requiredLastName, List<BackstoryCategoryFilter> backstoryCategories) => false;
        public static void GiveShuffledBioTo(Pawn pawn, FactionDef factionType, string requiredLastName, List<BackstoryCategoryFilter> backstoryCategories, bool forceNoBackstory = false) =>
            pawn.Name = new NameSingle((pawn.kindDef?.label ?? "pawn") + " " + (requiredLastName ?? pawn.thingIDNumber.ToString()));
    }

    public partial class BackstoryCategoryFilter { public List<string> categories = new List<string>(); }

    public static partial class AgeInjuryUtility
    {
        public static void GenerateRandomOldAgeInjuries(Pawn pawn, bool tryNotToKillPawn) { }
    }

    public static partial class PawnAddictionHediffsGenerator
    {
        public static void GenerateAddictionsAndTolerancesFor(Pawn pawn) { }
    }

    public partial class InspirationDef : Def
    {
        public Type workerClass = typeof(InspirationWorker);
        public float baseCommonality = 1f;
        public InspirationWorker workerInt;
        public InspirationWorker Worker => workerInt ??= MakeWorker();
        InspirationWorker MakeWorker() { var w = (InspirationWorker)Activator.CreateInstance(workerClass); w.def = this; return w; }
    }

    public partial class InspirationWorker
    {
        public InspirationDef def;
        public virtual bool InspirationCanOccur(Pawn pawn) => pawn.Spawned;
        public virtual float CommonalityFor(Pawn pawn) => def.baseCommonality;
    }

    public partial class InspirationHandler
    {
        public Pawn pawn;
        public InspirationHandler(Pawn pawn) { this.pawn = pawn; }
        public InspirationDef GetRandomAvailableInspirationDef() =>
            DefDatabase<InspirationDef>.AllDefs.Where(d => d.Worker.InspirationCanOccur(pawn)).RandomElementByWeightWithFallback(d => d.Worker.CommonalityFor(pawn));
    }
}
