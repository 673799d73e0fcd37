/*
 * Sends a suited pawn whose oxygen is below 20% to the nearest usable suit station for a
 * RefuelSuit job, or gives no job. A station counts only when it is not forbidden, can be
 * reserved, is Working, and the storage tanks on its gas grid together hold over 100 units of gas
 * 0 and over 100 units of gas 2.
 */
using RimWorld;
using System;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class JobGiver_RefuelSuit : ThinkNode_JobGiver
    {
        private Thing FindBestReFuel(Pawn pawn)
        {
            ThingRequest thingReq = ThingRequest.ForDef(DubDef.SuitStation);
            PathEndMode peMode = PathEndMode.ClosestTouch;
            Predicate<Thing> validator = delegate (Thing x)
            {
                if (!x.IsForbidden(pawn) && pawn.CanReserve(x, 1, -1, null, false))
                {
                    Building_suitStation suit = x as Building_suitStation;
                    {
                        // The sums cover every tank on the station's grid. Example: two tanks with
                        // 60 of gas 0 each give 120 and pass.
                        if (suit != null && suit.Working && (SiphonWokers.AllStorageTanks(PipeType.Gas, x.Map, suit.gasGridID, 0).Sum(xg => xg.Gas(0)) > 100f) && (SiphonWokers.AllStorageTanks(PipeType.Gas, x.Map, suit.gasGridID, 2).Sum(xg => xg.Gas(2)) > 100f))
                        {
                            return true;
                        }
                    }
                }
                return false;
            };
            Thing result;
            result = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, thingReq, peMode, TraverseParms.For(pawn, Danger.Deadly), 9999f, validator, null, 0, -1, false, RegionType.Set_Passable, false);
            return result;
        }
        public override Job TryGiveJob(Pawn pawn)
        {
            if (DubUtils.SuitedUp(pawn, out Apparel_EVAsuit suit) && suit.getPercentO2 < 0.2f)
            {
                Thing gasTank = FindBestReFuel(pawn);
                if (gasTank == null)
                {
                    return null;
                }
                return new Job(DefDatabase<JobDef>.GetNamed("RefuelSuit"), gasTank);
            }
            return null;
        }
    }
}
