/*
 * A designator the player drags over a rectangle of cells to mark icy regolith for the
 * DubDef.DigSand designation. Each cell passes through CanDesignateCell, and every accepted cell
 * gets one designation added by DesignateSingleCell.
 */
using System.Collections.Generic;
using UnityEngine;
using RimWorld;
using Verse;
using Verse.Sound;
using Verse.Noise;
using RimWorld.Planet;

namespace ValtaVex
{
    public class Designator_DigIcySand : Designator
    {
        public override int DraggableDimensions
        {
            get
            {
                // 2 makes the drag cover a rectangle rather than a line.
                return 2;
            }
        }

        public override bool DragDrawMeasurements
        {
            get
            {
                return true;
            }
        }

        public Designator_DigIcySand()
        {
            defaultLabel = "digicysand".Translate();
            defaultDesc = "digicysanddesc".Translate();
            icon = ContentFinder<Texture2D>.Get("UI/shovelIce");
            useMouseIcon = true;
            soundDragSustain = SoundDefOf.Designate_DragStandard;
            soundDragChanged = SoundDefOf.Designate_DragStandard_Changed;
            soundSucceeded = SoundDefOf.Designate_SmoothSurface;
            hotKey = KeyBindingDefOf.Misc1;
        }

        /// <summary>
        /// The checks run in order, and only the map-edge case returns a readable reason; every
        /// other refusal is a plain false.
        /// </summary>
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
            // A cell that already has the dig designation is refused, so dragging over it again
            // adds no duplicate.
            if (Map.designationManager.DesignationAt(c, DubDef.DigSand) != null)
            {
                return false;
            }
            if (c.InNoBuildEdgeArea(Map))
            {
                return "TooCloseToMapEdge".Translate();
            }
            Building edifice = c.GetEdifice(Map);
            // Only a full-fillage impassable edifice blocks the cell; other buildings on icy
            // regolith still allow it.
            if (edifice != null && edifice.def.Fillage == FillCategory.Full && edifice.def.passability == Traversability.Impassable)
            {
                return false;
            }
            // Only the DubDef.IcyRegolith terrain qualifies.
            if (Map.terrainGrid.TerrainAt(c) != DubDef.IcyRegolith)
            {
                return false;
            }
            return AcceptanceReport.WasAccepted;
        }

        public override void DesignateSingleCell(IntVec3 c)
        {
            Map.designationManager.AddDesignation(new Designation(c, DubDef.DigSand));
        }

        public override void SelectedUpdate()
        {
            GenUI.RenderMouseoverBracket();
        }

        public override void RenderHighlight(List<IntVec3> dragCells)
        {
            DesignatorUtility.RenderHighlightOverSelectableCells(this, dragCells);
        }
    }
}
