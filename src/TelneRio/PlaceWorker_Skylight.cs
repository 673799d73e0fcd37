/*
 * Governs skylight placement. The ghost outlines the footprint plus a one-cell ring, the same area
 * RegenGrid lights. For defs that cannot go over walls, every footprint cell must be under a
 * constructed roof, be passable, and hold no other skylight or any thing or blueprint building the
 * same def.
 */
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace TelneRio;

public class PlaceWorker_Skylight : PlaceWorker
{
    public override void DrawGhost(ThingDef def, IntVec3 center, Rot4 rot, Color ghostCol, Thing thing = null)
    {
        _ = Find.CurrentMap;
        var cellRect = center.OccupiedRect(rot, def.size);
        var cellRect2 = cellRect.ExpandedBy(1);
        // The outline matches the expanded rect that RegenGrid marks as lit.
        GenDraw.DrawFieldEdges(cellRect2.Cells.ToList(), Color.white);
    }

    public override AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map, Thing thingToIgnore = null, Thing thingt = null)
    {
        // Defs that can be placed over walls skip every check below.
        if (checkingDef is ThingDef plainDef && plainDef.building.canPlaceOverWall)
        {
            return true;
        }

        var cellRect = loc.OccupiedRect(rot, checkingDef.Size);   
        foreach (var item in cellRect)
        {
            // Checks run cell by cell, and the first failure decides the message; a cell under a
            // roof other than RoofConstructed fails here.
            if (map.roofGrid.RoofAt(item) != RoofDefOf.RoofConstructed)
            {
                return new AcceptanceReport("NotUnderConstructedRoof".Translate());
            }

            if (item.Impassable(map))
            {
                return new AcceptanceReport("NotWithinRoomBounds".Translate());
            }
            foreach (var allThing in item.GetThingList(map))
            {
                // The ignored thing is skipped so it does not block its own placement.
                if (allThing == thingToIgnore)
                {
                    continue;
                }

                // Any existing skylight blocks, whatever its def.
                if (allThing is Building_skyLight)
                {
                    return new AcceptanceReport("IdenticalThingExists".Translate());
                }

                // Only things whose entityDefToBuild is the def being placed reach the messages
                // below; blueprints get their own message, anything else gets
                // IdenticalThingExists.
                if (allThing.def.entityDefToBuild != checkingDef)
                {
                    continue;
                }

                if (allThing is Blueprint)
                {
                    return new AcceptanceReport("IdenticalBlueprintExists".Translate());
                }
                return new AcceptanceReport("IdenticalThingExists".Translate());
            }
        }

        return true;
    }
}
