/*
 * Harmony patches that reshape RimWorld world generation. The planet grid gets a fixed subdivision
 * count, and the terrain grid is rebuilt without the vanilla post-processing. Faction, road,
 * river, lake, ancient site, ancient road and map animal steps are skipped. Features are rebuilt
 * from the ScenPart_Planet data in the scenario. Prefixes that return false stop the vanilla
 * method from running, and those that return true let it run afterwards.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;
using Verse.Noise;

namespace ValtaVex;

[HarmonyPatch(typeof(World))]
[HarmonyPatch("HasCaves")]
internal static class Harmony_HasCaves
{
    /// <summary>
    /// Overrides the vanilla answer: a tile has caves only when its hilliness is LargeHills or a
    /// later value of the Hilliness enum.
    /// </summary>
    public static void Postfix(ref World __instance, ref int tile, ref bool __result)
    {
        if (__instance.grid[tile].hilliness >= Hilliness.LargeHills)
        {
            __result = true;
        }
        else
        {
            __result = false;
        }
    }
}

[HarmonyPatch(typeof(PlanetShapeGenerator))]
[HarmonyPatch("Generate")]
internal static class Harmony_PlanetShapeGenerator
{
    public static bool Prefix(ref int subdivisionsCount)
    {
        // Replaces whatever count the caller passed, so every generated planet uses 7
        // subdivisions, and the vanilla generator then runs with it.
        subdivisionsCount = 7;
        return true;
    }
}

[HarmonyPatch(typeof(WorldGenStep_Factions))]
[HarmonyPatch("GenerateFresh")]
internal static class Harmony_WorldGenStep_Factions
{
    public static bool Prefix()
    {
        // Creates one faction from the NASA def and registers it. This replaces the whole vanilla
        // faction set, because returning false below skips the original step.
        var nasa = FactionGenerator.NewGeneratedFaction(new FactionGeneratorParms(FactionDef.Named("NASA")));
        Find.World.factionManager.Add(nasa);
        nasa.name = "NASA";
        // ToList takes a snapshot, because removing settlements while enumerating the live
        // collection would change it mid-loop.
        foreach (var settlement in Find.World.worldObjects.Settlements.ToList())
        {
            Find.World.worldObjects.Remove(settlement);
        }

        return false;
    }
}

[HarmonyPatch(typeof(WorldGenStep_Terrain))]
[HarmonyPatch("GenerateGridIntoWorld")]
internal static class Harmony_GenerateGridIntoWorld
{
    public static bool Prefix(WorldGenStep_Terrain __instance)
    {
        var stopwatch = Stopwatch.StartNew();
        // Fresh grid and path grid objects are assigned before anything reads Find.WorldGrid, so
        // tile generation below works against the new grid.
        Find.World.grid = new WorldGrid();
        Find.World.pathGrid = new WorldPathGrid();
        NoiseDebugUI.ClearPlanetNoises();
        // The noise setups must run before GenerateTileFor, which samples these noises for each
        // tile.
        __instance.SetupElevationNoise();
        __instance.SetupTemperatureOffsetNoise();
        __instance.SetupRainfallNoise();
        __instance.SetupHillinessNoise();
        __instance.SetupSwampinessNoise();
        // The elapsed time logged here covers only grid creation and noise setup, not the tile
        // loop.
        Log.Warning($"GenerateGridIntoWorld: {stopwatch.ElapsedMilliseconds}ms");
        var tiles = Find.WorldGrid.tiles;
        tiles.Clear();
        var tilesCount = Find.WorldGrid.TilesCount;
        // Tiles are added in index order, so list position i holds the tile generated for ID i.
        for (var i = 0; i < tilesCount; i++)
        {
            var tileFor = __instance.GenerateTileFor(i);
            tiles.Add(tileFor);
        }

        stopwatch.Stop();

        return false;
    }
}

[HarmonyPatch(typeof(WorldGenStep_Terrain))]
[HarmonyPatch("GenerateTileFor")]
internal static class Harmony_WorldGenStep_Terrain
{
    public static bool Prefix(WorldGenStep_Terrain __instance, int tileID, ref Tile __result)
    {
        // Returns true without touching anything, so the vanilla GenerateTileFor always runs.
        return true;
    }
}

[HarmonyPatch(typeof(WorldGenStep_Roads))]
[HarmonyPatch("GenerateFresh")]
internal static class Harmony_WorldGenStep_Roads
{
    public static bool Prefix()
    {
        return false; //Trap for the vanilla routine just in case
    }
}

[HarmonyPatch(typeof(WorldGenStep_Rivers))]
[HarmonyPatch("GenerateFresh")]
internal static class Harmony_WorldGenStep_Rivers
{
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(GenStep_Animals))]
[HarmonyPatch("Generate")]
internal static class Harmony_GenStep_Animals
{
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(WorldGenStep_Lakes))]
[HarmonyPatch("GenerateFresh")]
internal static class Harmony_WorldGenStep_Lakes
{
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(WorldGenStep_AncientSites))]
[HarmonyPatch("GenerateFresh")]
internal static class Harmony_WorldGenStep_AncientSites
{
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(WorldGenStep_AncientRoads))]
[HarmonyPatch("GenerateFresh")]
internal static class Harmony_WorldGenStep_AncientRoads
{
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(WorldGenStep_Features))]
[HarmonyPatch("GenerateFresh")]
internal static class Harmony_WorldGenStep_Features
{
    /// <summary>
    /// The TweakValue attributes expose these statics in the debug tweak menu under 1_Mars, with
    /// the given slider range.
    /// </summary>
    [TweakValue("1_Mars", 0f, 10f)]
    public static int mode = 0;

    [TweakValue("1_Mars", 0f, 1f)]
    public static float scale = 0.073f;

    [TweakValue("1_Mars", -180f, 180f)]
    public static float latOffset = 0f;

    [TweakValue("1_Mars", 0f, 360f)]
    public static float longOffset = 0f;

    [TweakValue("1_Mars", 0f, 1000f)]
    public static float radius = 180f;

    public static bool updated = false;

    private static int cachedEdgeTilesForCenter = -1;
    private static int cachedEdgeTilesForRadius = -1;
    private static int cachedEdgeTilesForWorldSeed = -1;
    private static List<int> cachedEdgeTiles = new List<int>();

    public static bool Prefix()
    {
        // Replaces any existing features, so each run starts from an empty set.
        Find.World.features = new WorldFeatures();
        Log.Warning("Generating features");
        var planet = Current.Game.Scenario.parts.OfType<ScenPart_Planet>().FirstOrDefault()?.planet;
        if (planet == null)
        {
            Log.Error("Null planet, shouldn't be possible");
            return false;
        }


        // Each planet feature becomes a WorldFeature using the Lake def, whatever kind of feature
        // it was.
        foreach (var valueFeature in planet.GetFeatures)
        {
            var feature = new WorldFeature
            {
                uniqueID = Find.UniqueIDsManager.GetNextWorldFeatureID(),
                def = DefDatabase<FeatureDef>.GetNamed("Lake"),
                name = valueFeature.cleanName,
                drawCenter = Quaternion.AngleAxis(valueFeature.centerlongitude, -Vector3.up) * Quaternion.AngleAxis(valueFeature.centerlatitude, -Vector3.right) * new Vector3(0f, 0f, 1f) * radius,
                maxDrawSizeInTiles = valueFeature.diameter * scale
            };
            // For example, at latitude 0 and longitude 0 the forward vector is not rotated, so
            // drawCenter is (0, 0, 180) with the default radius. A diameter of 100 gives a draw
            // size of 100 × 0.073 = 7.3 tiles.
            Find.WorldFeatures.features.Add(feature);
        }

        return false;
    }
}
