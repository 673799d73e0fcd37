/*
 * Ties skylights and indoor gardens into the game through Harmony patches. Glow at skylit cells is
 * raised to the current sky glow. The outdoors need reads roofs through a swap that treats
 * indoor-garden rooms as unroofed. Lighting overlay regeneration briefly clears roofs over skylit
 * cells and restores them afterwards, and removing a roof calls Poof on roof-mounted things in
 * that cell.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace TelneRio;

[HarmonyPatch(typeof(GlowGrid), nameof(GlowGrid.GameGlowAt))]
[HarmonyPatch(new[] { typeof(IntVec3), typeof(bool) })]
internal static class Patch_GameGlowAt
{
    // Glow below 1 is raised to the sky glow but never lowered: 0.3 with sky glow 0.8 becomes 0.8,
    // while 0.3 at a sky glow of 0.1 stays 0.3. The map must have an entry in LightComps, since
    // the dictionary indexer throws on a missing key.
    private static void Postfix(GlowGrid __instance, ref IntVec3 c, ref float __result)
    {
        if (__result < 1f && MapComp_Skylights.LightComps[__instance.map.uniqueID].SkylightGrid[__instance.map.cellIndices.CellToIndex(c)])
        {
            __result = Mathf.Max(__result, __instance.map.skyManager.CurSkyGlow);
        }
    }
}

[HarmonyPatch(typeof(Need_Outdoors), nameof(Need_Outdoors.NeedInterval))]
internal static class Patch_NeedInterval
{
    /// <summary>
    /// True only when the opcode matches and the operand is a local whose index equals ind.
    /// </summary>
    public static bool oploc(this CodeInstruction obj, OpCode oc, int ind)
    {
        if (obj.opcode == oc)
        {
            return obj.operand is LocalBuilder builder && builder.LocalIndex == ind;
        }

        return false;
    }

    public static bool loc(this CodeInstruction obj, int ind)
    {
        return obj.operand is LocalBuilder builder && builder.LocalIndex == ind;
    }

    public static bool op(this CodeInstruction obj, OpCode oc)
    {
        return obj.opcode == oc;
    }

    /// <summary>
    /// Takes the same arguments as GetRoof, so it can replace that call without changing the stack;
    /// cells in a room with the IndoorGarden role report no roof.
    /// </summary>
    public static RoofDef GetRoofSwap(IntVec3 c, Map map)
    {
        var r = c.GetRoom(map);

        if (r != null && r.Role == DubDef.IndoorGarden)
        {
            return null;
        }

        return map.roofGrid.RoofAt(c);
    }

    /// <summary>
    /// Replaces only the first call to GridsUtility.GetRoof and passes every other instruction
    /// through; if no call is found, a warning is logged and the method stays unchanged.
    /// </summary>
    public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        var FStoreRoof = false;

        var ins_l = instructions.ToList();
        for (var i = 0; i < ins_l.Count; i++)
        {
            var ci = ins_l[i];
            if (!FStoreRoof && ci.operand is MethodInfo mci && mci == AccessTools.Method(typeof(GridsUtility), "GetRoof"))
            {
                yield return new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(Patch_NeedInterval), "GetRoofSwap"));
                FStoreRoof = true;
                continue;
            }

            yield return ci;
        }

        if (!FStoreRoof)
        {
            Log.Warning("Failed inject GetRoofSwap - indoor gardens will not work F");
        }
    }
}

[HarmonyPatch(typeof(SectionLayer_LightingOverlay), nameof(SectionLayer_LightingOverlay.Regenerate))]
internal static class Patch_SectionLayer_LightingOverlay_Regenerate
{
    /// <summary>
    /// For each cell of this section marked in SkylightGrid, the roof is saved to roofGridCopy and
    /// cleared, so the overlay is built as if the cell were open. The component comes from the
    /// static lookup, with GetComponent as the fallback, and __state hands the cell list to
    /// Postfix.
    /// </summary>
    public static void Prefix(SectionLayer_LightingOverlay __instance, ref int[] __state)
    {
        var map = __instance.Map;
        MapComp_Skylights comp;
        if (MapComp_Skylights.LightComps.TryGetValue(map.uniqueID, out var lc2))
        {
            comp = lc2;
        }
        else
        {
            comp = map.GetComponent<MapComp_Skylights>();
        }

        var array = __state = comp.SectionCells(__instance.section);
        foreach (var num in array)
        {
            if (comp.SkylightGrid[num])
            {
                comp.roofGridCopy[num] = map.roofGrid.roofGrid[num];
                map.roofGrid.roofGrid[num] = null;
            }
        }
    }

    /// <summary>
    /// Puts back the roofs for the cells handed over by Prefix; it checks the same SkylightGrid
    /// flags, so it matches the prefix as long as the grid is not rebuilt while Regenerate runs.
    /// </summary>
    public static void Postfix(SectionLayer_LightingOverlay __instance, int[] __state)
    {
        var map = __instance.Map;
        MapComp_Skylights comp;
        if (MapComp_Skylights.LightComps.TryGetValue(map.uniqueID, out var lc2))
        {
            comp = lc2;
        }
        else
        {
            comp = map.GetComponent<MapComp_Skylights>();
        }

        foreach (var num in __state)
        {
            if (comp.SkylightGrid[num])
            {
                map.roofGrid.roofGrid[num] = comp.roofGridCopy[num];
            }
        }
    }
}

[HarmonyPatch(typeof(RoofGrid), nameof(RoofGrid.SetRoof))]
internal static class Patch_SetRoof
{
    /// <summary>
    /// Only runs when a roof is removed (def null). The thing list is copied with ToList before
    /// Poof is called, so the loop does not iterate the live list.
    /// </summary>
    private static void Postfix(RoofGrid __instance, ref IntVec3 c, ref RoofDef def)
    {
        if (def == null)
        {
            c.GetThingList(__instance.map).OfType<IRoofMounted>().ToList().ForEach(delegate(IRoofMounted x) { x.Poof(); });
        }
    }
}
