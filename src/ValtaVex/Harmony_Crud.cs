/*
 * Harmony patches that override parts of the game's need and apparel code. Malnutrition severity
 * uses a fixed base rate scaled by a per-pawn factor. The needs card is laid out again with capped
 * row heights and narrower minor needs. Worn apparel graphics are resolved from the def's path,
 * with a body-type suffix where one applies, and the DrawOnGUI prefix lets the original run
 * unchanged.
 */
using HarmonyLib;
using RimWorld;
using System;
using System.Linq;
using System.Reflection.Emit;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    [HarmonyPatch(typeof(Need_Food))]
    [HarmonyPatch("MalnutritionSeverityPerInterval", MethodType.Getter)]
    static class Harmony_MalnutritionSeverityPerInterval
    {
        public static bool Prefix(Need_Food __instance, ref float __result)
        {
            double severityPerInterval = 2.3809523809523808E-06;
            // Seeding with the pawn's ID mixed with a constant gives each pawn the same factor on
            // every call, between 0.8 and 1.2. A seeded value of 0.5 gives 1.0, so the base rate
            // passes through unchanged.
            __result = (float)severityPerInterval * Mathf.Lerp(0.8f, 1.2f, Rand.ValueSeeded(__instance.pawn.thingIDNumber ^ 2551674));
            return false;
        }
    }

    [HarmonyPatch(typeof(NeedsCardUtility), "DoNeeds")]
    static class Harmony_DoNeeds
    {
        /// <summary>
        /// Exposed as a tweak value from 0 to 100, it caps the height of each need row.
        /// </summary>
        [TweakValue("__Valtavex", 0f, 100f)]
        public static float chote = 40;

        // Verse.NeedsCardUtility
        public static bool Prefix(ref Rect rect, ref Pawn pawn)
        {
            NeedsCardUtility.UpdateDisplayNeeds(pawn);
            float num = 0f;
            for (int i = 0; i < NeedsCardUtility.displayNeeds.Count; i++)
            {
                Need need = NeedsCardUtility.displayNeeds[i];
                // Row height is the smaller of the cap and an even share of the rect. A 400-pixel
                // rect with 5 needs gives 80, which is capped to 40.
                Rect rect2 = new Rect(rect.x, rect.y + num, rect.width, Mathf.Min(chote, rect.height / (float)NeedsCardUtility.displayNeeds.Count));
                if (!need.def.major)
                {
                    if (i > 0)
                    {
                        // A 10-pixel gap separates the first minor need from the major needs above
                        // it.
                        if (NeedsCardUtility.displayNeeds[i - 1].def.major)
                        {
                            rect2.y += 10f;
                        }
                    }
                    rect2.width *= 0.73f;
                }
                need.DrawOnGUI(rect2, 2147483647, -1f, true, true, null);
                // The next row starts at this row's bottom, so the gap shifts every later row
                // down.
                num = rect2.yMax;
            }
            return false;
        }
    }

    [HarmonyPatch(typeof(Need), "DrawOnGUI")]
    static class Harmony_DrawOnGUI
    {
        public static bool Prefix(Need __instance, Rect rect, int maxThresholdMarkers = 2147483647, float customMargin = -1f, bool drawArrows = true, bool doTooltip = true)
        {
            // Returning true lets the original DrawOnGUI run every time.
            return true;
        }
    }

    [HarmonyPatch(typeof(ApparelGraphicRecordGetter))]
    [HarmonyPatch("TryGetGraphicApparel")]
    public static class Harmony_TryGetGraphicApparel
    {
        public static bool Prefix(ref Apparel apparel, ref BodyTypeDef bodyType, ref ApparelGraphicRecord rec, ref bool __result)
        {
            // A null body type is logged and replaced with Male, so the suffixed path below can
            // still be built.
            if (bodyType == null)
            {
                Log.Error("Getting apparel graphic with undefined body type.");
                bodyType = BodyTypeDefOf.Male;
            }
            if (apparel.def.apparel.wornGraphicPath.NullOrEmpty())
            {
                rec = new ApparelGraphicRecord(null, null);
                __result = false;
                return false;
            }
            string text;
            // EVA suits, overhead-layer items, packs and the placeholder image use the bare path.
            // Everything else gets "_" plus the body type's defName.
            if (apparel is Apparel_EVAsuit || apparel.def.apparel.LastLayer == ApparelLayerDefOf.Overhead || PawnRenderer.RenderAsPack(apparel) || apparel.def.apparel.wornGraphicPath == BaseContent.PlaceholderImagePath)
            {
                text = apparel.def.apparel.wornGraphicPath;
            }
            else
            {
                text = apparel.def.apparel.wornGraphicPath + "_" + bodyType.defName;
            }
            Shader shader = ShaderDatabase.Cutout;
            if (apparel.def.apparel.useWornGraphicMask)
            {
                shader = ShaderDatabase.CutoutComplex;
            }
            Graphic graphic = GraphicDatabase.Get<Graphic_Multi>(text, shader, apparel.def.graphicData.drawSize, apparel.DrawColor);
            rec = new ApparelGraphicRecord(graphic, apparel);
            __result = true;
            return false;
        }
    }
}
