/*
 * Rendering tweaks for pawns wearing an EVA suit. Before the renderer's dynamic parts are drawn,
 * the suit draws its own. The head material is replaced with null for every facing except south.
 */
using HarmonyLib;
using System.Reflection.Emit;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    [HarmonyPatch(typeof(PawnRenderer))]
    [HarmonyPatch("DrawDynamicParts")]
    public static class Harmony_DrawDynamicParts
    {
        public static void Prefix(PawnRenderer __instance, Vector3 rootLoc, float angle, Rot4 pawnRotation, PawnRenderFlags flags)
        {
            Apparel_EVAsuit item;
            // SuitedUp returns the worn suit through out. The suit then draws with the renderer's
            // position, angle, rotation and flags.
            if (__instance.pawn.SuitedUp(out item))
            {
                item.DrawDynamic(__instance, rootLoc, angle, pawnRotation, flags);
            }
        }
    }

    [HarmonyPatch(typeof(PawnGraphicSet))]
    [HarmonyPatch("HeadMatAt")]
    public static class Harmony_HeadMatAt
    {
        public static void Postfix(PawnGraphicSet __instance, ref Rot4 facing, ref Material __result)
        {
            if (__instance.pawn.SuitedUp() && facing != Rot4.South)
            {
                __result = null;
            }
        }
    }
}
