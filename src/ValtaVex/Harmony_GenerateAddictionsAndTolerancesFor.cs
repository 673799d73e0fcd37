/*
 * Harmony prefixes that take over three pawn-generation methods; each prefix returns false, so the
 * original method never runs. Addiction and tolerance generation and random old-age injuries are
 * dropped outright, and backstory assignment is routed through the generator's own helpers.
 */
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using Verse;

namespace ValtaVex;

[HarmonyPatch(typeof(PawnAddictionHediffsGenerator))]
[HarmonyPatch("GenerateAddictionsAndTolerancesFor")]
public static class Harmony_GenerateAddictionsAndTolerancesFor
{
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(AgeInjuryUtility))]
[HarmonyPatch("GenerateRandomOldAgeInjuries")]
public static class Harmony_GenerateRandomOldAgeInjuries
{
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(PawnBioAndNameGenerator))]
[HarmonyPatch("GiveAppropriateBioAndNameTo")]
public static class Harmony_GiveAppropriateBioAndNameTo
{
    public static bool Prefix(Pawn pawn, string requiredLastName, FactionDef factionType)
    {
        List<BackstoryCategoryFilter> list =
            PawnBioAndNameGenerator.GetBackstoryCategoryFiltersFor(pawn, factionType);
        // Faction leaders always try a fixed solid backstory first, others only on a 5% roll; if
        // no solid bio fits, control falls through to a shuffled one.
        if (Rand.Value < 0.05f || pawn.kindDef.factionLeader)
            if (PawnBioAndNameGenerator.TryGiveSolidBioTo(pawn, requiredLastName, list))
                return false;
        PawnBioAndNameGenerator.GiveShuffledBioTo(pawn, factionType, requiredLastName, list, false);

        return false;
    }
}
