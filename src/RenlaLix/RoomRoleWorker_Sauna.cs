/*
 * Gives a room the sauna role when sauna things are dense enough, and never for outdoor rooms or
 * rooms touching the map edge.
 */
using Verse;
using RimWorld;
using RenlaLix;

namespace RenlaLix
{
    public class RoomRoleWorker_Sauna : RoomRoleWorker
    {
        public override float GetScore(Room room)
        {
            if (room.UsesOutdoorTemperature || room.TouchesMapEdge) return 0;

            var num = 0;
            foreach (var region in room.Regions)
                foreach (var thingDef in DefExtensions.SaunaDefs)
                {
                    var things = region.ListerThings.ThingsOfDef(thingDef);
                    num += things.Count;
                }

            // Integer division: 120 cells with 2 sauna things gives 60 and scores 0, while 3
            // things gives 40 and scores 9999.
            if (num > 0 && room.CellCount / num < 50) return 9999;
            return 0;
        }
    }
}
