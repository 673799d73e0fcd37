/*
 * Draws the meta-overlay view of a pipe network: one plane per cell the building occupies, each
 * linking only to cells that belong to the same pipe grid as the building.
 */
using System.Linq;
using UnityEngine;
using Verse;

namespace ValtaVex;

public class Graphic_LinkedPipeOverlay : Graphic_Linked
{
    public int ID;
    public PipeType mode;

    public Graphic_LinkedPipeOverlay()
    {
    }

    public Graphic_LinkedPipeOverlay(Graphic subGraphic) : base(subGraphic)
    {
    }

    public Graphic_LinkedPipeOverlay(Graphic subGraphic, PipeType m) : base(subGraphic)
    {
        mode = m;
    }

    /// <summary>
    /// The grid ID comes from the building's first CompPipe with this mode, so the overlay joins
    /// only cells that PerfectMatch accepts for both mode and that ID. The parent must be a
    /// Building, since the cast throws otherwise.
    /// </summary>
    public override bool ShouldLinkWith(IntVec3 c, Thing parent)
    {
        var compPipe =
            ((Building)parent).GetComps<CompPipe>().FirstOrDefault(k => k.mode == mode);
        return c.InBounds(parent.Map) &&
               parent.Map.GetComponent<MapComponent_PipeGrid>().PerfectMatch(c, mode,
                   compPipe.GridID);
    }

    public override void Print(SectionLayer layer, Thing parent, float f)
    {
        foreach (var item in parent.OccupiedRect())
        {
            // Drawn at the MetaOverlays altitude rather than the parent def's own altitude.
            var center = item.ToVector3ShiftedWithAltitude(AltitudeLayer.MetaOverlays);
            Printer_Plane.PrintPlane(layer, center, new Vector2(1f, 1f),
                LinkedDrawMatFrom(parent, item), 0f, false, null, null, 0.01f);
        }
    }
}
