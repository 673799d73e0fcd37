/*
 * A postfix on Thing.IngestedCalculateAmounts copies the final numTaken into the static
 * NumLastIngested. Each call overwrites it, so it holds only the most recent ingestion's amount.
 */
using RenlaLix;
using Verse;
using RimWorld;
using Verse.AI;
using UnityEngine;
using HarmonyLib;

namespace ValtaVex
{
    public static class Scurvyman
    {
        public static int NumLastIngested;

        [HarmonyPatch(typeof(Verse.Thing), "IngestedCalculateAmounts")]
        internal static class Patch_IngestedCalculateAmounts
        {
            private static void Postfix(ref int numTaken)
            {
                Scurvyman.NumLastIngested = numTaken;
            }
        }
    }

}
