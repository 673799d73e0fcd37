/*
 * Harmony patches that change how the world map is drawn. After any layer renders, a terrain layer
 * has its submeshes emptied. Before either async dirty regeneration or full regeneration, the
 * star, ungenerated-planet-parts, hills and sun layers are stripped from the renderer's layer
 * list, and the original method then runs on what remains.
 */
using Verse;
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using Verse.Sound;
using UnityEngine;

namespace ValtaVex
{
    [HarmonyPatch(typeof(WorldSelector))]
    [HarmonyPatch("SelectUnderMouse")]
    static class Harmony_SelectUnderMouse
    {
        public static void Prefix(ref bool canSelectTile)
        {
        }
    }

    [HarmonyPatch(typeof(WorldLayer))]
    [HarmonyPatch("Render")]
    static class Harmony_WorldLayer_Terrain
    {
        public static void Postfix(WorldLayer_Terrain __instance)
        {
            // Render is patched on the base WorldLayer, so this postfix runs for every layer. The
            // exact type test leaves subclasses of WorldLayer_Terrain untouched.
            if (__instance.GetType() == typeof(WorldLayer_Terrain))
            {
                // This runs after the original Render has drawn, so later frames draw no terrain
                // mesh unless the submeshes are filled again.
                __instance.subMeshes.Clear();
            }
        }
    }

    [HarmonyPatch(typeof(WorldRenderer))]
    [HarmonyPatch("RegenerateDirtyLayersNow_Async")]
    static class Harmony_RegenerateDirtyLayersNow_Async
    {
        public static bool Prefix(WorldRenderer __instance)
        {
            // The layers are removed before the original runs, so they are never regenerated.
            // Repeat calls remove nothing, because the layers are already gone.
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_Stars);
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_UngeneratedPlanetParts);
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_Hills);
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_Sun);
            foreach (WorldLayer l in __instance.layers)
            {

            }
            // Returning true lets the original regeneration run on the reduced list.
            return true;
        }
    }

    [HarmonyPatch(typeof(WorldRenderer))]
    [HarmonyPatch("RegenerateAllLayersNow")]
    static class Harmony_RegenerateAllLayersNow
    {
        public static bool Prefix(WorldRenderer __instance)
        {
            // Full regeneration gets the same removal. WorldLayer_SunNew derives from WorldLayer,
            // not from WorldLayer_Sun, so it survives.
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_Stars);
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_UngeneratedPlanetParts);
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_Hills);
            __instance.layers.RemoveAll((WorldLayer x) => x is WorldLayer_Sun);
            foreach (WorldLayer l in __instance.layers)
            {

            }
            return true;
        }
    }
}
