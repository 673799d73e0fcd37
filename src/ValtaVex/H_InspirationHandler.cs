/*
 * Replaces the game's random inspiration choice. Only inspirations from this mod's own content
 * pack that can occur for the pawn stay eligible, and one is picked by its commonality weight for
 * that pawn. The original method never runs.
 */
using HarmonyLib;
using RimWorld;
using System.Linq;
using Verse;

namespace ValtaVex
{
    [HarmonyPatch(typeof(InspirationHandler))]
    [HarmonyPatch("GetRandomAvailableInspirationDef")]
    public static class H_InspirationHandler
    {
        public static bool Prefix(InspirationHandler __instance, ref InspirationDef __result)
        {
            // When no def qualifies, the fallback null becomes the result.
            __result = DefDatabase<InspirationDef>.AllDefsListForReading.Where(x => (x.modContentPack == RenlaLix.RenlaLixMod.Settings.Mod.Content) && x.Worker.InspirationCanOccur(__instance.pawn)).RandomElementByWeightWithFallback(x => x.Worker.CommonalityFor(__instance.pawn), null);
            return false;
        }
    }
}
