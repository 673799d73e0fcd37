// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class Map
    {
        public RoofGrid roofGridInt; public RoofGrid roofGrid => roofGridInt ??= new RoofGrid(this);
        public TerrainGrid terrainGridInt; public TerrainGrid terrainGrid => terrainGridInt ??= new TerrainGrid(this);
        public SnowGrid snowGridInt; public SnowGrid snowGrid => snowGridInt ??= new SnowGrid(this);
        public FertilityGrid fertilityGridInt; public FertilityGrid fertilityGrid => fertilityGridInt ??= new FertilityGrid(this);
        public GlowGrid glowGridInt; public GlowGrid glowGrid => glowGridInt ??= new GlowGrid(this);
        public SkyManager skyManagerInt; public SkyManager skyManager => skyManagerInt ??= new SkyManager(this);
        public WeatherManager weatherManagerInt; public WeatherManager weatherManager => weatherManagerInt ??= new WeatherManager(this);
        public WindManager windManagerInt; public WindManager windManager => windManagerInt ??= new WindManager(this);
        public GameConditionManager gameConditionManager; public GameConditionManager GameConditionManager => gameConditionManager ??= new GameConditionManager(this);
        public ThingGrid thingGridInt; public ThingGrid thingGrid => thingGridInt ??= new ThingGrid(this);
        public EdificeGrid edificeGridInt; public EdificeGrid edificeGrid => edificeGridInt ??= new EdificeGrid(this);
        public ListerThings listerThingsInt; public ListerThings listerThings => listerThingsInt ??= new ListerThings(this);
        public ListerBuildings listerBuildingsInt; public ListerBuildings listerBuildings => listerBuildingsInt ??= new ListerBuildings(this);
        public MapCellsInRandomOrder cellsInRandomOrderInt; public MapCellsInRandomOrder cellsInRandomOrder => cellsInRandomOrderInt ??= new MapCellsInRandomOrder(this);
    }

    public partial class MapCellsInRandomOrder
    {
        public List<IntVec3> randomizedCells;
        public MapCellsInRandomOrder(Map map) { randomizedCells = map.AllCells.OrderBy(c => Rand.Int).ToList(); }
        public IntVec3 Get(int index) => randomizedCells[index];
    }

    public static partial class GenSight
    {
        public static bool LineOfSight(IntVec3 start, IntVec3 end, Map map, bool skipFirstCell = false, Func<IntVec3, bool> validator = null)
        {
            int n = Math.Max(Math.Abs(end.x - start.x), Math.Abs(end.z - start.z));
            for (int i = skipFirstCell ? 1 : 0; i < n; i++)
            {
                var c = new IntVec3(start.x + (int)Math.Round((end.x - start.x) * (float)i / n), 0, start.z + (int)Math.Round((end.z - start.z) * (float)i / n));
                if (c != start && c.GetEdifice(map)?.def.Fillage == FillCategory.Full || validator != null && !validator(c)) return false;
            }
            return true;
        }
    }

    public partial class RoofDef : Def
    {
        public bool isThickRoof;
        public bool isNatural;
    }

    public partial class RoofGrid
    {
        public Map map;
        public RoofDef[] roofGrid;
        public RoofGrid(Map map) { this.map = map; roofGrid = new RoofDef[map.cellIndices.NumGridCells]; }
        public RoofDef RoofAt(IntVec3 c) => roofGrid[map.cellIndices.CellToIndex(c)];
        public bool Roofed(IntVec3 c) => RoofAt(c) != null;
        public void SetRoof(IntVec3 c, RoofDef def)
        {
            roofGrid[map.cellIndices.CellToIndex(c)] = def;
            map.Notify_RoomsDirty();
            map.mapDrawer.MapMeshDirty(c, MapMeshFlag.Roofs);
        }
    }

    public partial class TerrainDef : BuildableDef
    {
        public float fertility = 1f;
        public bool takeFootprints;
        public bool IsRiver;
        public static TerrainDef Named(string defName) => DefDatabase<TerrainDef>.GetNamed(defName);
    }

    public partial class TerrainGrid
    {
        public Map map;
        public TerrainDef[] topGrid;
        public TerrainGrid(Map map) { this.map = map; topGrid = new TerrainDef[map.cellIndices.NumGridCells]; }
        public TerrainDef TerrainAt(int ind) => topGrid[ind] ?? TerrainDefOf.Soil;
        public TerrainDef TerrainAt(IntVec3 c) => TerrainAt(map.cellIndices.CellToIndex(c));
        public void SetTerrain(IntVec3 c, TerrainDef newTerr)
        {
            topGrid[map.cellIndices.CellToIndex(c)] = newTerr;
            map.mapDrawer.MapMeshDirty(c, MapMeshFlag.Terrain);
        }
    }

    public partial class SnowGrid
    {
        public Map map;
        public float[] depthGrid;
        public SnowGrid(Map map) { this.map = map; depthGrid = new float[map.cellIndices.NumGridCells]; }
        public float GetDepth(IntVec3 c) => depthGrid[map.cellIndices.CellToIndex(c)];
        public void SetDepth(IntVec3 c, float newDepth) { depthGrid[map.cellIndices.CellToIndex(c)] = Math.Clamp(newDepth, 0f, 1f); map.mapDrawer.MapMeshDirty(c, MapMeshFlag.Snow); }
        public static bool CanCoexistWithSnow(ThingDef def) => def == null || def.category != ThingCategory.Building || def.Fillage != FillCategory.Full;
    }

    public partial class FertilityGrid
    {
        public Map map;
        public FertilityGrid(Map map) { this.map = map; }
        public float FertilityAt(IntVec3 loc) => loc.GetEdifice(map) != null ? 0f : map.terrainGrid.TerrainAt(loc).fertility;
    }

    public enum FillCategory { None, Partial, Full }
    public enum PsychGlow { Dark, Lit, Overlit }

    public partial class ThingDef
    {
        public FillCategory fillPercentCategory = FillCategory.None;
        public FillCategory Fillage => fillPercentCategory != FillCategory.None ? fillPercentCategory : passability == Traversability.Impassable ? FillCategory.Full : FillCategory.None;
    }

    public partial class GlowGrid
    {
        public Map map;
        public List<CompGlower> litGlowers = new List<CompGlower>();
        public int dirtyVersion;
        public GlowGrid(Map map) { this.map = map; }
        public void RegisterGlower(CompGlower newGlow) { if (!litGlowers.Contains(newGlow)) litGlowers.Add(newGlow); dirtyVersion++; }
        public void DeRegisterGlower(CompGlower oldGlow) { litGlowers.Remove(oldGlow); dirtyVersion++; }
        public void MarkGlowGridDirty(IntVec3 loc) => dirtyVersion++;
        /// <summary>
        /// The game reads glow from a cached per-cell grid, but this stub recomputes it on every
        /// call. It starts from the sky glow, or 0 if the cell is roofed, and raises it for each
        /// registered glower within its radius and in line of sight. Example: a glower with radius
        /// 6 at distance 5 gives min(1, 1 - 5/7 + 0.5) ≈ 0.79.
        /// </summary>
        public float GameGlowAt(IntVec3 c, bool ignoreCavePlants = false)
        {
            float glow = c.Roofed(map) ? 0f : map.skyManager.CurSkyGlow;
            foreach (CompGlower g in litGlowers)
            {
                if (g.parent.Map != map) continue;
                float r = g.Props.glowRadius, d = g.parent.Position.DistanceTo(c);
                if (d <= r && GenSight.LineOfSight(g.parent.Position, c, map, true)) glow = Math.Max(glow, Math.Min(1f, 1f - d / (r + 1f) + 0.5f));
            }
            return glow;
        }
        public PsychGlow PsychGlowAt(IntVec3 c) { float g = GameGlowAt(c); return g > 0.9f ? PsychGlow.Overlit : g > 0.3f ? PsychGlow.Lit : PsychGlow.Dark; }
    }

    public partial class SkyManager
    {
        public Map map;
        public float curSkyGlowInt = 1f;
        public SkyManager(Map map) { this.map = map; }
        public float CurSkyGlow => curSkyGlowInt;
        /// <summary>
        /// The game derives sky glow from sun position, weather and conditions; this stub uses the
        /// cosine of the hour plus 0.5, clamped to 0..1, then pulls it toward each active
        /// condition's sky target. A day is 60000 ticks and an hour is 2500. At hour 12 this gives
        /// 1.5, clamped to 1; at hour 0 it gives -0.5, clamped to 0.
        /// </summary>
        public void SkyManagerUpdate()
        {
            float hour = Find.TickManager.TicksAbs % 60000 / 2500f, sun = Math.Clamp((float)Math.Cos((hour - 12f) / 12f * Math.PI) + 0.5f, 0f, 1f);
            foreach (GameCondition c in map.GameConditionManager.ActiveConditions) if (c.SkyTarget(map) is SkyTarget t) sun += (t.glow - sun) * c.SkyTargetLerpFactor(map);
            curSkyGlowInt = sun;
        }
    }

    public partial struct SkyTarget
    {
        public float glow, lightsourceShineSize, lightsourceShineIntensity;
        public SkyColorSet colors;
        public SkyTarget(float glow, SkyColorSet colorSet, float lightsourceShineSize, float lightsourceShineIntensity) { this.glow = glow; colors = colorSet; this.lightsourceShineSize = lightsourceShineSize; this.lightsourceShineIntensity = lightsourceShineIntensity; }
    }

    public partial struct SkyColorSet
    {
        public UnityEngine.Color sky, shadow, overlay;
        public float saturation;
        public SkyColorSet(UnityEngine.Color sky, UnityEngine.Color shadow, UnityEngine.Color overlay, float saturation) { this.sky = sky; this.shadow = shadow; this.overlay = overlay; this.saturation = saturation; }
    }

    public partial class WeatherDef : Def
    {
        public float rainRate;
        public float windSpeedFactor = 1f;
    }

    public partial class WeatherManager
    {
        public Map map;
        public WeatherDef curWeather, lastWeather;
        public WeatherManager(Map map) { this.map = map; curWeather = DefDatabase<WeatherDef>.GetNamedSilentFail("Clear"); }
        public void TransitionTo(WeatherDef newWeather) { lastWeather = curWeather; curWeather = newWeather; }
    }

    public partial class WindManager
    {
        public Map map;
        public WindManager(Map map) { this.map = map; }
        /// <summary>
        /// Fixed at 0.5 times the current weather's wind factor, or 0.5 when there is no weather;
        /// the game's wind speed varies over time.
        /// </summary>
        public float WindSpeed => 0.5f * (map.weatherManager.curWeather?.windSpeedFactor ?? 1f);
    }

    public partial class ThingGrid
    {
        public Map map;
        public ThingGrid(Map map) { this.map = map; }
        public List<Thing> ThingsListAt(IntVec3 c) => c.InBounds(map) ? map.thingGridCells[map.cellIndices.CellToIndex(c)] : new List<Thing>();
        public List<Thing> ThingsListAtFast(int index) => map.thingGridCells[index];
        public IEnumerable<Thing> ThingsAt(IntVec3 c) => ThingsListAt(c);
        public T ThingAt<T>(IntVec3 c) where T : Thing => ThingsListAt(c).OfType<T>().FirstOrDefault();
    }

    public partial class EdificeGrid
    {
        public Map map;
        public EdificeGrid(Map map) { this.map = map; }
        public Building this[int index] => map.thingGridCells[index].OfType<Building>().FirstOrDefault(b => b.def.building == null || b.def.building.isEdifice);
        public Building this[IntVec3 c] => this[map.cellIndices.CellToIndex(c)];
    }

    public static partial class GridsUtility
    {
        public static List<Thing> GetThingList(this IntVec3 c, Map map) => map.thingGrid.ThingsListAt(c);
        public static Building GetEdifice(this IntVec3 c, Map map) => map.edificeGrid[c];
        public static TerrainDef GetTerrain(this IntVec3 c, Map map) => map.terrainGrid.TerrainAt(c);
        public static RoofDef GetRoof(this IntVec3 c, Map map) => map.roofGrid.RoofAt(c);
        public static bool Roofed(this IntVec3 c, Map map) => map.roofGrid.Roofed(c);
        /// <summary>
        /// Always false in this stub, so no cell ever counts as fogged; the game's version asks the
        /// map's fog grid.
        /// </summary>
        public static bool Fogged(this IntVec3 c, Map map) => false;
        public static Pawn GetFirstPawn(this IntVec3 c, Map map) => c.GetThingList(map).OfType<Pawn>().FirstOrDefault();
        public static Building GetFirstBuilding(this IntVec3 c, Map map) => c.GetThingList(map).OfType<Building>().FirstOrDefault();
        public static Thing GetFirstItem(this IntVec3 c, Map map) => c.GetThingList(map).FirstOrDefault(t => t.def.category == ThingCategory.Item);
        public static Thing GetFirstHaulable(this IntVec3 c, Map map) => c.GetThingList(map).FirstOrDefault(t => t.def.EverHaulable);
        public static Building GetTransmitter(this IntVec3 c, Map map) => c.GetThingList(map).OfType<Building>().FirstOrDefault(b => b.PowerComp != null && b.PowerComp.TransmitsPowerNow);
        public static bool InNoBuildEdgeArea(this IntVec3 c, Map map) => c.x < 10 || c.z < 10 || c.x >= map.Size.x - 10 || c.z >= map.Size.z - 10;
        public static int DistanceToEdge(this IntVec3 c, Map map) => Math.Min(Math.Min(c.x, c.z), Math.Min(map.Size.x - 1 - c.x, map.Size.z - 1 - c.z));
        public static IntVec3 ClampInsideMap(this IntVec3 c, Map map) => new IntVec3(Math.Clamp(c.x, 0, map.Size.x - 1), c.y, Math.Clamp(c.z, 0, map.Size.z - 1));
    }

    public static partial class GenGrid
    {
        public static bool InBounds(this IntVec3 c, Map map) => c.x >= 0 && c.z >= 0 && c.x < map.Size.x && c.z < map.Size.z;
        public static bool Impassable(this IntVec3 c, Map map) => c.GetThingList(map).Any(t => t.def.passability == Traversability.Impassable);
        public static bool Walkable(this IntVec3 c, Map map) => c.InBounds(map) && !c.Impassable(map);
        public static bool Standable(this IntVec3 c, Map map) => c.Walkable(map) && !c.GetThingList(map).Any(t => t.def.passability != Traversability.Standable);
    }

    public enum ThingRequestGroup { Undefined, Everything, Pawn, BuildingArtificial, FoodSource, FoodSourceNotPlantOrTree, HaulableEver, Plant }

    public partial struct ThingRequest
    {
        public ThingDef singleDef;
        public ThingRequestGroup group;
        public static ThingRequest ForDef(ThingDef singleDef) => new ThingRequest { singleDef = singleDef };
        public static ThingRequest ForGroup(ThingRequestGroup group) => new ThingRequest { group = group };
        public bool Accepts(Thing t) => singleDef != null ? t.def == singleDef : group.Includes(t.def);
    }

    public static partial class ThingListGroupHelper
    {
        public static bool Includes(this ThingRequestGroup group, ThingDef def)
        {
            switch (group)
            {
                case ThingRequestGroup.Everything: return true;
                case ThingRequestGroup.Pawn: return def.category == ThingCategory.Pawn;
                case ThingRequestGroup.BuildingArtificial: return def.category == ThingCategory.Building && !def.IsFrame;
                case ThingRequestGroup.FoodSource: return typeof(Building_NutrientPasteDispenser).IsAssignableFrom(def.thingClass) || def.IsNutritionGivingIngestible || def.category == ThingCategory.Plant;
                case ThingRequestGroup.FoodSourceNotPlantOrTree: return typeof(Building_NutrientPasteDispenser).IsAssignableFrom(def.thingClass) || def.IsNutritionGivingIngestible && def.category != ThingCategory.Plant;
                case ThingRequestGroup.HaulableEver: return def.EverHaulable;
                case ThingRequestGroup.Plant: return def.category == ThingCategory.Plant;
                default: return false;
            }
        }
    }

    public partial class ListerThings
    {
        public Map map;
        public Room room;
        public ListerThings(Map map, Room room = null) { this.map = map; this.room = room; }
        public List<Thing> AllThings => room?.ContainedThingsList ?? map.things;
        public List<Thing> ThingsOfDef(ThingDef def) => AllThings.Where(t => t.def == def).ToList();
        public List<Thing> ThingsMatching(ThingRequest req) => AllThings.Where(req.Accepts).ToList();
        public List<Thing> ThingsInGroup(ThingRequestGroup group) => ThingsMatching(ThingRequest.ForGroup(group));
    }

    public partial class ListerBuildings
    {
        public Map map;
        public ListerBuildings(Map map) { this.map = map; }
        public List<Building> allBuildingsColonist => map.things.OfType<Building>().Where(b => b.Faction != null && b.Faction == Faction.OfPlayerSilentFail).ToList();
        public IEnumerable<T> AllBuildingsColonistOfClass<T>() where T : Building => allBuildingsColonist.OfType<T>();
        public IEnumerable<Building> AllBuildingsColonistOfDef(ThingDef def) => allBuildingsColonist.Where(b => b.def == def);
        public bool ColonistsHaveBuilding(ThingDef def) => allBuildingsColonist.Any(b => b.def == def);
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf] public static partial class RoofDefOf { public static RoofDef RoofConstructed; }
    [DefOf] public static partial class TerrainDefOf { public static TerrainDef Soil, Sand, WaterOceanDeep; }

    public partial class Building_NutrientPasteDispenser : Building { }
}
