/*
 * Random poop job at the pawn's own position, given only while the pawn has food poisoning.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobGiver_Poop : ThinkNode_JobGiver
{
    public override Job TryGiveJob(Pawn pawn)
    {
        // The mean time between events is 0.25 of a 60000-tick day, and each call counts as a
        // 250-tick check.
        if (!pawn.health.hediffSet.HasHediff(HediffDefOf.FoodPoisoning) || !Rand.MTBEventOccurs(0.25f, 60000f, 250f))
        {
            return null;
        }
        return JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHPoop"), pawn.Position);
    }
}
