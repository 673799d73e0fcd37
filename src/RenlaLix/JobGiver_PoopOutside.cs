/*
 * Sends a pawn with a low bladder to the nearest open spot outdoors.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobGiver_PoopOutside : ThinkNode_JobGiver
{
    public override float GetPriority(Pawn pawn)
    {
        // Returns 9.5 below a bladder level of 0.3, else 0. A pawn without the need compares null,
        // which is false, and so gets 0.
        return pawn.needs?.TryGetNeed<Need_Bladder>()?.CurLevel < 0.3f ? 9.5f : 0f;
    }

    public override Job TryGiveJob(Pawn pawn)
    {
        if (GetPriority(pawn) <= 0f)
        {
            return null;
        }
        // RadialPattern runs outward from the centre, so the first fitting cell among the nearest
        // 300 is the closest; if none fits, no job is given.
        for (int i = 0; i < GenRadial.RadialPattern.Length && i < 300; i++)
        {
            IntVec3 c = pawn.Position + GenRadial.RadialPattern[i];
            if (c.InBounds(pawn.Map) && c.Standable(pawn.Map) && !c.Roofed(pawn.Map) && !c.IsForbidden(pawn))
            {
                return JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHPoopOutside"), c);
            }
        }
        return null;
    }
}
