/*
 * Makes an airlock count as impassable for an undrafted pawn whenever the airlock reports itself
 * unsafe for that pawn, so drafting overrides it.
 */
using Verse;
using Verse.AI;
using RimWorld;
using HarmonyLib;
using UnityEngine;

namespace ValtaVex {
 [HarmonyPatch(typeof(ForbidUtility))]
    [HarmonyPatch("IsForbiddenToPass")]
    public static class Harmony_IsForbiddenToPass {
        public static void Postfix(Building_Door t, Pawn pawn, ref bool __result) {
            if (!__result)
                if(t is Building_Airlock airlock)
                    if(!pawn.Drafted)
                        if (!airlock.SafeForPawn(pawn))
                            __result = true;
        }
    }
}
