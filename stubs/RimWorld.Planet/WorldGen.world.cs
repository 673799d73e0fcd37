// Stand-in for the game host (RimWorld.Planet): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Noise;

namespace RimWorld.Planet
{
    public enum OverallRainfall { AlmostNone, Little, LittleBitLess, Normal, LittleBitMore, High, VeryHigh }
    public enum OverallTemperature { VeryCold, Cold, LittleBitColder, Normal, LittleBitWarmer, Hot, VeryHot }
    public enum OverallPopulation { AlmostNone, Little, LittleBitLess, Normal, LittleBitMore, High, VeryHigh }

    public static partial class WorldGenerator
    {
        public static List<FactionDef> factions;
        /// <summary>
        /// The lakes, rivers, ancient sites, ancient roads and roads steps do nothing in this stub,
        /// unlike RimWorld, where those steps generate these features on the planet.
        /// </summary>
        public static List<WorldGenStep> GenStepsInOrder = new List<WorldGenStep> { new WorldGenStep_Terrain(), new WorldGenStep_Lakes(), new WorldGenStep_Rivers(), new WorldGenStep_AncientSites(), new WorldGenStep_Factions(), new WorldGenStep_AncientRoads(), new WorldGenStep_Roads(), new WorldGenStep_Features() };
        public static World GenerateWorld(float planetCoverage, string seedString, OverallRainfall overallRainfall, OverallTemperature overallTemperature, OverallPopulation population, List<FactionDef> factions = null)
        {
            Rand.PushState(GenText.StableStringHash(seedString));
            var world = new World();
            world.info = new WorldInfo { seedString = seedString, planetCoverage = planetCoverage, overallRainfall = overallRainfall, overallTemperature = overallTemperature, overallPopulation = population };
            Current.Game.World = world;
            WorldGenerator.factions = factions;
            world.FillComponents();
            if (world.factionManager.OfPlayer == null && DefDatabase<FactionDef>.AllDefs.FirstOrDefault(d => d.isPlayer) is FactionDef player)
                world.factionManager.Add(FactionGenerator.NewGeneratedFaction(new FactionGeneratorParms(player)));
            foreach (WorldGenStep step in GenStepsInOrder) step.GenerateFresh(seedString);
            Find.Scenario?.PostWorldGenerate();
            Rand.PopState();
            return world;
        }
    }

    public abstract partial class WorldGenStep
    {
        public abstract void GenerateFresh(string seed);
    }

    public partial class WorldGenStep_Terrain : WorldGenStep
    {
        public ModuleBase noiseElevation, noiseTemperatureOffset, noiseRainfall, noiseHilliness, noiseSwampiness;
        public override void GenerateFresh(string seed) => GenerateGridIntoWorld();
        public void GenerateGridIntoWorld()
        {
            Find.World.grid = new WorldGrid();
            Find.World.pathGrid = new WorldPathGrid();
            NoiseDebugUI.ClearPlanetNoises();
            SetupElevationNoise();
            SetupTemperatureOffsetNoise();
            SetupRainfallNoise();
            SetupHillinessNoise();
            SetupSwampinessNoise();
            List<Tile> tiles = Find.WorldGrid.tiles;
            tiles.Clear();
            for (int i = 0; i < Find.WorldGrid.TilesCount; i++) tiles.Add(GenerateTileFor(i));
        }
        static Perlin NewNoise(double frequency) => new Perlin(frequency, 2.0, 0.5, 6, Rand.Range(0, int.MaxValue), QualityMode.High);
        public void SetupElevationNoise() => noiseElevation = NewNoise(0.035);
        public void SetupTemperatureOffsetNoise() => noiseTemperatureOffset = NewNoise(0.018);
        public void SetupRainfallNoise() => noiseRainfall = NewNoise(0.015);
        public void SetupHillinessNoise() => noiseHilliness = NewNoise(0.06);
        public void SetupSwampinessNoise() => noiseSwampiness = NewNoise(0.09);
        public Tile GenerateTileFor(int tileID)
        {
            Vector3 p = Find.WorldGrid.GetTileCenter(tileID);
            WorldInfo info = Find.World.info;
            var t = new Tile { elevation = noiseElevation.GetValue(p) * 2000f + 400f };
            float hills = noiseHilliness.GetValue(p);
            t.hilliness = t.WaterCovered ? Hilliness.Flat : hills < -0.3f ? Hilliness.Flat : hills < 0.2f ? Hilliness.SmallHills : hills < 0.5f ? Hilliness.LargeHills : hills < 0.8f ? Hilliness.Mountainous : Hilliness.Impassable;
            float lat = Mathf.Abs(Find.WorldGrid.LongLatOf(tileID).y);
            t.temperature = 30f - lat * 0.7f - Mathf.Max(t.elevation, 0f) / 250f + noiseTemperatureOffset.GetValue(p) * 4f + ((int)info.overallTemperature - 3) * 8f;
            t.rainfall = Mathf.Max(0f, (noiseRainfall.GetValue(p) + 1f) * 1000f * (1f + ((int)info.overallRainfall - 3) / 3.5f));
            t.swampiness = t.hilliness <= Hilliness.SmallHills ? Mathf.Clamp01(noiseSwampiness.GetValue(p)) : 0f;
            float best = 0f;
            foreach (BiomeDef b in DefDatabase<BiomeDef>.AllDefs)
            {
                float score = b.Worker?.GetScore(t, tileID) ?? 0f;
                if (t.biome == null || score > best) { t.biome = b; best = score; }
            }
            return t;
        }
    }

    public partial class WorldGenStep_Factions : WorldGenStep
    {
        public override void GenerateFresh(string seed)
        {
            foreach (FactionDef def in WorldGenerator.factions ?? DefDatabase<FactionDef>.AllDefs.Where(d => !d.isPlayer).ToList())
                Find.World.factionManager.Add(FactionGenerator.NewGeneratedFaction(new FactionGeneratorParms(def)));
        }
    }

    public partial class WorldGenStep_Features : WorldGenStep
    {
        /// <summary>
        /// Only makes an empty WorldFeatures, unlike RimWorld, whose features step names and places
        /// features such as mountain ranges and oceans.
        /// </summary>
        public override void GenerateFresh(string seed) => Find.World.features = new WorldFeatures();
    }

    public partial class WorldGenStep_Roads : WorldGenStep { public override void GenerateFresh(string seed) { } }
    public partial class WorldGenStep_Rivers : WorldGenStep { public override void GenerateFresh(string seed) { } }
    public partial class WorldGenStep_Lakes : WorldGenStep { public override void GenerateFresh(string seed) { } }
    public partial class WorldGenStep_AncientSites : WorldGenStep { public override void GenerateFresh(string seed) { } }
    public partial class WorldGenStep_AncientRoads : WorldGenStep { public override void GenerateFresh(string seed) { } }
}

namespace RimWorld
{
    using RimWorld.Planet;

    public partial class FactionGeneratorParms
    {
        public FactionDef factionDef;
        public FactionGeneratorParms(FactionDef factionDef) { this.factionDef = factionDef; }
    }

    public static partial class FactionGenerator
    {
        /// <summary>
        /// Sets only the def, a load ID and a name copied from the def's label, unlike RimWorld,
        /// which also generates the name from the def's name maker and sets up relations and a
        /// leader.
        /// </summary>
        public static Faction NewGeneratedFaction(FactionGeneratorParms parms) =>
            new Faction { def = parms.factionDef, loadID = Find.UniqueIDsManager.GetNextFactionID(), Name = parms.factionDef.LabelCap };
    }

    public partial class FactionDef
    {
        public static FactionDef Named(string defName) => DefDatabase<FactionDef>.GetNamed(defName);
    }

    public partial class Faction
    {
        public string name { get => Name; set => Name = value; }
    }

    public partial class FeatureDef : Def { }

    public partial class BiomeDef : Def
    {
        public Type workerClass;
        public List<TerrainPatchMaker> terrainPatchMakers = new List<TerrainPatchMaker>();
        public List<TerrainThreshold> terrainsByFertility = new List<TerrainThreshold>();
        public BiomeWorker workerInt;
        public BiomeWorker Worker => workerInt ??= workerClass == null ? null : (BiomeWorker)Activator.CreateInstance(workerClass);
    }

    public abstract partial class BiomeWorker
    {
        public abstract float GetScore(Tile tile, int tileID);
    }
}
