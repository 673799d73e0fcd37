/*
 * Replaces two GetPriority checks with fixed tables, one for the joy think node and one for the
 * work job giver. Each prefix writes its result into __result and returns false, so the original
 * never runs. The two tables set each other's balance: in an Anything block, a pawn with joy 0.3
 * gets 6 for joy against 5.5 for work, so joy wins.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace ValtaVex;

[HarmonyPatch(typeof(ThinkNode_Priority_GetJoy))]
[HarmonyPatch("GetPriority")]
public static class Harmony_JobGiver_GetJoy
{
    public static bool Prefix(ref Pawn pawn, ref float __result)
    {
        __result = donkey(pawn);
        return false;
    }

    public static float donkey(Pawn pawn)
    {
        if (pawn.needs.joy == null)
        {
            return 0f;
        }

        // No joy priority at all before game tick 120000.
        if (Find.TickManager.TicksGame < 120000)
        {
            return 0f;
        }

        if (JoyUtility.LordPreventsGettingJoy(pawn))
        {
            return 0f;
        }

        var curLevel = pawn.needs.joy.CurLevel;
        var timeAssignmentDef = pawn.timetable != null
            ? pawn.timetable.CurrentAssignment
            : TimeAssignmentDefOf.Anything;
        if (!timeAssignmentDef.allowJoy)
        {
            return 0f;
        }

        // In an Anything block, joy only wins when the need is low. Below 0.35 it returns 6, just
        // above work's 5.5 for the same block, and at 0.35 or more it returns 0.
        if (timeAssignmentDef == TimeAssignmentDefOf.Anything)
        {
            if (curLevel < 0.35f)
            {
                return 6f;
            }

            return 0f;
        }

        if (timeAssignmentDef == TimeAssignmentDefOf.Joy)
        {
            if (curLevel < 0.95f)
            {
                return 7f;
            }

            return 0f;
        }

        // Any other block that allows joy gives a low 2, and only while joy is under 0.95.
        if (curLevel < 0.95f)
        {
            return 2f;
        }

        return 0f;
    }
}

[HarmonyPatch(typeof(JobGiver_Work))]
[HarmonyPatch("GetPriority")]
public static class Harmony_JobGiver_Work
{
    public static bool Prefix(ref Pawn pawn, ref float __result)
    {
        __result = donkey(pawn);
        return false;
    }

    public static float donkey(Pawn pawn)
    {
        if (pawn.workSettings == null || !pawn.workSettings.EverWork)
        {
            return 0f;
        }

        var timeAssignmentDef = pawn.timetable != null
            ? pawn.timetable.CurrentAssignment
            : TimeAssignmentDefOf.Anything;

        if (timeAssignmentDef == TimeAssignmentDefOf.Anything)
        {
            return 5.5f;
        }

        // EVA ranks equal with Work at 9, the highest value here and above any joy priority, which
        // is at most 7.
        if (timeAssignmentDef == DubDef.EVA)
        {
            return 9f;
        }

        if (timeAssignmentDef == TimeAssignmentDefOf.Work)
        {
            return 9f;
        }

        if (timeAssignmentDef == TimeAssignmentDefOf.Sleep)
        {
            return 3f;
        }

        if (timeAssignmentDef == TimeAssignmentDefOf.Joy)
        {
            return 2f;
        }

        if (timeAssignmentDef == DubDef.Fitness)
        {
            return 2f;
        }

        return 5.5f;
    }
}
