/*
 * Runs a drag-to-paint tool that adds cells to or removes them from the map's Area_Fertilizer.
 * Clicking the tool opens a two-entry menu, and the entry chosen sets Adding before the normal
 * drag starts. CanDesignateCell and DesignateSingleCell both read Adding, so the menu choice
 * governs a whole drag.
 */
using Verse;
using RimWorld;
using UnityEngine;
using System.Collections.Generic;

namespace RenlaLix
{

    public class Designator_AreaPlaceFertilizer : Designator_Area
    {
        /// <summary>
        /// True paints cells into the area and false erases them. Each menu option sets it just
        /// before the drag begins.
        /// </summary>
        public bool Adding;
        public override bool Visible
        {
            get
            {
                return true;
            }
        }
        public Designator_AreaPlaceFertilizer()
        {
            Adding = true;
            defaultLabel = "AreaPlaceFertilizer".Translate();
            defaultDesc = "AreaPlaceFertilizerDesc".Translate();
            this.icon = ContentFinder<Texture2D>.Get("DBH/UI/fertilizer");
            soundDragSustain = SoundDefOf.Designate_DragAreaAdd;
            soundDragChanged = null;
            // This is read once, here, while Adding is still true. The add sound is stored
            // whichever mode is picked later.
            soundSucceeded = Adding ? SoundDefOf.Designate_PlanAdd : SoundDefOf.Designate_PlanRemove;
            useMouseIcon = true;
        }
        public override int DraggableDimensions
        {
            get
            {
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
        /// <summary>
        /// Nothing is designated directly here. Each menu callback sets the mode, then hands the
        /// original event to the base handler, which begins the drag.
        /// </summary>
        public override void ProcessInput(Event ev)
        {
            if (!CheckCanInteract())
            {
                return;
            }
            var options = new List<FloatMenuOption>();
            options.Add(new FloatMenuOption("AddFertilizerArea".Translate(), delegate ()
            {
                Adding = true;
                base.ProcessInput(ev);
            }, MenuOptionPriority.Default, null, null));
            options.Add(new FloatMenuOption("RemoveFertilizerArea".Translate(), delegate ()
            {
                Adding = false;
                base.ProcessInput(ev);
            }, MenuOptionPriority.Default, null, null));
            Find.WindowStack.Add(new FloatMenu(options));
        }
        /// <summary>
        /// Erasing accepts any in-bounds cell, so cells that have since become fogged or built on
        /// can still be cleared. Adding needs an unfogged cell with no edifice and terrain
        /// fertility above zero.
        /// </summary>
        public override AcceptanceReport CanDesignateCell(IntVec3 c)
        {
            if (!c.InBounds(Map))
            {
                return false;
            }
            if (!Adding)
            {
                return true;
            }
            if (c.Fogged(Map))
            {
                return false;
            }
            if (c.GetEdifice(Map) != null)
            {
                return false;
            }
            if (c.GetTerrain(Map).fertility <= 0.0f)
            {
                return false;
            }
            return true;
        }
        public override void DesignateSingleCell(IntVec3 c)
        {
            if (Adding)
            {
                Map.areaManager.Get<Area_Fertilizer>()[c] = true;
                // In god mode the fertilizer is placed at once through the hygiene component, as
                // well as being marked in the area.
                if (DebugSettings.godMode)
                {
                    DubUtils.Hygiene(Map).AddFertilizer(c);
                }
            }
            else
            {
                Map.areaManager.Get<Area_Fertilizer>()[c] = false;
            }
        }
        /// <summary>
        /// Keeps the fertilizer area overlay drawn while the tool is selected.
        /// </summary>
        public override void SelectedUpdate()
        {
            GenUI.RenderMouseoverBracket();
            Map.areaManager.Get<Area_Fertilizer>().MarkForDraw();
        }
    }
}
