// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse.Noise;

namespace Verse
{
    public static partial class MapGenerator
    {
        public static Map mapBeingGenerated;
        public static Dictionary<string, MapGenFloatGrid> data = new Dictionary<string, MapGenFloatGrid>();
        /// <summary>
        /// A fixed list of four steps in this stub; the game takes its generation steps from the
        /// map generator def.
        /// </summary>
        public static List<GenStep> GenStepsInOrder = new List<GenStep> { new GenStep_ElevationFertility(), new GenStep_RocksFromGrid(), new GenStep_Terrain(), new GenStep_Animals() };
        public static MapGenFloatGrid Elevation => FloatGridNamed("Elevation");
        public static MapGenFloatGrid Fertility => FloatGridNamed("Fertility");
        public static MapGenFloatGrid FloatGridNamed(string name) => data.TryGetValue(name, out MapGenFloatGrid g) && g.map == mapBeingGenerated ? g : data[name] = new MapGenFloatGrid(mapBeingGenerated);
        public static Map GenerateMap(IntVec3 mapSize, MapParent parent)
        {
            var map = new Map(Find.UniqueIDsManager.GetNextMapID(), mapSize);
            map.info.parent = parent;
            map.info.Size = mapSize;
            mapBeingGenerated = map;
            data.Clear();
            Current.Game.AddMap(map);
            map.FillComponents();
            int seed = Gen.HashCombineInt(Find.World?.info.Seed ?? 0, map.Tile);
            Rand.PushState(seed);
            RockNoises.Init(map);
            foreach (GenStep step in GenStepsInOrder)
            {
                Rand.Seed = Gen.HashCombineInt(seed, step.SeedPart);
                step.Generate(map, default);
            }
            Find.Scenario?.GenerateIntoMap(map);
            Rand.PopState();
            foreach (MapComponent c in map.components.ToList()) c.FinalizeInit();
            foreach (MapComponent c in map.components.ToList()) c.MapGenerated();
            Find.Scenario?.PostMapGenerate(map);
            mapBeingGenerated = null;
            return map;
        }
    }

    public partial class MapGenFloatGrid
    {
        public Map map;
        public float[] grid;
        public MapGenFloatGrid(Map map) { this.map = map; grid = new float[map.cellIndices.NumGridCells]; }
        public float this[IntVec3 c] { get => grid[map.cellIndices.CellToIndex(c)]; set => grid[map.cellIndices.CellToIndex(c)] = value; }
    }

    public abstract partial class GenStep
    {
        public abstract int SeedPart { get; }
        public abstract void Generate(Map map, GenStepParams parms);
    }

    public partial struct GenStepParams { }

    public partial class ThingDef
    {
        public bool IsNonResourceNaturalRock => category == ThingCategory.Building && building != null && building.isNaturalRock && !building.isResourceRock;
    }

    public partial class BuildingProperties
    {
        public bool isResourceRock;
        public TerrainDef naturalTerrain;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class GenStep_ElevationFertility : GenStep
    {
        public override int SeedPart => 826504671;
        public override void Generate(Map map, GenStepParams parms)
        {
            var elevation = new Perlin(0.021, 2.0, 0.5, 6, Rand.Range(0, int.MaxValue), QualityMode.High);
            var fertility = new Perlin(0.021, 2.0, 0.5, 6, Rand.Range(0, int.MaxValue), QualityMode.High);
            Hilliness hills = map.Tile >= 0 && Find.WorldGrid?[map.Tile] is Tile t ? t.hilliness : Hilliness.Flat;
            float scale = hills switch { Hilliness.Flat => 0.3f, Hilliness.SmallHills => 0.6f, Hilliness.LargeHills => 0.8f, Hilliness.Mountainous => 1f, Hilliness.Impassable => 1.4f, _ => 0.5f };
            foreach (IntVec3 c in map.AllCells)
            {
                MapGenerator.Elevation[c] = (elevation.GetValue(c) * 0.5f + 0.5f) * scale;
                MapGenerator.Fertility[c] = fertility.GetValue(c) * 0.5f + 0.5f;
            }
        }
    }

    public partial class GenStep_RocksFromGrid : GenStep
    {
        public override int SeedPart => 1182952823;
        public static ThingDef RockDefAt(IntVec3 c) => RockNoises.rockNoises.OrderByDescending(r => r.noise.GetValue(c)).FirstOrDefault()?.rockDef;
        public override void Generate(Map map, GenStepParams parms)
        {
            foreach (IntVec3 c in map.AllCells)
                if (MapGenerator.Elevation[c] >= 0.7f && RockDefAt(c) is ThingDef rock) GenSpawn.Spawn(rock, c, map);
        }
    }

    public partial class RockNoises
    {
        public ThingDef rockDef;
        public ModuleBase noise;
        public static List<RockNoises> rockNoises = new List<RockNoises>();
        public static void Init(Map map)
        {
            rockNoises = (map.Tile >= 0 && Find.World != null ? Find.World.NaturalRockTypesIn(map.Tile) : Enumerable.Empty<ThingDef>())
                .Select(d => new RockNoises { rockDef = d, noise = new Perlin(0.005, 2.0, 0.5, 6, Rand.Range(0, int.MaxValue), QualityMode.Medium) }).ToList();
        }
    }

    public partial class GenStep_Terrain : GenStep
    {
        public static bool debug_WarnedMissingTerrain;
        public override int SeedPart => 262606459;
        public override void Generate(Map map, GenStepParams parms)
        {
            if (map.Biome == null) return;
            foreach (IntVec3 c in map.AllCells)
                if (TerrainFrom(c, map, MapGenerator.Elevation[c], MapGenerator.Fertility[c], null, false) is TerrainDef t) map.terrainGrid.SetTerrain(c, t);
        }
        public static TerrainDef TerrainFrom(IntVec3 c, Map map, float elevation, float fertility, RiverMaker river, bool preferSolid)
        {
            TerrainDef t = river?.TerrainAt(c, true) ?? BeachMaker.BeachTerrainAt(c, map.Biome);
            if (t != null) return t;
            foreach (TerrainPatchMaker pm in map.Biome.terrainPatchMakers)
                if (pm.TerrainAt(c, map, fertility) is TerrainDef p) return p;
            if ((preferSolid || elevation >= 0.61f) && GenStep_RocksFromGrid.RockDefAt(c)?.building?.naturalTerrain is TerrainDef rock) return rock;
            t = map.Biome.terrainsByFertility.TerrainAtValue(fertility);
            if (t == null && !debug_WarnedMissingTerrain)
            {
                Log.Error("No terrain found in biome " + map.Biome.defName + " for elevation=" + elevation + ", fertility=" + fertility);
                debug_WarnedMissingTerrain = true;
            }
            return t ?? TerrainDefOf.Sand;
        }
    }

    public partial class GenStep_Animals : GenStep
    {
        public override int SeedPart => 1298760307;
        /// <summary>
        /// The game picks animals by the biome's densities; this stub spawns one random animal kind
        /// per 2000 cells, each at a random cell. For example, a 250×250 map of 62500 cells gets 31
        /// animals.
        /// </summary>
        public override void Generate(Map map, GenStepParams parms)
        {
            List<PawnKindDef> kinds = DefDatabase<PawnKindDef>.AllDefs.Where(k => k.race?.race != null && k.race.race.Animal).ToList();
            for (int i = 0; kinds.Count > 0 && i < map.cellIndices.NumGridCells / 2000; i++)
                GenSpawn.Spawn(PawnGenerator.GeneratePawn(kinds.RandomElement()), new IntVec3(Rand.Range(0, map.Size.x), 0, Rand.Range(0, map.Size.z)), map);
        }
    }

    public static partial class BeachMaker
    {
        /// <summary>
        /// The game shapes beaches with noise along the coast facing the ocean. This stub only
        /// checks for any ocean neighbour tile, then lays fixed bands along the z = 0 edge: deep
        /// water below z 3 and sand for z 3 to 5.
        /// </summary>
        public static TerrainDef BeachTerrainAt(IntVec3 loc, BiomeDef biome)
        {
            Map map = MapGenerator.mapBeingGenerated;
            if (map == null || map.Tile < 0 || !Find.WorldGrid.tileNeighbors[map.Tile].Any(n => Find.WorldGrid[n]?.biome?.defName == "Ocean")) return null;
            return loc.z < 3 ? TerrainDefOf.WaterOceanDeep : loc.z < 6 ? TerrainDefOf.Sand : null;
        }
    }

    public partial class TerrainPatchMaker
    {
        public float perlinFrequency = 0.01f;
        public List<TerrainThreshold> thresholds = new List<TerrainThreshold>();
        public ModuleBase noise;
        public Map currentlyInitializedForMap;
        public TerrainDef TerrainAt(IntVec3 c, Map map, float fertility)
        {
            if (currentlyInitializedForMap != map)
            {
                noise = new Perlin(perlinFrequency, 2.0, 0.5, 6, Rand.Range(0, int.MaxValue), QualityMode.Medium);
                currentlyInitializedForMap = map;
            }
            return thresholds.TerrainAtValue(noise.GetValue(c));
        }
        public void Cleanup() { noise = null; currentlyInitializedForMap = null; }
    }

    public partial class TerrainThreshold
    {
        public TerrainDef terrain;
        public float min = -1000f, max = 1000f;
        public static TerrainDef TerrainAtValue(List<TerrainThreshold> threshes, float val) => threshes?.FirstOrDefault(t => t.min <= val && val < t.max)?.terrain;
    }

    public static partial class TerrainThresholdUtility
    {
        public static TerrainDef TerrainAtValue(this List<TerrainThreshold> threshes, float val) => TerrainThreshold.TerrainAtValue(threshes, val);
    }

    public partial class RiverDef : Def
    {
        public float widthOnMap = 10f;
    }

    public partial class RiverMaker
    {
        public Vector3 center;
        public float angle;
        public RiverDef riverDef;
        public RiverMaker(Vector3 center, float angle, RiverDef riverDef) { this.center = center; this.angle = angle; this.riverDef = riverDef; }
        /// <summary>
        /// This stub gives a straight band of width widthOnMap through center at the given angle,
        /// filled with the first def marked as river, and ignores recordForValidation. The game's
        /// river maker curves and shapes its course.
        /// </summary>
        public TerrainDef TerrainAt(IntVec3 loc, bool recordForValidation = false)
        {
            float a = angle * Mathf.Deg2Rad, dx = loc.x - center.x, dz = loc.z - center.z;
            return Mathf.Abs(dx * Mathf.Cos(a) - dz * Mathf.Sin(a)) <= riverDef.widthOnMap / 2f ? DefDatabase<TerrainDef>.AllDefs.FirstOrDefault(t => t.IsRiver) : null;
        }
    }
}
