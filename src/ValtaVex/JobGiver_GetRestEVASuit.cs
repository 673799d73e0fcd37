/*
 * Decides whether a pawn in an EVA suit should rest and, if so, sends it to an empty suit station
 * to end EVA. GetPriority returns 0 unless the pawn has a rest need within minCategory and
 * maxLevelPercentage, may sleep now, is not held by a lord that forbids long needs, and is suited.
 * Otherwise it returns 8 when rest is below a threshold set by the current time block. TryGiveJob
 * does not repeat these checks; it only finds the nearest valid station and gives an endEVA job on
 * it.
 */
using System;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using RimWorld;

namespace ValtaVex
{
    public class JobGiver_GetRestEVASuit : ThinkNode_JobGiver
    {

        public RestCategory minCategory;

        public float maxLevelPercentage = 1f;

        public override ThinkNode DeepCopy(bool resolve = true)
        {
            // Copies both settings so every copied think node keeps the configured limits.
            JobGiver_GetRestEVASuit jobGiver_GetRest = (JobGiver_GetRestEVASuit)base.DeepCopy(resolve);
            jobGiver_GetRest.minCategory = this.minCategory;
            jobGiver_GetRest.maxLevelPercentage = this.maxLevelPercentage;
            return jobGiver_GetRest;
        }

        public override float GetPriority(Pawn pawn)
        {
            Need_Rest rest = pawn.needs.rest;
            if (rest == null)
            {
                return 0f;
            }
            if (rest.CurCategory < this.minCategory)
            {
                return 0f;
            }
            if (rest.CurLevelPercentage > this.maxLevelPercentage)
            {
                return 0f;
            }
            if (Find.TickManager.TicksGame < pawn.mindState.canSleepTick)
            {
                return 0f;
            }
            Lord lord = pawn.GetLord();
            if (lord != null)
            {
                if (!lord.CurLordToil.AllowSatisfyLongNeeds)
                {
                    return 0f;
                }
            }
            if(!DubUtils.SuitedUp(pawn, out Apparel_EVAsuit suit))
            {
                return 0f;
            }
            TimeAssignmentDef timeAssignmentDef;
            // Humanlike pawns follow their timetable, falling back to Anything without one; other
            // pawns use the local hour instead.
            if (pawn.RaceProps.Humanlike)
            {
                timeAssignmentDef = ((pawn.timetable == null) ? TimeAssignmentDefOf.Anything : pawn.timetable.CurrentAssignment);
            }
            else
            {
                int hour = GenLocalDate.HourOfDay(pawn);
                // Example: hours 22 and 6 count as Sleep, while hours 7 and 21 count as Anything.
                if (hour < 7 || hour > 21)
                {
                    timeAssignmentDef = TimeAssignmentDefOf.Sleep;
                }
                else
                {
                    timeAssignmentDef = TimeAssignmentDefOf.Anything;
                }
            }
            float curLevel = rest.CurLevel;
            // Compared against the raw CurLevel. Example: a pawn at rest 0.25 in an Anything, EVA
            // or Joy block gets 8, and at 0.35 it gets 0; Meditate needs below 0.16, Sleep needs
            // below the fall-asleep level.
            if (timeAssignmentDef == TimeAssignmentDefOf.Anything)
            {
                if (curLevel < 0.3f)
                {
                    return 8f;
                }
                return 0f;
            }
            else if (timeAssignmentDef == DubDef.EVA)
            {
                if (curLevel < 0.3f)
                {
                    return 8f;
                }
                return 0f;
            }
            else if (timeAssignmentDef == TimeAssignmentDefOf.Work)
            {
                return 0f;
            }
            else if (timeAssignmentDef == DubDef.Fitness)
            {
                return 0f;
            }
            else if (timeAssignmentDef == TimeAssignmentDefOf.Meditate)
            {
                if (curLevel < 0.16f)
                {
                    return 8f;
                }
                return 0f;
            }
            else if (timeAssignmentDef == TimeAssignmentDefOf.Joy)
            {
                if (curLevel < 0.3f)
                {
                    return 8f;
                }
                return 0f;
            }
            else
            {
                if (timeAssignmentDef != TimeAssignmentDefOf.Sleep)
                {
                    return 0f;
                }
                if (curLevel < RestUtility.FallAsleepMaxLevel(pawn))
                {
                    return 8f;
                }
                return 0f;
            }
        }


        private Thing FindBestReStation(Pawn pawn)
        {
            // Station must be free, reservable, empty and set to autoRest.
            Predicate<Thing> validator = (Thing x) => { return !x.IsForbidden(pawn) && pawn.CanReserve(x, 1, -1, null, false) && (EVAUtil.lockerStatus(x as Building_suitStation) == outfitStatus.Empty) && (x as Building_suitStation).autoRest; }; 
            // Only things of the SuitStation def are searched, at any reachable distance, using a
            // Danger.Deadly path.
            ThingRequest thingReq = ThingRequest.ForDef(DubDef.SuitStation);
            PathEndMode peMode = PathEndMode.ClosestTouch;
            Thing result;
            result = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, thingReq, peMode, TraverseParms.For(pawn, Danger.Deadly), 9999f, validator, null, 0, -1, false, RegionType.Set_Passable, false);
            return result;
        }

        public override Job TryGiveJob(Pawn pawn)
        {
            Building_suitStation station = FindBestReStation(pawn) as Building_suitStation;
            if (station != null)
            {
                // The station becomes target A of the endEVA job; when no station matches, no job
                // is given.
                return new Job(DefDatabase<JobDef>.GetNamed("endEVA"), station);
            }

            return null;
        }
    }
}
