/*
 * A think-node job giver that sends a colonist to the best EVA target to take off or put on a
 * suit, based on suit charge, whether the suit is forced and the current time assignment.
 */
using RimWorld;
using Verse;
using Verse.AI;
namespace ValtaVex
{
    public class JobGiver_ChangeEvaSuit : ThinkNode_JobGiver
    {

        public override Job TryGiveJob(Pawn pawn)
        {
            if (pawn.outfits == null)
            {
                Log.ErrorOnce(pawn + " tried to run JobGiver_OptimizeApparel without an OutfitTracker", 5643897);
                return null;
            }
            if (pawn.Faction != Faction.OfPlayer)
            {
                Log.ErrorOnce("Non-colonist " + pawn + " tried to optimize apparel.", 764323);
                return null;
            }
            TimeAssignmentDef timeAssignmentDef = null;
            if (pawn.RaceProps.Humanlike)
            {
                // Pawns without a timetable count as Anything; non-humanlike pawns keep null,
                // which never equals EVA.
                timeAssignmentDef = ((pawn.timetable != null) ? pawn.timetable.CurrentAssignment : TimeAssignmentDefOf.Anything);
            }
            Apparel_EVAsuit currentsuit;
            if (pawn.SuitedUp(out currentsuit))
            {
                // Reads as low charge OR (not on EVA time AND suit not forced), so low charge ends
                // EVA even during EVA time.
                if (currentsuit.Battery.LowCharge || timeAssignmentDef != DubDef.EVA && !pawn.outfits.forcedHandler.IsForced(currentsuit))
                {
                    Thing thing = EVAUtil.FindBestEVA(pawn, pawn.Map);
                    if (thing != null)
                    {
                        return new Job(DefDatabase<JobDef>.GetNamed("endEVA"), thing);
                    }
                }
            }
            else if (timeAssignmentDef == DubDef.EVA)
            {

                Thing thing2 = EVAUtil.FindBestEVA(pawn, pawn.Map);
                if (thing2 != null)
                {
                    return new Job(DefDatabase<JobDef>.GetNamed("startEVA"), thing2);
                }
            }
            return null;
        }
    }
}
