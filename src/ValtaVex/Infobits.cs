/*
 * Replaces terrain selection during map generation and the choice of natural rock types for each
 * world tile. Terrain follows a fixed priority: river, solid rock when preferred, deep ocean
 * beach, river again, beach, biome patch makers, high-elevation rock, then fertility, with sand as
 * a logged last resort. Rock types come from the scenario's planet part, or from every
 * non-resource natural rock if it gives none, and are drawn with the tile as the seed.
 */
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace ValtaVex
{
    [HarmonyPatch(typeof(GenStep_Terrain))]
    [HarmonyPatch("TerrainFrom")]
    static class Harmony_TerrainFrom
    {
        // RimWorld.GenStep_Terrain
        public static bool Prefix(IntVec3 c, Map map, float elevation, float fertility,
            RiverMaker river, bool preferSolid, ref TerrainDef __result)
        {
            TerrainDef terrainDef = null;
            if (river != null)
            {
                terrainDef = river.TerrainAt(c, true);
            }
            // With preferSolid set and no river terrain, the rock's natural terrain wins before
            // any beach is checked.
            if (terrainDef == null && preferSolid)
            {
                __result = GenStep_RocksFromGrid.RockDefAt(c).building.naturalTerrain;
                return false;
            }

            TerrainDef terrainDef2 = BeachMaker.BeachTerrainAt(c, map.Biome);
            // Deep ocean beats river terrain. Other beach terrain beats only river-maker terrain
            // that is not river.
            if (terrainDef2 == TerrainDefOf.WaterOceanDeep)
            {
                __result = terrainDef2;
                return false;
            }
            if (terrainDef != null && terrainDef.IsRiver)
            {
                __result = terrainDef;
                return false;
            }
            if (terrainDef2 != null)
            {
                __result = terrainDef2;
                return false;
            }
            if (terrainDef != null)
            {
                __result = terrainDef;
                return false;
            }

            // The first patch maker that yields terrain wins, so their order in the biome decides
            // overlaps.
            for (int i = 0; i < map.Biome.terrainPatchMakers.Count; i++)
            {
                terrainDef2 = map.Biome.terrainPatchMakers[i].TerrainAt(c, map, fertility);
                if (terrainDef2 != null)
                {
                    __result = terrainDef2;
                    return false;
                }
            }

            // Cells at elevation 0.61 or above become rock terrain. Below that, fertility picks
            // from the biome's list.
            if (elevation >= 0.61f)
            {
                __result = GenStep_RocksFromGrid.RockDefAt(c).building.naturalTerrain;
                return false;
            }
            terrainDef2 = map.Biome.terrainsByFertility.TerrainAtValue(fertility);
            if (terrainDef2 != null)
            {
                __result = terrainDef2;
                return false;
            }
            // The flag limits the error log to the first miss, but every miss still returns sand.
            if (!GenStep_Terrain.debug_WarnedMissingTerrain)
            {
                Log.Error(string.Concat(new object[]
                {
                "No terrain found in biome ",
                map.Biome.defName,
                " for elevation=",
                elevation,
                ", fertility=",
                fertility
                }));
                GenStep_Terrain.debug_WarnedMissingTerrain = true;
            }

            __result = TerrainDefOf.Sand;
            return false;
        }
    }


    [HarmonyPatch(typeof(World))]
    [HarmonyPatch("NaturalRockTypesIn")]
    static class Harmony_NaturalRockTypesIn
    {
        // RimWorld.Planet.World
        public static bool Prefix(ref World __instance, int tile, ref IEnumerable<ThingDef> __result)
        {
            Rand.PushState();
            // Seeding with the tile makes the same tile always give the same rocks. PushState and
            // PopState restore the global random state afterwards.
            Rand.Seed = tile;
            // The scenario must contain a ScenPart_Planet, since First throws when there is none.
            var scenarioParam = Current.Game.Scenario.parts.OfType<ScenPart_Planet>().First();
            if (__instance.allNaturalRockDefs == null)
            {
                // The list is stored on the World and reused while it stays set.
                __instance.allNaturalRockDefs = scenarioParam.planet.RockTypes;

            }
            if (__instance.allNaturalRockDefs.NullOrEmpty())
            {
                __instance.allNaturalRockDefs = (from d in DefDatabase<ThingDef>.AllDefs
                                                 where d.IsNonResourceNaturalRock
                                                 select d).ToList<ThingDef>();
            }
            // The count is two or three, capped by the list size. With two defs and a roll of 3,
            // both defs are returned.
            int num = Rand.RangeInclusive(2, 3);
            if (num > __instance.allNaturalRockDefs.Count)
            {
                num = __instance.allNaturalRockDefs.Count;
            }
            World.tmpNaturalRockDefs.Clear();
            World.tmpNaturalRockDefs.AddRange(__instance.allNaturalRockDefs);
            List<ThingDef> list = new List<ThingDef>();
            for (int i = 0; i < num; i++)
            {
                // Each pick is removed from the scratch copy, so no rock repeats.
                ThingDef thingDef = World.tmpNaturalRockDefs.RandomElement<ThingDef>();
                World.tmpNaturalRockDefs.Remove(thingDef);
                list.Add(thingDef);
            }
            Rand.PopState();
            __result = list;
            return false;
        }
    }
}
