/*
 * Replaces starting-pawn generation so each starting colonist is built from the Commander pawn
 * kind through DubUtils.StandardAstronaut, then readied for spawning and handed back in place of
 * the original result.
 */
using System;
using HarmonyLib;
using RimWorld;
using Verse;

namespace ValtaVex;

[HarmonyPatch(typeof(StartingPawnUtility))]
[HarmonyPatch("NewGeneratedStartingPawn")]
public static class Harmony_NewGeneratedStartingPawn
{
    public static bool Prefix(ref Pawn __result)
    {
        var pawnGenerationRequest = DubUtils.StandardAstronaut(PawnKindDef.Named("Commander"), Rand.Range(35, 55), 0f);
        Pawn pawn = null;
        try
        {
            pawn = PawnGenerator.GeneratePawn(pawnGenerationRequest);
        }
        catch (Exception arg)
        {
            // Generation is retried exactly once; an exception from the second attempt is not
            // caught and reaches the caller.
            Log.Error($"There was an exception thrown by the PawnGenerator during generating a starting pawn. Trying one more time...\nException: {arg}");
            pawn = PawnGenerator.GeneratePawn(pawnGenerationRequest);
        }

        pawn!.relations.everSeenByPlayer = true;
        PawnComponentsUtility.AddComponentsForSpawn(pawn);
        
        __result = pawn;

        return false;
    }
}
