/*
 * Lets the player drag over cells to place RemoveSewageDes designations wherever the hygiene
 * sewage grid holds sewage. The tool is hidden in lite mode. Only cells accepted by
 * CanDesignateCell are highlighted and designated.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;

namespace RenlaLix;

public class Designator_RemoveSewage : Designator
{
    public Designator_RemoveSewage()
    {
        defaultLabel = "RemoveSewage".Translate();
        defaultDesc = "RemoveSewageDesc".Translate();
        icon = ContentFinder<Texture2D>.Get("DBH/Things/Resource/BurnBarrel");
        useMouseIcon = true;
        soundDragSustain = SoundDefOf.Designate_DragStandard;
        soundDragChanged = SoundDefOf.Designate_DragStandard_Changed;
        soundSucceeded = SoundDefOf.Designate_SmoothSurface;
        hotKey = KeyBindingDefOf.Misc1;
    }

    public override int DraggableDimensions => 2;

    public override bool DragDrawMeasurements => true;

    public override bool Visible
    {
        get
        {
            if (Settings.LiteMode)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Highlights only the dragged cells that CanDesignateCell accepts, not the whole rectangle.
    /// </summary>
    public override void RenderHighlight(List<IntVec3> dragCells)
    {
        DesignatorUtility.RenderHighlightOverSelectableCells(this, dragCells);
    }

    public override AcceptanceReport CanDesignateCell(IntVec3 c)
    {
        if (!c.InBounds(Map))
        {
            return false;
        }
        if (c.Fogged(Map))
        {
            return false;
        }

        // A cell that already carries this designation is refused, so re-dragging adds no
        // duplicates.
        if (Map.designationManager.DesignationAt(c, DubDef.RemoveSewageDes) != null)
        {
            return false;
        }
        // This is the only check that returns a message, so the player sees why an edge cell is
        // refused. The other checks fail silently.
        if (c.InNoBuildEdgeArea(Map))
        {
            return "TooCloseToMapEdge".Translate();
        }
        var edifice = c.GetEdifice(Map);
        // Refuses cells under a full-fill, impassable edifice such as a wall. Any other edifice,
        // or none, passes.
        if (edifice is { def.Fillage: FillCategory.Full, def.passability: Traversability.Impassable })
        {
            return false;
        }
        // The integer value from ValueAt is compared, so sewage must read at least 1 there for the
        // cell to qualify.
        if (DubUtils.Hygiene(Map).SewageGrid.ValueAt(c) <= 0)
        {
            return false;
        }
        return true;
    }

    public override void DesignateSingleCell(IntVec3 c)
    {
        Map.designationManager.AddDesignation(new Designation(c, DubDef.RemoveSewageDes));
    }

    public override void SelectedUpdate()
    {
        GenUI.RenderMouseoverBracket();
    }
}
