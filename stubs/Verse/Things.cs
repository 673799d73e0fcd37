// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public enum ThingCategory { None, Pawn, Item, Building, Plant, Projectile, Filth, Gas, Attachment, Mote, Ethereal, PsychicEmitter }
    public enum TickerType { Never, Normal, Rare, Long }
    public enum DestroyMode { Vanish, WillReplace, KillFinalize, KillFinalizeLeavingsOnly, Deconstruct, FailConstruction, Cancel, Refund, QuestLogic }
    public enum DrawerType { None, RealtimeOnly, MapMeshOnly, MapMeshAndRealTime }
    public enum Traversability { Standable, PassThroughOnly, Impassable }

    public partial class BuildableDef : Def
    {
        public List<Type> placeWorkers;
        public GraphicData graphicData;
        public IntVec2 size = IntVec2.One;
        public Traversability passability;
        public List<StatModifier> statBases;
        public List<ThingDefCountClass> costList;
        public TerrainAffordanceDef terrainAffordanceNeeded;
        public DesignationCategoryDef designationCategory;
        public List<PlaceWorker> placeWorkersInstantiatedInt;
        public List<PlaceWorker> PlaceWorkers => placeWorkersInstantiatedInt ??= placeWorkers?.Select(t => (PlaceWorker)Activator.CreateInstance(t)).ToList();
        public Graphic graphic => graphicData?.Graphic ?? BaseContent.BadGraphic;
    }

    public partial class ThingDef : BuildableDef
    {
        public Type thingClass = typeof(Thing);
        public ThingCategory category;
        public TickerType tickerType;
        public DrawerType drawerType = DrawerType.RealtimeOnly;
        public List<CompProperties> comps = new List<CompProperties>();
        public BuildingProperties building;
        public RaceProperties race;
        public int stackLimit = 1;
        public bool useHitPoints = true;
        public bool hasInteractionCell;
        public IntVec3 interactionCellOffset;
        public BuildableDef entityDefToBuild;
        public bool alwaysHaulable;
        public List<Type> inspectorTabs;
        public bool IsFrame => thingClass != null && typeof(Frame).IsAssignableFrom(thingClass);
        public bool IsBlueprint => thingClass != null && typeof(Blueprint).IsAssignableFrom(thingClass);
        public bool EverHaulable => alwaysHaulable || category == ThingCategory.Item;
        /// <summary>
        /// Always false in this stub; in RimWorld a def is minifiable when it has a minified def.
        /// </summary>
        public bool Minifiable => false;
        public T GetCompProperties<T>() where T : CompProperties => comps.OfType<T>().FirstOrDefault();
        public bool HasComp(Type compClass) => comps.Any(c => c.compClass == compClass);
        public static ThingDef Named(string defName) => DefDatabase<ThingDef>.GetNamed(defName);
        public override void ResolveReferences()
        {
            base.ResolveReferences();
            foreach (CompProperties c in comps) c.ResolveReferences(this);
            building?.ResolveReferences(this);
            if (category == ThingCategory.Mote) tickerType = TickerType.Normal;
        }
    }

    public partial class BuildingProperties
    {
        public bool isEdifice = true;
        public bool canPlaceOverWall;
        public virtual void ResolveReferences(ThingDef parent) { }
    }

    public partial class RaceProperties
    {
        /// <summary>
        /// Humanlike is a plain field that defaults to true, and Animal is just its negation, so
        /// every race counts as exactly one of the two; in RimWorld both are derived from the
        /// race's intelligence and flesh type, and mechanoids are neither.
        /// </summary>
        public bool Humanlike = true;
        public bool Animal => !Humanlike;
        public BodyDef body;
    }

    public partial class BodyDef : Def { }

    public partial class ThingDefCountClass
    {
        public ThingDef thingDef;
        public int count;
    }

    public partial class StatModifier { }

    public partial class CompProperties
    {
        public Type compClass = typeof(ThingComp);
        public CompProperties() { }
        public CompProperties(Type compClass) { this.compClass = compClass; }
        public virtual void ResolveReferences(ThingDef parentDef) { }
    }

    public partial class Thing : IExposable, ILoadReferenceable, ISelectable
    {
        public ThingDef def;
        public int thingIDNumber = -1;
        public IntVec3 positionInt = IntVec3.Invalid;
        public Rot4 rotationInt = Rot4.North;
        public Map mapIndexOrState;
        public int stackCount = 1;
        public int hitPointsInt = 100;
        public Faction factionInt;
        public bool destroyed;
        public IThingHolder holdingOwner;
        public virtual IntVec3 Position { get => positionInt; set => positionInt = value; }
        public virtual Rot4 Rotation { get => rotationInt; set => rotationInt = value; }
        public Map Map => mapIndexOrState;
        public Map MapHeld => Map ?? HolderThing?.MapHeld;
        public IntVec3 PositionHeld => Spawned ? Position : HolderThing?.PositionHeld ?? IntVec3.Invalid;
        Thing HolderThing
        {
            get
            {
                for (IThingHolder h = ParentHolder; h != null; h = h.ParentHolder)
                {
                    if (h is Thing t) return t;
                    if (h is ThingComp c) return c.parent;
                }
                return null;
            }
        }
        public bool Spawned => mapIndexOrState != null;
        public bool Destroyed => destroyed;
        public Faction Faction => factionInt;
        public virtual void SetFaction(Faction newFaction, Pawn recruiter = null) => factionInt = newFaction;
        public virtual IThingHolder ParentHolder => holdingOwner;
        public int HitPoints { get => hitPointsInt; set => hitPointsInt = value; }
        public int MaxHitPoints => Mathf.RoundToInt(this.GetStatValue(StatDefOf.MaxHitPoints));
        public string ThingID => def?.defName + thingIDNumber;
        /// <summary>
        /// The label ignores stackCount, unlike RimWorld, which appends the count to the label of a
        /// stack larger than one.
        /// </summary>
        public virtual string Label => def?.label ?? def?.defName;
        public virtual string LabelCap => Label.CapitalizeFirst();
        public virtual string LabelShort => Label;
        public virtual Vector3 DrawPos => Position.ToVector3Shifted();
        public virtual Graphic Graphic => def?.graphic;
        public virtual void PostMake() { }
        public virtual void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            mapIndexOrState = map;
            map.RegisterThing(this);
            map.mapDrawer.MapMeshDirty(Position, def.category == ThingCategory.Building ? MapMeshFlag.Things | MapMeshFlag.Buildings : MapMeshFlag.Things);
        }
        public virtual void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            Map.mapDrawer.MapMeshDirty(Position, def.category == ThingCategory.Building ? MapMeshFlag.Things | MapMeshFlag.Buildings : MapMeshFlag.Things);
            Map.DeregisterThing(this);
            mapIndexOrState = null;
        }
        public virtual void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            if (destroyed) return;
            if (Spawned) DeSpawn(mode);
            holdingOwner?.GetDirectlyHeldThings()?.Remove(this);
            destroyed = true;
            PostDestroy(mode);
        }
        public virtual void PostDestroy(DestroyMode mode) { }
        public virtual void Tick() { }
        public virtual void TickRare() { }
        public virtual void TickLong() { }
        public virtual void Draw() { }
        public virtual void Print(SectionLayer layer) => Graphic?.Print(layer, this, 0f);
        public virtual void DrawExtraSelectionOverlays() { }
        public virtual string GetInspectString() => "";
        public virtual IEnumerable<Gizmo> GetGizmos() { yield break; }
        public bool IsHashIntervalTick(int interval) => (Find.TickManager.TicksGame + thingIDNumber.HashOffset()) % interval == 0;
        /// <summary>
        /// Only def, ID, position and stack count are saved; rotation, hit points, faction and
        /// stuff are not, unlike RimWorld's Thing, which saves them.
        /// </summary>
        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref thingIDNumber, "id", -1);
            Scribe_Values.Look(ref positionInt, "pos", IntVec3.Invalid);
            Scribe_Values.Look(ref stackCount, "stackCount", 1);
        }
        public string GetUniqueLoadID() => "Thing_" + ThingID;
        public override string ToString() => ThingID;
    }

    public static partial class GenTicks
    {
        public static int HashOffset(this int i) => Math.Abs(i * 7919) % 100000;
        public const int TicksPerRealSecond = 60;
        public static float TicksToSeconds(this int numTicks) => numTicks / 60f;
        public static int SecondsToTicks(this float numSeconds) => Mathf.RoundToInt(60f * numSeconds);
        public static string ToStringSecondsFromTicks(this int numTicks) => TicksToSeconds(numTicks).ToString("F1") + " s";
    }

    public partial class ThingWithComps : Thing
    {
        public List<ThingComp> comps;
        public List<ThingComp> AllComps => comps ?? (comps = new List<ThingComp>());
        public T GetComp<T>() where T : ThingComp => comps?.OfType<T>().FirstOrDefault();
        public IEnumerable<T> GetComps<T>() where T : ThingComp => comps?.OfType<T>() ?? Enumerable.Empty<T>();
        public override string Label => AllComps.Aggregate(base.Label, (label, c) => c.TransformLabel(label));
        public void InitializeComps()
        {
            comps = new List<ThingComp>();
            foreach (CompProperties p in def.comps)
            {
                var c = (ThingComp)Activator.CreateInstance(p.compClass);
                c.parent = this;
                comps.Add(c);
                c.Initialize(p);
            }
        }
        public override void PostMake()
        {
            base.PostMake();
            foreach (ThingComp c in AllComps) c.PostPostMake();
        }
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            foreach (ThingComp c in AllComps.ToList()) c.PostSpawnSetup(respawningAfterLoad);
        }
        public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            Map map = Map;
            base.DeSpawn(mode);
            foreach (ThingComp c in AllComps.ToList()) c.PostDeSpawn(map);
        }
        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            Map map = Map;
            base.Destroy(mode);
            foreach (ThingComp c in AllComps.ToList()) c.PostDestroy(mode, map);
        }
        public override void Tick() { foreach (ThingComp c in AllComps.ToList()) c.CompTick(); }
        public override void TickRare() { foreach (ThingComp c in AllComps.ToList()) c.CompTickRare(); }
        public override void TickLong() { foreach (ThingComp c in AllComps.ToList()) c.CompTickLong(); }
        public override void Draw() { foreach (ThingComp c in AllComps) c.PostDraw(); }
        public override void DrawExtraSelectionOverlays() { foreach (ThingComp c in AllComps) c.PostDrawExtraSelectionOverlays(); }
        public void BroadcastCompSignal(string signal)
        {
            ReceiveCompSignal(signal);
            foreach (ThingComp c in AllComps.ToList()) c.ReceiveCompSignal(signal);
        }
        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (Gizmo g in base.GetGizmos()) yield return g;
            foreach (ThingComp c in AllComps) foreach (Gizmo g in c.CompGetGizmosExtra()) yield return g;
        }
        public override string GetInspectString() =>
            string.Join("\n", AllComps.Select(c => c.CompInspectStringExtra()).Where(s => !string.IsNullOrEmpty(s)));
        public override void ExposeData()
        {
            base.ExposeData();
            if (Scribe.mode == LoadSaveMode.LoadingVars) InitializeComps();
            foreach (ThingComp c in AllComps) c.PostExposeData();
        }
    }

    public partial class ThingComp
    {
        public ThingWithComps parent;
        public CompProperties props;
        public virtual void Initialize(CompProperties props) { this.props = props; }
        public virtual void PostPostMake() { }
        public virtual void PostSpawnSetup(bool respawningAfterLoad) { }
        public virtual void PostDeSpawn(Map map) { }
        public virtual void PostDestroy(DestroyMode mode, Map previousMap) { }
        public virtual void CompTick() { }
        public virtual void CompTickRare() { }
        public virtual void CompTickLong() { }
        public virtual void PostDraw() { }
        public virtual void PostDrawExtraSelectionOverlays() { }
        public virtual void PostExposeData() { }
        public virtual void ReceiveCompSignal(string signal) { }
        public virtual IEnumerable<Gizmo> CompGetGizmosExtra() { yield break; }
        public virtual string CompInspectStringExtra() => null;
        public virtual void PostPrintOnto(SectionLayer layer) { }
    }

    public partial class Building : ThingWithComps
    {
        /// <summary>
        /// Adds nothing to the base spawn, unlike RimWorld's Building, which also registers the
        /// building in the map's edifice grid and building lists.
        /// </summary>
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
        }
    }

    public partial class Frame : Building { }
    public partial class Blueprint : ThingWithComps { }

    public static partial class ThingMaker
    {
        public static Thing MakeThing(ThingDef def, ThingDef stuff = null)
        {
            var t = (Thing)Activator.CreateInstance(def.thingClass);
            t.def = def;
            t.thingIDNumber = Find.UniqueIDsManager.GetNextThingID();
            t.SetStuffDirect(stuff);
            (t as ThingWithComps)?.InitializeComps();
            t.HitPoints = t.MaxHitPoints;
            t.PostMake();
            return t;
        }
    }

    public static partial class GenSpawn
    {
        public static Thing Spawn(ThingDef def, IntVec3 loc, Map map, WipeMode wipeMode = WipeMode.Vanish) => Spawn(ThingMaker.MakeThing(def), loc, map, wipeMode);
        public static Thing Spawn(Thing newThing, IntVec3 loc, Map map, WipeMode wipeMode = WipeMode.Vanish) => Spawn(newThing, loc, map, newThing.Rotation, wipeMode);
        /// <summary>
        /// wipeMode is ignored, so things already on the cells stay where they are; RimWorld's
        /// GenSpawn clears or moves them according to the mode.
        /// </summary>
        public static Thing Spawn(Thing newThing, IntVec3 loc, Map map, Rot4 rot, WipeMode wipeMode = WipeMode.Vanish, bool respawningAfterLoad = false)
        {
            newThing.Position = loc;
            newThing.Rotation = rot;
            newThing.SpawnSetup(map, respawningAfterLoad);
            return newThing;
        }
    }

    public enum WipeMode { Vanish, FullRefund, VanishOrMoveAside }

    public interface IThingHolder
    {
        IThingHolder ParentHolder { get; }
        ThingOwner GetDirectlyHeldThings();
        void GetChildHolders(List<IThingHolder> outChildren);
    }

    public partial class ThingOwner : List<Thing> { }
}

namespace Verse
{
    public partial class TerrainAffordanceDef : Def { }
}

namespace RimWorld
{
    public partial class DesignationCategoryDef : Verse.Def { }
}
