/*
 * Draws a pipe of one PipeType so that it joins, on screen, with the neighbouring cells where the
 * map's MapComponent_PipeGrid reports a zone of that same type.
 */
using Verse;

namespace ValtaVex;

public class Graphic_LinkedPipe : Graphic_Linked
{
    public PipeType mode;

    public Graphic_LinkedPipe(Graphic subGraphic, PipeType m) : base(subGraphic)
    {
        mode = m;
    }

    /// <summary>
    /// Leaves mode at the enum's default value.
    /// </summary>
    public Graphic_LinkedPipe(Graphic subGraphic) : base(subGraphic)
    {
    }

    /// <summary>
    /// Links only to in-bounds cells; the bounds check runs first, so ZoneAt is never asked about a
    /// cell off the map.
    /// </summary>
    public override bool ShouldLinkWith(IntVec3 c, Thing parent)
    {
        return c.InBounds(parent.Map) && parent.Map.GetComponent<MapComponent_PipeGrid>().ZoneAt(c, mode);
    }

    public override void Print(SectionLayer layer, Thing parent, float f)
    {
        base.Print(layer, parent, f);
        // Besides the parent's own cell drawn by base.Print, each of the four cardinal neighbours
        // that holds a zone of this mode gets its own plane, drawn with the material
        // LinkedDrawMatFrom picks for that neighbour.
        for (var i = 0; i < 4; i++)
        {
            var c = parent.Position + GenAdj.CardinalDirections[i];
            if (c.InBounds(parent.Map) && parent.Map.GetComponent<MapComponent_PipeGrid>().ZoneAt(c, mode))
            {
                var material = LinkedDrawMatFrom(parent, c);
                Printer_Plane.PrintPlane(layer, c.ToVector3ShiftedWithAltitude(parent.def.Altitude),
                    UnityEngine.Vector2.one, material, 0f, false, null, null, 0.01f);
            }
        }
    }
}
