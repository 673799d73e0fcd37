/*
 * Places the stored sketch as player blueprints, using the clicked cell as origin. A cell is
 * accepted only when every entity's offset from it lands in bounds and unfogged. Each buildable
 * entity then gets a blueprint, turned by the entity's rotation for sketch things and north for
 * others.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ValtaVex
{
    public class Designator_Sketch : Designator
    {
        public Sketchbook Sketchbook;

        public override AcceptanceReport CanDesignateCell(IntVec3 c)
        {
            // Non-buildable entities are checked too, so they can also block a cell.
            return Sketchbook.sketch.entities.All(e => (c + e.pos).InBounds(Map) && !(c + e.pos).Fogged(Map));
        }

        public override void DesignateSingleCell(IntVec3 c)
        {
            foreach (var e in Sketchbook.sketch.entities.OfType<SketchBuildable>())
            {
                GenConstruct.PlaceBlueprintForBuild(e.Buildable, c + e.pos, Map, (e as SketchThing)?.rot ?? Rot4.North, Faction.OfPlayer, e.Stuff);
            }
        }
    }
}
