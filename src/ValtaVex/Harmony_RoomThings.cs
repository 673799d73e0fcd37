/*
 * Harmony patches for content gating and room rules. Recipes, buildables and build designators
 * from the core game or official expansions report as unavailable, unresearched or hidden.
 * Incidents from any content pack other than this mod's cannot fire unless forced. A room uses
 * outdoor temperature only when it touches the map edge or has an open roof. Fires outdoors or in
 * rooms touching the edge take extinguish damage, and new fires get zero chance to start there.
 * Tameness never decays, and doors get a fixed close delay.
 */
using HarmonyLib;
using RimWorld;
using Verse;
using UnityEngine;

namespace ValtaVex
{
    [HarmonyPatch(typeof(RecipeDef))]
    [HarmonyPatch("AvailableNow", MethodType.Getter)]
    static class Harmony_RecipeDef_AvailableNow
    {
        public static void Postfix(RecipeDef __instance, ref bool __result)
        {
            if (__instance.modContentPack.IsCoreMod || __instance.modContentPack.IsOfficialMod)
            {
                __result = false;
            }
        }
    }

    [HarmonyPatch(typeof(BuildableDef))]
    [HarmonyPatch("IsResearchFinished", MethodType.Getter)]
    static class Harmony_IsResearchFinished
    {
        public static void Postfix(BuildableDef __instance, ref bool __result)
        {
            if (__instance.modContentPack.IsCoreMod || __instance.modContentPack.IsOfficialMod)
            {
                __result = false;
            }
        }
    }

    /// <summary>
    /// Carries no data and serves as a marker extension on defs.
    /// </summary>
    public class ArchitectHidden : DefModExtension
    {
        public ArchitectHidden()
        {
        }
    }

    [HarmonyPatch(typeof(Designator_Build))]
    [HarmonyPatch("Visible", MethodType.Getter)]
    public static class Harmony_Designator_Build_Visible
    {
        public static void Postfix(Designator_Build __instance, ref bool __result)
        {
            if (__instance.PlacingDef.modContentPack.IsCoreMod || __instance.PlacingDef.modContentPack.IsOfficialMod)
            {
                __result = false;
            }
        }
    }

    [HarmonyPatch(typeof(Room))]
    [HarmonyPatch("UsesOutdoorTemperature", MethodType.Getter)]
    public static class Harmony_UsesOutdoorTemperature
    {
        public static bool Prefix(Room __instance, ref bool __result)
        {
            // One unroofed cell in an enclosed room makes OpenRoofCount 1, so the room uses
            // outdoor temperature.
            __result = __instance.TouchesMapEdge || __instance.OpenRoofCount > 0;
            return false;
        }
    }


    [HarmonyPatch(typeof(Fire))]
    [HarmonyPatch("DoComplexCalcs")]
    public static class Harmony_DoComplexCalcs
    {
        public static void Postfix(Fire __instance)
        {
            if (__instance.Position.UsesOutdoorTemperature(__instance.Map) || __instance.GetRoom(RegionType.Set_All).TouchesMapEdge)
            {
                // 100 Extinguish damage is applied after every complex calculation pass for a fire
                // at an outdoor cell or in a room touching the map edge.
                __instance.TakeDamage(new DamageInfo(DamageDefOf.Extinguish, 100f, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
            }
        }
    }

    [HarmonyPatch(typeof(FireUtility))]
    [HarmonyPatch("ChanceToStartFireIn")]
    public static class Harmony_ChanceToStartFireIn
    {
        public static bool Prefix(ref IntVec3 c, ref Map map, ref float __result)
        {
            if (c.UsesOutdoorTemperature(map))
            {
                __result = 0f;
                return false;
            }
            // A cell with no room also gets chance 0. Other cells fall through to the original
            // calculation.
            if (c.GetRoom(map) == null || c.GetRoom(map).TouchesMapEdge)
            {
                __result = 0f;
                return false;
            }
            return true;
        }
    }

    // RimWorld.TrainableUtility
    [HarmonyPatch(typeof(TrainableUtility), "TamenessCanDecay")]
    static class H_TamenessCanDecay
    {
        static void Postfix(ref bool __result)
        {
            __result = false;
        }
    }

    [HarmonyPatch(typeof(Building_Door))]
    [HarmonyPatch("DoorOpen")]
    public static class Harmony_DoorOpen
    {
        public static void Prefix(ref int ticksToClose)
        {
            // Overwrites the argument before the original runs, so every call uses 25 ticks
            // whatever the caller passed.
            ticksToClose = 25;
        }
    }

    [HarmonyPatch(typeof(IncidentWorker))]
    [HarmonyPatch("CanFireNow")]
    public static class Harmony_CanFireNow
    {
        public static bool Prefix(IncidentWorker __instance, IncidentParms parms, ref bool __result)
        {
            // Forced incidents skip this check and go on to the original.
            if (!parms.forced && __instance.def.modContentPack != RenlaLix.RenlaLixMod.Settings.Mod.Content)
            {
                __result = false;
                return false;
            }
            return true;
        }
    }
}
