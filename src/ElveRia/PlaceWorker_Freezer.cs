/*
 * Placement preview and rule for a freezer that needs two clear cells in front of it: the cell
 * ahead of the centre and the cell ahead and to its right, both turned with the building's
 * rotation. The ghost outlines the room of the front cell and puts an airflow marker on each cell.
 * Placement is refused if either cell is impassable.
 */
using System.Linq;
using RenlaLix;
using RimWorld;
using UnityEngine;
using Verse;

namespace ElveRia;

public class PlaceWorker_Freezer : PlaceWorker
{
    public override void DrawGhost(ThingDef def, IntVec3 center, Rot4 rot, Color ghostCol, Thing thing = null)
    {
        var currentMap = Find.CurrentMap;
        // Example: facing north at (5,5), the two cells are (5,6) and (6,6).
        var intVec = center + (IntVec3.North).RotatedBy(rot);
        var intVec2 = center + (IntVec3.East).RotatedBy(rot) + (IntVec3.North).RotatedBy(rot);
        var room = intVec.GetRoom(currentMap);
        if (room != null && !room.UsesOutdoorTemperature)
        {
            GenDraw.DrawFieldEdges(room.Cells.ToList(),
                GenTemperature.ColorRoomCold);
        }

        DubUtils.DrawLED(intVec.ToVector3Shifted(), Vector3.one, rot.AsQuat, GraphicsCache.Airflow);
        DubUtils.DrawLED(intVec2.ToVector3Shifted(), Vector3.one, rot.AsQuat, GraphicsCache.Airflow);
    }

    public override AcceptanceReport AllowsPlacing(BuildableDef def, IntVec3 center, Rot4 rot, Map map,
        Thing thingToIgnore = null, Thing thing = null)
    {
        var intVec = center + (IntVec3.North).RotatedBy(rot);
        var intVec2 = center + (IntVec3.East).RotatedBy(rot) + (IntVec3.North).RotatedBy(rot);
        // Both cells must be free, otherwise the airflow cells would sit inside a wall or a solid
        // building.
        if (GenGrid.Impassable(intVec, map) || GenGrid.Impassable(intVec2, map))
        {
            return new AcceptanceReport("MustPlaceFreezerWithFreeSpaces".Translate());
        }

        return true;
    }
}
