/*
 * Harmony patches that cut four RoomTempTracker equalization rates to a tenth, so rooms exchange
 * heat ten times more slowly through thin roofs, no roof, walls and deep ground. A prefix also
 * replaces the time assignment selector grid so it adds EVA and Fitness buttons.
 */
using HarmonyLib;

using RimWorld;


using UnityEngine;

using Verse;
namespace ValtaVex
{
    [HarmonyPatch(typeof(RoomTempTracker))]
    [HarmonyPatch("ThinRoofEqualizationTempChangePerInterval")]
    public static class H_ThinRoofEqualizationTempChangePerInterval
    {
        /// <summary>
        /// Scales the returned change; for example, 2 degrees per interval becomes 0.2, and the
        /// sign is kept.
        /// </summary>
        public static void Postfix(ref float __result) => __result *= 0.1f;
    }

    [HarmonyPatch(typeof(RoomTempTracker))]
    [HarmonyPatch("NoRoofEqualizationTempChangePerInterval")]
    public static class H_NoRoofEqualizationTempChangePerInterval
    {
        public static void Postfix(ref float __result) => __result *= 0.1f;
    }

    [HarmonyPatch(typeof(RoomTempTracker))]
    [HarmonyPatch("WallEqualizationTempChangePerInterval")]
    public static class H_WallEqualizationTempChangePerInterval
    {
        public static void Postfix(ref float __result) => __result *= 0.1f;
    }

    [HarmonyPatch(typeof(RoomTempTracker))]
    [HarmonyPatch("DeepEqualizationTempChangePerInterval")]
    public static class H_DeepEqualizationTempChangePerInterval
    {
        public static void Postfix(ref float __result) => __result *= 0.1f;
    }

    [HarmonyPatch(typeof(TimeAssignmentSelector), "DrawTimeAssignmentSelectorGrid")]
    static class H_DrawTimeAssignmentSelectorGrid
    {
        /// <summary>
        /// Returning false skips the original method, so this prefix draws the whole grid itself.
        /// Each button takes a cell half the rect's width and half its height. Anything and Work
        /// fill the top row, and Joy and Sleep the row below. EVA and Fitness then continue the top
        /// row in the third and fourth columns, and Meditate takes the fifth column when Royalty is
        /// active.
        /// </summary>
        public static bool Prefix(ref Rect rect)
        {
            // Trims 2 pixels off the bottom before halving, so each row is (height - 2) / 2 tall.
            rect.yMax -= 2f;
            Rect rect2 = rect;
            rect2.xMax = rect2.center.x;
            rect2.yMax = rect2.center.y;
            TimeAssignmentSelector.DrawTimeAssignmentSelectorFor(rect2, TimeAssignmentDefOf.Anything);
            rect2.x += rect2.width;
            TimeAssignmentSelector.DrawTimeAssignmentSelectorFor(rect2, TimeAssignmentDefOf.Work);
            rect2.y += rect2.height;
            rect2.x -= rect2.width;
            TimeAssignmentSelector.DrawTimeAssignmentSelectorFor(rect2, TimeAssignmentDefOf.Joy);
            rect2.x += rect2.width;
            TimeAssignmentSelector.DrawTimeAssignmentSelectorFor(rect2, TimeAssignmentDefOf.Sleep);
            rect2.x += rect2.width;
            rect2.y -= rect2.height;
            TimeAssignmentSelector.DrawTimeAssignmentSelectorFor(rect2, DubDef.EVA);
            rect2.x += rect2.width;
            TimeAssignmentSelector.DrawTimeAssignmentSelectorFor(rect2, DubDef.Fitness);
            if (ModsConfig.RoyaltyActive)
            {
                rect2.x += rect2.width;
                TimeAssignmentSelector.DrawTimeAssignmentSelectorFor(rect2, TimeAssignmentDefOf.Meditate);
            }
            return false;
        }
    }
}
