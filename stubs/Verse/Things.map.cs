// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class Thing
    {
        public ThingDef stuffInt;
        public ThingDef Stuff => stuffInt;
        public void SetStuffDirect(ThingDef newStuff) => stuffInt = newStuff;
        public void SetFactionDirect(Faction newFaction) => factionInt = newFaction;
        public IntVec2 RotatedSize => Rotation.IsHorizontal ? new IntVec2(def.size.z, def.size.x) : def.size;
    }

    public partial class ThingWithComps
    {
        public void Comps_PostDraw() { foreach (ThingComp c in AllComps) c.PostDraw(); }
    }

    public partial class Building
    {
        /// <summary>
        /// Only checks for building properties and a different faction, where RimWorld also refuses
        /// a claim, among other cases, while hostile pawns are nearby.
        /// </summary>
        public bool ClaimableBy(Faction by) => def.building != null && Faction != by;
    }

    public partial class BuildableDef
    {
        public IntVec2 Size => size;
    }

    public partial class ThingDef
    {
        public List<StuffCategoryDef> stuffCategories;
        public bool blockWind;
        public float resourcesFractionWhenDeconstructed = 0.5f;
        public bool MadeFromStuff => !stuffCategories.NullOrEmpty();
        public bool CanHaveFaction => category == ThingCategory.Building || category == ThingCategory.Pawn;
    }

    public partial class TerrainDef
    {
        public string texturePath;
        public Color color = Color.white;
        public List<TerrainAffordanceDef> affordances = new List<TerrainAffordanceDef>();
    }

    public partial class Map
    {
        public int Area => Size.x * Size.z;
    }

    public partial struct CellRect : IEnumerable<IntVec3>
    {
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public IntVec3 BottomLeft => new IntVec3(minX, 0, minZ);
        public IntVec3 TopRight => new IntVec3(maxX, 0, maxZ);
        public IntVec3 RandomCell => new IntVec3(Rand.Range(minX, maxX + 1), 0, Rand.Range(minZ, maxZ + 1));
        public static CellRect WholeMap(Map map) => new CellRect(0, 0, map.Size.x, map.Size.z);
    }

    public static partial class GenAdj
    {
        public static IEnumerable<IntVec3> CellsOccupiedBy(this IntVec3 center, Rot4 rotation, IntVec2 size) => OccupiedRect(center, rotation, size).Cells;
    }

    public static partial class ThingCompUtility
    {
        public static T TryGetComp<T>(this Thing thing) where T : ThingComp => (thing as ThingWithComps)?.GetComp<T>();
    }

    public static partial class GridsUtility
    {
        public static Thing GetFirstThing(this IntVec3 c, Map map, ThingDef def) => c.GetThingList(map).FirstOrDefault(t => t.def == def);
        public static bool SupportsStructureType(this IntVec3 c, Map map, TerrainAffordanceDef surfaceType) => surfaceType == null || c.GetTerrain(map).affordances.Contains(surfaceType);
    }
}

namespace RimWorld
{
    using Verse;

    public partial class StuffCategoryDef : Def { }

    [DefOf] public static partial class StuffCategoryDefOf { public static StuffCategoryDef Woody; }

    public partial class DesignationCategoryDef
    {
        public List<Designator> resolvedDesignators = new List<Designator>();
    }

    public partial class CompProperties_Transporter
    {
        public bool showOverallStats = true;
    }

    public partial class CompAssignableToPawn : ThingComp
    {
        public List<Pawn> assignedPawns = new List<Pawn>();
        public IEnumerable<Pawn> AssignedPawns => assignedPawns;
    }

    public partial class CompRottable : ThingComp
    {
        public float rotProgressInt;
        public float RotProgress { get => rotProgressInt; set => rotProgressInt = value; }
    }

    public partial class Building_Bed
    {
        public int SleepingSlotsCount => def.size.x;
        public CompAssignableToPawn CompAssignableToPawn => GetComp<CompAssignableToPawn>();
    }

    public partial class Building_Door
    {
        public static Rot4 DoorRotationAt(IntVec3 loc, Map map) => (loc + IntVec3.East).Impassable(map) || (loc + IntVec3.West).Impassable(map) ? Rot4.North : Rot4.East;
    }

    public partial class Building_PlantGrower
    {
        public IEnumerable<Plant> PlantsOnMe => this.OccupiedRect().Cells.SelectMany(c => c.GetThingList(Map)).OfType<Plant>();
    }

    public partial class GameCondition
    {
        public string LabelCap => def.LabelCap;
    }

    public static partial class FireUtility
    {
        /// <summary>
        /// Only a fire on the thing's cells counts; RimWorld also counts a fire attached to the
        /// thing itself.
        /// </summary>
        public static bool IsBurning(this Thing t) => t.Spawned && t.OccupiedRect().Cells.Any(c => c.GetThingList(t.Map).Any(f => f is Fire));
    }

    public static partial class StoreUtility
    {
        static IEnumerable<Thing> Stores(Map map) => map.things.Where(s => s is IStoreSettingsParent p && p.StorageTabVisible && p.GetStoreSettings() != null);
        public static StoragePriority CurrentStoragePriorityOf(Thing t) =>
            t.Spawned && Stores(t.Map).FirstOrDefault(s => s.OccupiedRect().Contains(t.Position)) is IStoreSettingsParent p ? p.GetStoreSettings().Priority : StoragePriority.Unstored;
        /// <summary>
        /// Only store buildings are searched, and the result is the building's own position:
        /// stockpile zones, free room in the cell and whether the carrier can reach it are not
        /// considered, as they are in RimWorld.
        /// </summary>
        public static bool TryFindBestBetterStoreCellFor(Thing t, Pawn carrier, Map map, StoragePriority currentPriority, Faction faction, out IntVec3 foundCell, bool needAccurateResult = true)
        {
            Thing best = Stores(map).Where(s => s.Faction == faction && ((IStoreSettingsParent)s).GetStoreSettings().Priority > currentPriority && ((IStoreSettingsParent)s).GetStoreSettings().AllowedToAccept(t))
                .OrderByDescending(s => ((IStoreSettingsParent)s).GetStoreSettings().Priority).ThenBy(s => (s.Position - t.PositionHeld).LengthHorizontalSquared).FirstOrDefault();
            foundCell = best?.Position ?? IntVec3.Invalid;
            return best != null;
        }
    }
}
