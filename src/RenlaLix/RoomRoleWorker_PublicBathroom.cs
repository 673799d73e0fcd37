/*
 * Scores two bathroom room roles from the fixtures inside or next to a room. The public role
 * scores only with a bath or at least two toilets, weighting baths far above toilets. The private
 * role returns a fixed high score when any fixture has assigned pawns, unless the room is a prison
 * cell.
 */
using System.Collections.Generic;
using Verse;
using RimWorld;
using RenlaLix;
using System.Linq;

namespace RenlaLix
{
    public class RoomRoleWorker_PublicBathroom : RoomRoleWorker
    {
        public override float GetScore(Room room)
        {
            int toilets = 0;
            int baths = 0;
            List<Thing> things = room.ContainedAndAdjacentThings;
            for (int i=0; i<things.Count; i++)
            {
                if (things[i] is Building_AssignableFixture asfix)
                {
                    if (asfix.fixture == FixtureType.Toilet)
                    {
                        toilets++;
                    }
                    if (asfix.fixture == FixtureType.Bath)
                    {
                        baths++;
                    }
                }
            }
            if(baths > 0|| toilets>1)
            {
                // For example, 1 bath and 2 toilets score 32; a single toilet with no bath scores
                // 0.
                return (30 * baths) + toilets; //toilets arent really that important.
            }
            return 0;
        }
    }
    public class RoomRoleWorker_PrivateBathroom : RoomRoleWorker
    {
        public override float GetScore(Room room)
        {
            int toilets = 0;
            List<Thing> things = room.ContainedAndAdjacentThings;
            for (int i = 0; i < things.Count; i++)
            {
                // Counts any assignable fixture with an owner, not only toilets.
                if (things[i] is Building_AssignableFixture asfix && asfix.AssignedPawns.Any())
                {
                    toilets++;
                }
            }
            if (toilets > 0 && !room.isPrisonCell)
            {
                return 4000;
            }
            return 0;
        }
    }
}
