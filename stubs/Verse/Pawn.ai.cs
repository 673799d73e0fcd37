// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse.AI;

namespace Verse
{
    public enum JobCondition : byte { Ongoing, Succeeded, Incompletable, InterruptForced }
    public enum Danger : byte { None, Some, Deadly }
    public enum TraverseMode : byte { ByPawn }
    public enum Gender : byte { None, Male, Female }
    public enum Intelligence : byte { Animal, ToolUser, Humanlike }

    public partial struct TraverseParms
    {
        public Pawn pawn;
        public Danger maxDanger;
        public TraverseMode mode;
        /// <summary>
        /// Only the pawn, danger and mode are kept in this stub; the door-bashing, fence-bashing
        /// and avoid-grid flags are dropped, whereas the game's TraverseParms stores them.
        /// </summary>
        public static TraverseParms For(Pawn pawn, Danger maxDanger = Danger.Deadly, TraverseMode mode = TraverseMode.ByPawn, bool canBashDoors = false, bool alwaysUseAvoidGrid = false, bool canBashFences = false) =>
            new TraverseParms { pawn = pawn, maxDanger = maxDanger, mode = mode };
    }

    public partial struct LocalTargetInfo : IEquatable<LocalTargetInfo>
    {
        public Thing thingInt;
        public IntVec3 cellInt;
        public LocalTargetInfo(Thing thing) { thingInt = thing; cellInt = IntVec3.Invalid; }
        public LocalTargetInfo(IntVec3 cell) { thingInt = null; cellInt = cell; }
        public static LocalTargetInfo Invalid => new LocalTargetInfo(IntVec3.Invalid);
        public Thing Thing => thingInt;
        public Pawn Pawn => thingInt as Pawn;
        public bool HasThing => thingInt != null;
        public bool IsValid => thingInt != null || cellInt.IsValid;
        public IntVec3 Cell => thingInt != null ? thingInt.PositionHeld : cellInt;
        public static explicit operator Thing(LocalTargetInfo t) => t.Thing;
        public string Label => thingInt != null ? thingInt.LabelShort : cellInt.ToString();
        public static implicit operator LocalTargetInfo(Thing t) => new LocalTargetInfo(t);
        public static implicit operator LocalTargetInfo(IntVec3 c) => new LocalTargetInfo(c);
        public static implicit operator LocalTargetInfo(TargetInfo t) => t.HasThing ? new LocalTargetInfo(t.Thing) : new LocalTargetInfo(t.Cell);
        public static bool operator ==(LocalTargetInfo a, LocalTargetInfo b) => a.HasThing || b.HasThing ? a.thingInt == b.thingInt : a.cellInt == b.cellInt;
        public static bool operator !=(LocalTargetInfo a, LocalTargetInfo b) => !(a == b);
        public bool Equals(LocalTargetInfo o) => this == o;
        public override bool Equals(object o) => o is LocalTargetInfo t && t == this;
        public override int GetHashCode() => thingInt?.GetHashCode() ?? cellInt.GetHashCode();
        public override string ToString() => thingInt?.ToString() ?? cellInt.ToString();
    }

    public partial struct TargetInfo
    {
        public Thing thingInt;
        public IntVec3 cellInt;
        public Map mapInt;
        public TargetInfo(Thing thing) { thingInt = thing; cellInt = IntVec3.Invalid; mapInt = null; }
        public TargetInfo(IntVec3 cell, Map map) { thingInt = null; cellInt = cell; mapInt = map; }
        public static TargetInfo Invalid => new TargetInfo(IntVec3.Invalid, null);
        public Thing Thing => thingInt;
        public bool HasThing => thingInt != null;
        public bool IsValid => thingInt != null || cellInt.IsValid;
        public IntVec3 Cell => thingInt != null ? thingInt.PositionHeld : cellInt;
        public Map Map => thingInt != null ? thingInt.MapHeld : mapInt;
        public static implicit operator TargetInfo(Thing t) => new TargetInfo(t);
        public override string ToString() => thingInt?.ToString() ?? cellInt.ToString();
    }

    public partial class JobDef : Def
    {
        public Type driverClass;
        public string reportString = "Doing something.";
        public int joyDuration = 4000;
        public int joyMaxParticipants = 1;
        public JoyKindDef joyKind;
    }

    public partial class Reachability
    {
        public Map map;
        public Reachability(Map map) { this.map = map; }
        /// <summary>
        /// Empty in this stub; the game clears the cached reachability results for the pawn, so
        /// nothing here ever goes stale or is refreshed.
        /// </summary>
        public void ClearCacheFor(Pawn p) { }
        /// <summary>
        /// Only checks that the cell is in bounds and standable in this stub; the game tests an
        /// actual path from the cell to the colony.
        /// </summary>
        public bool CanReachColony(IntVec3 c) => c.InBounds(map) && c.Standable(map);
    }

    public partial class MapPawns
    {
        /// <summary>
        /// Yields only colony prisoners in this stub; the game's property also includes the
        /// colony's slaves, as its name says.
        /// </summary>
        public IEnumerable<Pawn> SlavesAndPrisonersOfColonySpawned => pawnsSpawned.Where(p => p.IsPrisonerOfColony);
    }

    public partial class Map
    {
        public Reachability reachabilityInt;
        public Reachability reachability => reachabilityInt ??= new Reachability(this);
        public ReservationManager reservationManagerInt;
        public ReservationManager reservationManager => reservationManagerInt ??= new ReservationManager(this);
    }

    public enum FoodPreferability : byte { Undefined, NeverForNutrition, DesperateOnly, RawBad, RawTasty, MealAwful, MealSimple, MealFine, MealLavish }

    public partial class IngestibleProperties
    {
        public float nutrition = 0.05f;
        public int baseIngestTicks = 500;
        public FoodPreferability preferability;
        public float CachedNutrition => nutrition;
    }

    public partial class ThingDef
    {
        public ApparelProperties apparel;
        public bool IsApparel => apparel != null;
        public IngestibleProperties ingestible;
        public bool IsNutritionGivingIngestible => ingestible != null && ingestible.nutrition > 0f;
    }

    public partial class Thing
    {
        public virtual IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn) { yield break; }
        public IntVec3 InteractionCell => Position + def.interactionCellOffset.RotatedBy(Rotation);
        public virtual Thing SplitOff(int count)
        {
            if (count >= stackCount) { if (Spawned) DeSpawn(); holdingOwner?.GetDirectlyHeldThings().Remove(this); return this; }
            Thing piece = ThingMaker.MakeThing(def);
            piece.stackCount = count;
            stackCount -= count;
            return piece;
        }
        public float Ingested(Pawn ingester, float nutritionWanted)
        {
            IngestedCalculateAmounts(ingester, nutritionWanted, out int numTaken, out float nutritionIngested);
            if (numTaken >= stackCount) Destroy();
            else if (numTaken > 0) stackCount -= numTaken;
            return nutritionIngested;
        }
        protected virtual void IngestedCalculateAmounts(Pawn ingester, float nutritionWanted, out int numTaken, out float nutritionIngested)
        {
            float per = def.ingestible?.CachedNutrition ?? 0f;
            numTaken = per <= 0f ? stackCount : Math.Min(stackCount, Math.Max(1, (int)Math.Ceiling(nutritionWanted / per)));
            nutritionIngested = numTaken * per;
        }
    }

    public partial class RaceProperties
    {
        public Intelligence intelligence = Intelligence.Humanlike;
        public float baseHealthScale = 1f;
        public bool makesFootprints;
        /// <summary>
        /// Fixed at true in this stub; the game derives it from the race's food type, so races that
        /// eat nothing still report eating here.
        /// </summary>
        public bool EatsFood => true;
        public bool ToolUser => intelligence >= Intelligence.ToolUser;
    }

    public partial class Frame
    {
        /// <summary>
        /// Reads the WorkToBuild stat base of the thing to be built and falls back to 100 when
        /// absent; unlike the game, it applies no stuff or stat modifiers.
        /// </summary>
        public float WorkToBuild => def.entityDefToBuild?.statBases?.FirstOrDefault(s => s.stat?.defName == "WorkToBuild")?.value ?? 100f;
    }

    public static partial class GenCollection
    {
        public static IEnumerable<T> InRandomOrder<T>(this IEnumerable<T> source) => source.OrderBy(_ => Rand.Int).ToList();
        public static T RandomElementByWeightWithFallback<T>(this IEnumerable<T> source, Func<T, float> weightSelector, T fallback = default)
        {
            var l = source.Where(x => weightSelector(x) > 0f).ToList();
            float r = Rand.Value * l.Sum(weightSelector);
            foreach (T x in l) { r -= weightSelector(x); if (r <= 0f) return x; }
            return l.Count > 0 ? l[l.Count - 1] : fallback;
        }
    }

    public partial class PawnKindDef
    {
        public bool factionLeader;
        public static PawnKindDef Named(string defName) => DefDatabase<PawnKindDef>.GetNamed(defName);
    }

    public partial class Pawn : IThingHolder
    {
        public Gender gender;
        public Pawn_JobTracker jobs;
        public Pawn_PathFollower pather;
        public Pawn_MindState mindState;
        public Pawn_HealthTracker health;
        public Pawn_StoryTracker story;
        public Pawn_SkillTracker skills;
        public Pawn_RecordsTracker records;
        public Pawn_ApparelTracker apparel;
        public Pawn_InventoryTracker inventory;
        public Pawn_CarryTracker carryTracker;
        public Pawn_RotationTracker rotationTracker;
        public Pawn_GuestTracker guest;
        public Pawn_TrainingTracker training;
        public Pawn_TimetableTracker timetable;
        public Pawn_OutfitTracker outfits;
        public Pawn_PlayerSettings playerSettings;
        public Pawn_WorkSettings workSettings;
        public Pawn_InteractionsTracker interactions;
        public Pawn_RelationsTracker relations;
        public Job CurJob => jobs?.curJob;
        public JobDef CurJobDef => CurJob?.def;
        public bool Dead => health != null && health.Dead;
        public bool Downed => health != null && health.Downed;
        public bool Drafted;
        public bool InMentalState => mindState?.mentalStateHandler.InMentalState ?? false;
        public bool IsPrisoner => guest != null && guest.IsPrisoner;
        public bool IsPrisonerOfColony => IsPrisoner && guest.HostFaction == Faction.OfPlayer;
        /// <summary>
        /// Fixed at false in this stub; the game decides it from the pawn's kind and faction.
        /// </summary>
        public bool IsWildMan() => false;
        public bool IsColonistPlayerControlled => Spawned && IsColonist;
        public Ideo Ideo;
        /// <summary>
        /// Only despawns the pawn in this stub; both arguments are ignored, whereas the game can
        /// form or join a caravan and passes the pawn to the world.
        /// </summary>
        public void ExitMap(bool allowedToJoinOrCreateCaravan, Rot4 exitDir) { if (Spawned) DeSpawn(); }
        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (Gizmo g in base.GetGizmos()) yield return g;
            if (apparel != null) foreach (Apparel a in apparel.WornApparel) foreach (Gizmo g in a.GetWornGizmos()) yield return g;
        }
        /// <summary>
        /// Fixed at 1 in this stub; the game takes body size from the race and the current life
        /// stage.
        /// </summary>
        public float BodySize => 1f;
        public Faction HostFaction => guest?.HostFaction;
        public string LabelIndefinite() => Label;
        public string NameShortColored => LabelShort;
        public ThingOwner GetDirectlyHeldThings() => inventory?.innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren)
        {
            if (inventory != null) outChildren.Add(inventory);
            if (carryTracker != null) outChildren.Add(carryTracker);
            if (apparel != null) outChildren.Add(apparel);
        }
        public override void PostMake()
        {
            base.PostMake();
            PawnComponentsUtility.CreateInitialComponents(this);
        }
        public void Notify_Teleported(IntVec3 c)
        {
            Map map = Map;
            map.DeregisterThing(this);
            Position = c;
            map.RegisterThing(this);
        }
    }

    public partial class Pawn_RotationTracker
    {
        public Pawn pawn;
        public Pawn_RotationTracker(Pawn pawn) { this.pawn = pawn; }
        public void FaceCell(IntVec3 c)
        {
            IntVec3 d = c - pawn.Position;
            if (d.x != 0 || d.z != 0) pawn.Rotation = Math.Abs(d.x) > Math.Abs(d.z) ? (d.x > 0 ? Rot4.East : Rot4.West) : (d.z > 0 ? Rot4.North : Rot4.South);
        }
    }

    public partial class Pawn_CarryTracker : IThingHolder
    {
        public Pawn pawn;
        public ThingOwner<Thing> innerContainer;
        public Pawn_CarryTracker(Pawn pawn) { this.pawn = pawn; innerContainer = new ThingOwner<Thing>(this); }
        public Thing CarriedThing => innerContainer.Count == 0 ? null : innerContainer[0];
        public IThingHolder ParentHolder => pawn;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
        public int TryStartCarry(Thing item, int count, bool reserve = true)
        {
            if (item.Spawned) item.DeSpawn();
            int n = Math.Min(count, item.stackCount);
            Thing t = n < item.stackCount ? item.SplitOff(n) : item;
            return innerContainer.TryAdd(t) ? n : 0;
        }
        public bool TryStartCarry(Thing item)
        {
            if (item.Spawned) item.DeSpawn();
            return innerContainer.TryAdd(item);
        }
    }

    public partial class Pawn_InventoryTracker : IThingHolder
    {
        public Pawn pawn;
        public ThingOwner<Thing> innerContainer;
        public Pawn_InventoryTracker(Pawn pawn) { this.pawn = pawn; innerContainer = new ThingOwner<Thing>(this); }
        public IThingHolder ParentHolder => pawn;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
        public bool Contains(Thing item) => innerContainer.Contains(item);
        public bool UnloadEverything;
    }

    public partial class Pawn_HealthTracker
    {
        public Pawn pawn;
        public HediffSet hediffSet;
        public PawnCapacitiesHandler capacities;
        public bool dead, downed;
        public Pawn_HealthTracker(Pawn pawn) { this.pawn = pawn; hediffSet = new HediffSet(pawn); capacities = new PawnCapacitiesHandler(pawn); }
        public bool Dead => dead;
        public bool Downed => downed;
        public void AddHediff(Hediff hediff, BodyPartRecord part = null)
        {
            if (part != null) hediff.Part = part;
            hediffSet.AddDirect(hediff);
        }
        public void RemoveHediff(Hediff hediff) => hediffSet.hediffs.Remove(hediff);
        public void SetDead() => dead = true;
        /// <summary>
        /// Empty in this stub; the game spawns blood filth under the pawn.
        /// </summary>
        public void DropBloodFilth() { }
    }

    public partial class PawnCapacitiesHandler
    {
        public Pawn pawn;
        public PawnCapacitiesHandler(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Ignores the capacity in this stub and only asks whether the pawn is alive; the game
        /// compares the capacity's current level.
        /// </summary>
        public bool CapableOf(PawnCapacityDef capacity) => !pawn.Dead;
    }

    public partial class PawnCapacityDef : Def { }

    public partial class HediffSet
    {
        public Pawn pawn;
        public List<Hediff> hediffs = new List<Hediff>();
        public HediffSet(Pawn newPawn) { pawn = newPawn; }
        public void AddDirect(Hediff hediff)
        {
            Hediff have = hediffs.FirstOrDefault(h => h.def == hediff.def && h.Part == hediff.Part);
            if (have != null) { have.Severity += hediff.Severity; return; }
            hediff.pawn = pawn;
            hediffs.Add(hediff);
            hediff.PostAdd();
        }
        public bool HasHediff(HediffDef def, bool mustBeVisible = false) => GetFirstHediffOfDef(def, mustBeVisible) != null;
        public Hediff GetFirstHediffOfDef(HediffDef def, bool mustBeVisible = false) => hediffs.FirstOrDefault(h => h.def == def && (!mustBeVisible || h.Visible));
    }

    public partial class HediffDef : Def
    {
        public Type hediffClass = typeof(Hediff);
        public float initialSeverity = 0.5f;
        public float maxSeverity = float.MaxValue;

    }

    public partial class Hediff : IExposable
    {
        public HediffDef def;
        public Pawn pawn;
        public BodyPartRecord Part;
        public float severityInt;
        public bool visible = true;
        public virtual bool Visible => visible;
        public virtual float Severity
        {
            get => severityInt;
            set
            {
                severityInt = Math.Min(value, def.maxSeverity);
                // A severity at or below zero removes the hediff at once in this stub; the game
                // clamps it and leaves removal to the later health tick.
                if (severityInt <= 0f && pawn != null) pawn.health.RemoveHediff(this);
            }
        }
        public virtual void PostAdd() { }
        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref severityInt, "severity");
        }
    }

    public static partial class HediffMaker
    {
        public static Hediff MakeHediff(HediffDef def, Pawn pawn, BodyPartRecord partRecord = null)
        {
            var h = (Hediff)Activator.CreateInstance(def.hediffClass);
            h.def = def;
            h.pawn = pawn;
            h.Part = partRecord;
            h.severityInt = def.initialSeverity;
            return h;
        }
    }

    public static partial class HealthUtility
    {
        public static void AdjustSeverity(Pawn pawn, HediffDef hdDef, float sevOffset)
        {
            if (sevOffset == 0f) return;
            Hediff h = pawn.health.hediffSet.GetFirstHediffOfDef(hdDef);
            if (h != null) h.Severity += sevOffset;
            else if (sevOffset > 0f)
            {
                h = HediffMaker.MakeHediff(hdDef, pawn);
                h.Severity = sevOffset;
                pawn.health.AddHediff(h);
            }
        }
        /// <summary>
        /// Only sets the downed flag in this stub; the game inflicts real damage until the pawn
        /// falls, so no wounds or bleeding appear here.
        /// </summary>
        public static void DamageUntilDowned(Pawn p, bool allowBleedingWounds = true) => p.health.downed = true;
    }

    public partial class BodyPartDef : Def { }

    public partial class BodyPartRecord
    {
        public BodyDef body;
        public BodyPartDef def;
        public List<BodyPartRecord> parts = new List<BodyPartRecord>();
    }

    public partial class BodyDef
    {
        public BodyPartRecord corePart;
        public IEnumerable<BodyPartRecord> AllParts { get { var s = new Stack<BodyPartRecord>(); if (corePart != null) s.Push(corePart); while (s.Count > 0) { var p = s.Pop(); yield return p; foreach (var c in p.parts) s.Push(c); } } }
        public List<BodyPartRecord> GetPartsWithDef(BodyPartDef def) => AllParts.Where(p => p.def == def).ToList();
    }

    public partial class MentalBreakDef : Def
    {
        public MentalBreakIntensity intensity;
        public Type workerClass = typeof(MentalBreakWorker);
        public MentalBreakWorker workerInt;
        public MentalBreakWorker Worker => workerInt ??= MakeWorker();
        MentalBreakWorker MakeWorker() { var w = (MentalBreakWorker)Activator.CreateInstance(workerClass); w.def = this; return w; }
    }

    public partial class MentalBreakWorker
    {
        public MentalBreakDef def;
        public virtual bool BreakCanOccur(Pawn pawn) => pawn.Spawned && !pawn.Downed;
    }

    public enum MentalBreakIntensity : byte { None, Minor, Major, Extreme }

    public enum PawnGenerationContext : byte { All, PlayerStarter, NonPlayer }

    public partial struct PawnGenerationRequest
    {
        public PawnKindDef KindDef;
        public Faction Faction;
        public Gender? FixedGender;
        public string FixedLastName;
        /// <summary>
        /// Of all these arguments the stub keeps only the kind, faction, fixed gender and fixed
        /// last name; the game's request stores each one.
        /// </summary>
        public PawnGenerationRequest(PawnKindDef kind, Faction faction, PawnGenerationContext context, int tile, bool forceGenerateNewPawn, bool allowDead, bool allowDowned,
            bool canGeneratePawnRelations, bool mustBeCapableOfViolence, bool inhabitant, float colonistRelationChanceFactor, bool forceAddFreeWarmLayerIfNeeded, bool allowGay,
            bool allowFood, bool allowAddictions, bool worldPawnFactionDoesntMatter, bool forceNoIdeo, bool forceNoBackstory, bool forbidAnyTitle, float biocodeWeaponChance,
            float biocodeApparelChance, object extraPawnForExtraRelationChance, float relationWithExtraPawnChanceFactor, Predicate<Pawn> validatorPreGear,
            Predicate<Pawn> validatorPostGear, IEnumerable<TraitDef> forcedTraits, IEnumerable<TraitDef> prohibitedTraits, float? minChanceToRedressWorldPawn,
            float? fixedBiologicalAge, float? fixedChronologicalAge, Gender? fixedGender, string fixedLastName, string fixedBirthName, object fixedTitle, object fixedIdeo,
            bool? forceNoGear, bool forceDead, bool excludeBiologicalAgeRange, bool forceRecruitable)
        {
            KindDef = kind; Faction = faction; FixedGender = fixedGender; FixedLastName = fixedLastName;
        }
    }

    public static partial class PawnGenerator
    {
        public static Pawn GeneratePawn(PawnGenerationRequest request)
        {
            Pawn p = GeneratePawn(request.KindDef, request.Faction);
            p.gender = request.FixedGender ?? (Rand.Bool ? Gender.Male : Gender.Female);
            if (p.story != null) p.story.bodyType = p.gender == Gender.Female ? BodyTypeDefOf.Female : BodyTypeDefOf.Male;
            PawnBioAndNameGenerator.GiveAppropriateBioAndNameTo(p, request.FixedLastName, request.Faction?.def);
            AgeInjuryUtility.GenerateRandomOldAgeInjuries(p, true);
            PawnAddictionHediffsGenerator.GenerateAddictionsAndTolerancesFor(p);
            return p;
        }
    }

    public static partial class ThingUtility
    {
        public static bool DestroyedOrNull(this Thing t) => t == null || t.Destroyed;
    }

    public static partial class Rand
    {
        public static bool MTBEventOccurs(float mtb, float mtbUnit, float checkDuration) => mtb <= 0f || Chance(checkDuration / (mtb * mtbUnit));
    }

    public static partial class GenClosest
    {
        /// <summary>
        /// Scans every matching thing on the map and sorts by distance in this stub; the region
        /// search arguments are ignored, unlike the game, which limits the search by regions.
        /// </summary>
        public static Thing ClosestThingReachable(IntVec3 root, Map map, ThingRequest thingReq, PathEndMode peMode, TraverseParms traverseParams, float maxDistance = 9999f,
            Predicate<Thing> validator = null, IEnumerable<Thing> customGlobalSearchSet = null, int searchRegionsMin = 0, int searchRegionsMax = -1, bool forceAllowGlobalSearch = false,
            RegionType traversableRegionTypes = RegionType.Set_Passable, bool ignoreEntirelyForbiddenRegions = false) =>
            (customGlobalSearchSet ?? map.listerThings.ThingsMatching(thingReq))
                .Where(t => t.Spawned && (root - t.Position).LengthHorizontalSquared <= maxDistance * maxDistance && (validator == null || validator(t))
                    && (traverseParams.pawn == null || traverseParams.pawn.CanReach(t, peMode, traverseParams.maxDanger)))
                .OrderBy(t => (root - t.Position).LengthHorizontalSquared).FirstOrDefault();
    }

    public static partial class CellFinder
    {
        public static IntVec3 RandomEdgeCell(Map map)
        {
            return new CellRect(0, 0, map.Size.x, map.Size.z).EdgeCells.RandomElement();
        }
        public static bool TryFindRandomCellNear(IntVec3 root, Map map, int squareRadius, Predicate<IntVec3> validator, out IntVec3 result, int maxTries = -1)
        {
            bool found = CellRect.CenteredOn(root, squareRadius).ClipInsideMap(map).Cells.Where(c => validator == null || validator(c)).TryRandomElement(out result);
            if (!found) result = IntVec3.Invalid;
            return found;
        }
    }

    public static partial class CellFinderLoose
    {
        public static bool TryFindRandomNotEdgeCellWith(int minEdgeDistance, Predicate<IntVec3> validator, Map map, out IntVec3 result)
        {
            bool found = new CellRect(0, 0, map.Size.x, map.Size.z).ContractedBy(minEdgeDistance).Cells.Where(c => validator(c)).TryRandomElement(out result);
            if (!found) result = IntVec3.Invalid;
            return found;
        }
    }
}
