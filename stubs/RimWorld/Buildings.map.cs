// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public partial class Building_Door : Building
    {
        public bool openInt;
        public int ticksUntilClose, ticksSinceOpen;
        public CompPowerTrader powerComp;
        public bool Open => openInt;
        public bool DoorPowerOn => powerComp != null && powerComp.PowerOn;
        /// <summary>
        /// Fixed open times here: 20 ticks when powered and 45 otherwise, so SlowsPawns below is
        /// true only for an unpowered door. In RimWorld the time comes from the door's open-speed
        /// stat.
        /// </summary>
        public int TicksToOpenNow => DoorPowerOn ? 20 : 45;
        public bool SlowsPawns => !DoorPowerOn || TicksToOpenNow > 20;
        public override void SpawnSetup(Map map, bool respawningAfterLoad) { base.SpawnSetup(map, respawningAfterLoad); powerComp = GetComp<CompPowerTrader>(); }
        /// <summary>
        /// Only factions are compared here: a door with no faction opens for anyone, and otherwise
        /// only for pawns of the same faction. RimWorld's version makes further checks on the pawn.
        /// </summary>
        public virtual bool PawnCanOpen(Pawn p) => Faction == null || p.Faction == Faction;
        public virtual bool BlocksPawn(Pawn p) => !openInt && !PawnCanOpen(p);
        public void StartManualOpenBy(Pawn opener) => DoorOpen();
        public void DoorOpen(int ticksToClose = 110)
        {
            ticksUntilClose = ticksToClose;
            if (openInt) return;
            openInt = true;
            ticksSinceOpen = 0;
        }
        public override void Tick()
        {
            base.Tick();
            if (!openInt) return;
            ticksSinceOpen++;
            if (ticksSinceOpen % 30 == 0) GenTemperature.EqualizeTemperaturesThroughBuilding(this, 1f, false);
            if (--ticksUntilClose <= 0 && Position.GetFirstPawn(Map) == null) openInt = false;
        }
        public override void ExposeData() { base.ExposeData(); Scribe_Values.Look(ref openInt, "open"); }
    }

    public partial class Building_Bed : Building
    {
        public bool forPrisonersInt;
        public bool ForPrisoners { get => forPrisonersInt; set => forPrisonersInt = value; }
        public static bool RoomCanBePrisonCell(Room r) => r != null && !r.TouchesMapEdge && !r.UsesOutdoorTemperature;
    }

    public partial class Building_TempControl : Building { }
    public partial class Building_PlantGrower : Building { }

    public enum PlantLifeStage { Sowing, Growing, Mature }
    public enum PlantPurpose { Food, Health, Beauty, Misc }

    public partial class PlantProperties
    {
        public PlantPurpose purpose = PlantPurpose.Food;
        public float growDays = 2f;
    }

    public partial class Plant : ThingWithComps
    {
        public float growthInt = 0.15f;
        public float Growth { get => growthInt; set => growthInt = Math.Clamp(value, 0f, 1f); }
        public PlantLifeStage LifeStage => growthInt >= 1f ? PlantLifeStage.Mature : PlantLifeStage.Growing;
        /// <summary>
        /// Growth here ignores temperature, light and fertility, unlike RimWorld. Each long tick
        /// adds 2000 / (60000 × growDays). With the default growDays of 2 that is 1/60, so a plant
        /// starting at 0.15 matures after 51 long ticks. LifeStage never reports Sowing.
        /// </summary>
        public override void TickLong() { base.TickLong(); Growth += 2000f / (60000f * def.plant.growDays); }
        public override void ExposeData() { base.ExposeData(); Scribe_Values.Look(ref growthInt, "growth"); }
    }

    public partial class CompProperties_Transporter : CompProperties
    {
        public float massCapacity = 150f;
        public bool max1PerGroup;
        public CompProperties_Transporter() { compClass = typeof(CompTransporter); }
    }

    public partial class CompShuttle : ThingComp
    {
        public bool permitShuttle;
    }

    public partial class CompTransporter : ThingComp, IThingHolder
    {
        public ThingOwner innerContainer;
        public int groupID = -1;
        public float massCapacityOverride = -1f;
        public CompTransporter() { innerContainer = new ThingOwner<Thing>(this); }
        public CompProperties_Transporter Props => (CompProperties_Transporter)props;
        public Map Map => parent.MapHeld;
        public CompShuttle Shuttle => parent.GetComp<CompShuttle>();
        public bool LoadingInProgressOrReadyToLaunch => groupID >= 0;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) => ThingOwnerUtility.AppendThingHoldersFromThings(outChildren, innerContainer);
        public virtual void Notify_ThingAdded(Thing t) { }
        public bool CancelLoad(Map map) { if (!LoadingInProgressOrReadyToLaunch) return false; TryRemoveLord(map); CleanUpLoadingVars(map); return true; }
        /// <summary>
        /// Empty here, so CancelLoad only clears groupID. In RimWorld this removes the lord of the
        /// loading group.
        /// </summary>
        public void TryRemoveLord(Map map) { }
        public void CleanUpLoadingVars(Map map) => groupID = -1;
        public override void CompTick() => innerContainer.ThingOwnerTick();
        public override void PostDestroy(DestroyMode mode, Map previousMap) { if (previousMap != null) innerContainer.TryDropAll(parent.Position, previousMap, ThingPlaceMode.Near); }
        public override void PostExposeData() { Scribe_Values.Look(ref groupID, "groupID", -1); Scribe_Deep.Look(ref innerContainer, "innerContainer", this); }
    }

    public interface IStoreSettingsParent
    {
        bool StorageTabVisible { get; }
        StorageSettings GetStoreSettings();
        StorageSettings GetParentStoreSettings();
    }

    public enum StoragePriority { Unstored, Low, Normal, Preferred, Important, Critical }

    public partial class StorageSettings : IExposable
    {
        public IStoreSettingsParent owner;
        public ThingFilter filter = new ThingFilter();
        public StoragePriority priorityInt = StoragePriority.Normal;
        public StorageSettings() { }
        public StorageSettings(IStoreSettingsParent owner) { this.owner = owner; }
        public StoragePriority Priority { get => priorityInt; set => priorityInt = value; }
        public void CopyFrom(StorageSettings other) { priorityInt = other.priorityInt; filter.CopyAllowancesFrom(other.filter); }
        public bool AllowedToAccept(Thing t) => filter.Allows(t.def) && (owner?.GetParentStoreSettings()?.AllowedToAccept(t) ?? true);
        public void ExposeData() { Scribe_Values.Look(ref priorityInt, "priority", StoragePriority.Normal); Scribe_Deep.Look(ref filter, "filter"); }
    }

    public partial class RecipeDef : Def
    {
        public ResearchProjectDef researchPrerequisite;
        public bool AvailableNow => researchPrerequisite == null || researchPrerequisite.IsFinished;
    }

    public partial class ResearchProjectDef : Def
    {
        public float baseCost = 100f, progress;
        public bool IsFinished => progress >= baseCost;
    }
}

namespace Verse
{
    using RimWorld;

    public partial class ThingDef
    {
        public PlantProperties plant;
    }

    public partial class Thing
    {
        public virtual bool CanStackWith(Thing other) => !Destroyed && !other.Destroyed && def.category == ThingCategory.Item && def == other.def && def.stackLimit > 1;
        public virtual void PostMapInit() { }
    }

    public partial class ThingWithComps
    {
        public virtual void ReceiveCompSignal(string signal) { }
    }

    public partial class BuildableDef
    {
        public List<ResearchProjectDef> researchPrerequisites;
        public bool IsResearchFinished => researchPrerequisites == null || researchPrerequisites.All(r => r.IsFinished);
    }

    public partial class BuildingProperties
    {
        public StorageSettings fixedStorageSettings, defaultStorageSettings;
        public bool isNaturalRock, isSittable;
        public EffecterDef effectWatching;
    }

    public partial class ThingFilter : IExposable
    {
        public HashSet<ThingDef> allowedDefs = new HashSet<ThingDef>();
        public List<ThingDef> thingDefs;
        public int AllowedDefCount => allowedDefs.Count;
        public IEnumerable<ThingDef> AllowedThingDefs => allowedDefs;
        public bool Allows(ThingDef def) => allowedDefs.Contains(def);
        public void SetAllow(ThingDef thingDef, bool allow) { if (allow) allowedDefs.Add(thingDef); else allowedDefs.Remove(thingDef); }
        public void CopyAllowancesFrom(ThingFilter other) => allowedDefs = new HashSet<ThingDef>(other.allowedDefs);
        public void ResolveReferences() { if (thingDefs != null) allowedDefs.UnionWith(thingDefs); }
        public void ExposeData() { List<ThingDef> l = allowedDefs.ToList(); Scribe_Collections.Look(ref l, "allowedDefs", LookMode.Def); allowedDefs = new HashSet<ThingDef>(l ?? new List<ThingDef>()); }
    }

    public partial class MinifiedThing : ThingWithComps, IThingHolder
    {
        public ThingOwner innerContainer;
        public MinifiedThing() { innerContainer = new ThingOwner<Thing>(this); }
        public Thing InnerThing { get => innerContainer.FirstOrDefault(); set { innerContainer.ClearAndDestroyContents(); if (value != null) innerContainer.TryAdd(value); } }
        public override string Label => InnerThing?.Label ?? base.Label;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) => ThingOwnerUtility.AppendThingHoldersFromThings(outChildren, innerContainer);
        public override void ExposeData() { base.ExposeData(); Scribe_Deep.Look(ref innerContainer, "innerContainer", this); }
    }

    public static partial class MinifyUtility
    {
        public static Thing GetInnerIfMinified(this Thing outerThing) => outerThing is MinifiedThing m ? m.InnerThing : outerThing;
        public static MinifiedThing MakeMinified(this Thing thing)
        {
            if (thing.Spawned) thing.DeSpawn();
            var m = (MinifiedThing)ThingMaker.MakeThing(ThingDef.Named("MinifiedThing"));
            m.InnerThing = thing;
            return m;
        }
    }
}
