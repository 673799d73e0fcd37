/*
 * While an air conditioner is being placed, this outlines the room under the centre cell in the
 * cold colour, unless that room uses outdoor temperature. It also draws an airflow marker on that
 * cell, turned to the placement rotation.
 */
using System.Linq;
using RenlaLix;
using RimWorld;
using UnityEngine;
using Verse;

namespace ElveRia;

public class PlaceWorker_Aircon : PlaceWorker
{
    public override void DrawGhost(ThingDef def, IntVec3 center, Rot4 rot, Color ghostCol, Thing thing = null)
    {
        var currentMap = Find.CurrentMap;
        var room = center.GetRoom(currentMap);
        if (room != null && !room.UsesOutdoorTemperature)
        {
            GenDraw.DrawFieldEdges(room.Cells.ToList(),
                GenTemperature.ColorRoomCold);
        }

        DubUtils.DrawLED(center.ToVector3Shifted(), Vector3.one, rot.AsQuat, GraphicsCache.Airflow);
    }
}
