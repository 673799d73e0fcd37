/*
 * Ranks and hands out treadmill workouts. GetPriority gives 0 to suited pawns and to pawns without
 * a fitness need, a flat 1 when fitness is high, and otherwise a value set by the current time
 * block. TryGiveJob finds the nearest reachable, reservable, working treadmill and gives a workout
 * job on it, or null when there is none.
 */
using RimWorld;
using System;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class JobGiver_Workout : ThinkNode_JobGiver
    {
        public override float GetPriority(Pawn pawn)
        {
            if (DubUtils.SuitedUp(pawn))
            {
                return 0f;
            }

            Need_Fitness fitness = pawn.needs.TryGetNeed<Need_Fitness>();

            if (fitness == null)
                return 0;

            // At 90% fitness or more the priority is a flat 1 in every time block, lower than any
            // block-based value above 1.
            if (fitness.CurLevel >= 0.9f)
                return 1;
            else
            {
                // Block values: Fitness 9, Anything 5.5, Sleep 3, Joy 2; EVA, Work and any other
                // block give 0. A pawn without a timetable counts as Anything. Example: fitness
                // 0.5 in the Fitness block gives 9.
                TimeAssignmentDef timeAssignmentDef = ((pawn.timetable == null) ? TimeAssignmentDefOf.Anything : pawn.timetable.CurrentAssignment);
                if (timeAssignmentDef == TimeAssignmentDefOf.Anything)
                {
                    return 5.5f;
                }
                else if (timeAssignmentDef == DubDef.Fitness)
                {
                    return 9f;
                }
                else if (timeAssignmentDef == TimeAssignmentDefOf.Sleep)
                {
                    return 3f;
                }
                else if (timeAssignmentDef == TimeAssignmentDefOf.Joy)
                {
                    return 2f;
                }
                else if (timeAssignmentDef == DubDef.EVA)
                {
                    return 0;
                }
                else if (timeAssignmentDef == TimeAssignmentDefOf.Work)
                {
                    return 0;
                }
            }
            return 0;
        }
        public override Job TryGiveJob(Pawn pawn)
        {
            Thing treadmill = FindBestTreadmill(pawn);
            if (treadmill != null)
            {
                return new Job(DefDatabase<JobDef>.GetNamed("workout"), treadmill);
            }

            return null;
        }
        private Thing FindBestTreadmill(Pawn pawn)
        {
            ThingRequest thingReq = ThingRequest.ForDef(DubDef.Treadmill);
            // Reachability is tested to the treadmill's own cell, the same cell the workout driver
            // walks the pawn onto.
            PathEndMode peMode = PathEndMode.OnCell;
            Predicate<Thing> validator = delegate (Thing x)
            {
                // Skips treadmills that are forbidden, cannot be reserved by this pawn, or are not
                // working.
                return !x.IsForbidden(pawn) && pawn.CanReserve(x, 1, -1, null, false) && (x as Building_Treadmill).working;
            };
            Thing result;
            result = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, thingReq, peMode, TraverseParms.For(pawn, Danger.Deadly), 9999f, validator, null, 0, -1, false, RegionType.Set_Passable, false);
            return result;
        }
    }
}
