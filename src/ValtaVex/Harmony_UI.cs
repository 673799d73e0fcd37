/*
 * Clicking a thing's row label in a tree thing filter opens that def's info card. The Security
 * category is removed from the Architect menu's cached panels each time they are rebuilt.
 */
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    [HarmonyPatch(typeof(Listing_TreeThingFilter))]
    [HarmonyPatch("DoThingDef")]
    public static class Harmony_DoThingDef
    {
        public static void Postfix(Listing_TreeThingFilter __instance, ThingDef tDef)
        {
            // An invisible button, 20 pixels tall, covers the label at the listing's current row.
            var b = Widgets.ButtonInvisible(new Rect(0f, __instance.curY, __instance.LabelWidth, 20f));
            if (b)
            {
                Find.WindowStack.Add(new Dialog_InfoCard(tDef));
            }
        }

    }

    [HarmonyPatch(typeof(MainTabWindow_Architect))]
    [HarmonyPatch("CacheDesPanels")]
    public static class Harmony_CacheDesPanels
    {
        public static void Postfix(MainTabWindow_Architect __instance)
        {
            __instance.desPanelsCached.RemoveAll(x => x.def.defName == "Security");
        }
    }
}
