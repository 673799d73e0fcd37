/*
 * A Harmony patch replaces Scenario.GetFirstConfigPage, the chain of setup pages shown before a
 * new game. The chain always starts with Page_CreateMarsParams and then Page_SelectLandingSite.
 * The config pages of every scenario part follow, in part order. The last page in the chain is
 * wired to start the game.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using RimWorld;
using Verse;

namespace ValtaVex
{
    [HarmonyPatch(typeof(Scenario))]
    [HarmonyPatch("GetFirstConfigPage")]
    internal static class Harmony_GetFirstConfigPage
    {
        public static bool Prefix(Scenario __instance, ref Page __result)
        {
            __result = GetFirstConfigPage(__instance);
            // Returning false skips the original method, so the value in __result is the only
            // chain used.
            return false;
        }

        public static Page GetFirstConfigPage(Scenario __instance)
        {
            List<Page> list = new List<Page>();
            list.Add(new Page_CreateMarsParams());
            list.Add(new Page_SelectLandingSite());
            foreach (Page item in __instance.parts.SelectMany((ScenPart p) => p.GetConfigPages()))
            {
                list.Add(item);
            }
            Page page = PageUtility.StitchedPages(list);
            if (page != null)
            {
                Page page2 = page;
                // StitchedPages links the pages through next, so walking next reaches the final
                // page; finishing that page then runs InitGameStart.
                while (page2.next != null)
                {
                    page2 = page2.next;
                }
                page2.nextAct = PageUtility.InitGameStart;
            }
            return page;
        }
    }
}
