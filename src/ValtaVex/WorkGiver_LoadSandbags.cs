/*
 * A work giver for hauling ice sand bags into Building_IceCrystalExtractor things of the MIWEX
 * def. HasJobOnThing rejects extractors that are nearly full, forbidden, unreachable, marked for
 * deconstruction, burning or without a reachable bag. JobOnThing then builds a HaulSlushToMiwex
 * job that targets the extractor and the nearest bag.
 */
using System;
using Verse;
using Verse.AI;
using RimWorld;

namespace ValtaVex
{
    public class WorkGiver_LoadSandbags : WorkGiver_Scanner
    {
        public override ThingRequest PotentialWorkThingRequest
        {
            get
            {
                return ThingRequest.ForDef(DubDef.MIWEX);
            }
        }

        public override PathEndMode PathEndMode
        {
            get
            {
                return PathEndMode.Touch;
            }
        }

        public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced)
        {
            Building_IceCrystalExtractor building_Miwex = t as Building_IceCrystalExtractor;
            // At least 50 units of space must be free, so an extractor with 49.9 left is skipped.
            if (building_Miwex == null || building_Miwex.spaceLeft < 50)
            {
                return false;
            }
            if (t.IsForbidden(pawn) || !pawn.CanReserveAndReach(t, PathEndMode.Touch, pawn.NormalMaxDanger(), 1))
            {
                return false;
            }
            if (pawn.Map.designationManager.DesignationOn(t, DesignationDefOf.Deconstruct) != null)
            {
                return false;
            }
            // The "No slush" reason is shown to the player when no usable bag can be reached.
            if (FindSand(pawn, building_Miwex) == null)
            {
                JobFailReason.Is("No slush", null);
                return false;
            }
            return !t.IsBurning();
        }

        public override Job JobOnThing(Pawn pawn, Thing t, bool forced)
        {
            Building_IceCrystalExtractor miwex = (Building_IceCrystalExtractor)t;
            Thing sand = FindSand(pawn, miwex);
            // The count is spaceLeft truncated to an int, so 75.6 becomes 75.
            return new Job(DefDatabase<JobDef>.GetNamed("HaulSlushToMiwex"), t, sand)
            {
                count = (int)miwex.spaceLeft
            };
        }
        private Thing FindSand(Pawn pawn, Building_IceCrystalExtractor miwex)
        {
            // A bag qualifies only if it is not forbidden to the pawn and the pawn can reserve it.
            // The search runs across the whole map up to distance 9999.
            Predicate<Thing> validator = delegate (Thing x)
            {
                return !x.IsForbidden(pawn) && pawn.CanReserve(x, 1, -1, null, false);
            };
            return GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, ThingRequest.ForDef(DubDef.IceSandBag), PathEndMode.ClosestTouch,
                TraverseParms.For(pawn, Danger.Deadly, TraverseMode.ByPawn, false, false, false), 9999f, validator, null, 0, -1, false,  RegionType.Set_Passable, false);
        }
    }
}
