/*
 * Replaces the vanilla rest-job priority with one that also returns zero during Fitness or EVA
 * time assignments and while the pawn is suited up. A Harmony prefix writes the computed priority
 * into the result and skips the original method.
 */
using HarmonyLib;
using RimWorld;
using System.Runtime.CompilerServices;
using Verse;
using Verse.AI;
using Verse.AI.Group;

namespace ValtaVex;

[HarmonyPatch(typeof(JobGiver_GetRest))]
[HarmonyPatch("GetPriority")]
public static class Harmony_JobGiver_GetRest
{
	public static bool Prefix(JobGiver_GetRest __instance, ref Pawn pawn, ref float __result)
	{
		__result = GetPriority(__instance, pawn);
		// Returning false skips the vanilla GetPriority, so only this calculation decides the
		// priority.
		return false;
	}

	public static float GetPriority(JobGiver_GetRest __instance, Pawn pawn)
	{
		Need_Rest need_Rest = pawn.needs.rest;
		if (need_Rest == null)
		{
			return 0f;
		}
		if (need_Rest.CurCategory < __instance.minCategory)
		{
			return 0f;
		}
		if (Find.TickManager.TicksGame < pawn.mindState.canSleepTick)
		{
			return 0f;
		}
		Lord lord = pawn.GetLord();
		if (lord != null && !lord.CurLordToil.AllowSatisfyLongNeeds)
		{
			return 0f;
		}
		TimeAssignmentDef timeAssignmentDef;
		if (pawn.RaceProps.Humanlike)
		{
			timeAssignmentDef = pawn.timetable?.CurrentAssignment ?? TimeAssignmentDefOf.Anything;
		}
		else
		{
			// Non-humanlike pawns have no timetable: hours 7 through 21 count as Anything, the
			// rest as Sleep, so hour 22 gives Sleep.
			int num = GenLocalDate.HourOfDay(pawn);
			timeAssignmentDef = ((num >= 7 && num <= 21) ? TimeAssignmentDefOf.Anything : TimeAssignmentDefOf.Sleep);
		}
		if (timeAssignmentDef == DubDef.Fitness)
		{
			return 0f;
		}
		if (timeAssignmentDef == DubDef.EVA)
		{
			return 0f;
		}
		if (DubUtils.SuitedUp(pawn))
		{
			return 0f;
		}
		float curLevel = need_Rest.CurLevel;
		if (timeAssignmentDef == TimeAssignmentDefOf.Anything)
		{
			// Under Anything, rest is wanted only below 0.3, so level 0.25 gives 8 and 0.35 gives
			// 0.
			return (curLevel < 0.3f) ? 8f : 0f;
		}
		if (timeAssignmentDef == TimeAssignmentDefOf.Work)
		{
			return 0f;
		}
		if (timeAssignmentDef == TimeAssignmentDefOf.Joy)
		{
			return (curLevel < 0.3f) ? 8f : 0f;
		}
		// Sleep and any other assignment ask for rest whenever the level is below the pawn's
		// fall-asleep threshold.
		return (curLevel < RestUtility.FallAsleepMaxLevel(pawn)) ? 8f : 0f;
	}
}
