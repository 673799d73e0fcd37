/*
 * Marks player-owned or claimable pipes of one chosen type for deconstruction. Clicking the tool
 * builds a menu of pipe defs and stores the pick in RemovalMode. CanDesignateThing then accepts
 * only buildings of exactly that def, and each dragged cell designates its topmost accepted thing.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace RenlaLix;

public class Designator_RemovePlumbing : Designator
{
    /// <summary>
    /// Set only by a menu callback. Before any pick it is null, and no building's def matches it,
    /// so nothing can be designated.
    /// </summary>
    public ThingDef RemovalMode;

    /// <summary>
    /// Static, so the list is built once on first use and shared by every instance for the rest of
    /// the session.
    /// </summary>
    public static List<ThingDef> cachedPipeTypes;

    public Designator_RemovePlumbing()
    {
        defaultLabel = "DesignatorRemovePlumbing".Translate();
        defaultDesc = "DesignatorRemovePlumbingDesc".Translate();
        icon = ContentFinder<Texture2D>.Get("DBH/UI/RemovePlumbing");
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

    public override void ProcessInput(Event ev)
    {
        if (!CheckCanInteract())
        {
            return;
        }

        var options = new List<FloatMenuOption>();
        // The match uses exact type equality, so defs whose thingClass is a subclass of
        // Building_Pipe are not listed. A def also needs pipe comp properties to appear.
        cachedPipeTypes ??= DefDatabase<ThingDef>.AllDefsListForReading.Where(x => x.thingClass == typeof(Building_Pipe) && x.GetCompProperties<CompProperties_Pipe>() != null)
            .ToList();
        foreach (var cachedPipeType in cachedPipeTypes)
        {
            options.Add(new FloatMenuOption(cachedPipeType.label, delegate
            {
                RemovalMode = cachedPipeType;
                base.ProcessInput(ev);
            }));
        }

        Find.WindowStack.Add(new FloatMenu(options));
    }

    public override AcceptanceReport CanDesignateCell(IntVec3 c)
    {
        if (!c.InBounds(Map))
        {
            return false;
        }

        if (!DebugSettings.godMode && c.Fogged(Map))
        {
            return false;
        }

        if (TopDeconstructibleInCell(c) == null)
        {
            return false;
        }

        return true;
    }

    public override void DesignateSingleCell(IntVec3 loc)
    {
        DesignateThing(TopDeconstructibleInCell(loc));
    }

    /// <summary>
    /// Things are ordered from the highest altitude layer down, so the first thing that passes
    /// CanDesignateThing is the one visually on top. The result is null when nothing in the cell
    /// qualifies.
    /// </summary>
    private Thing TopDeconstructibleInCell(IntVec3 loc)
    {
        foreach (var item in from t in Map.thingGrid.ThingsAt(loc)
            orderby t.def.altitudeLayer descending
            select t)
        {
            if (CanDesignateThing(item).Accepted)
            {
                return item;
            }
        }

        return null;
    }

    public override AcceptanceReport CanDesignateThing(Thing t)
    {
        if (t is not Building building)
        {
            return false;
        }

        if (t.def != RemovalMode)
        {
            return false;
        }

        // Outside god mode, a building owned by another faction is refused. An unowned one must be
        // claimable by the player.
        if (!DebugSettings.godMode && building.Faction != Faction.OfPlayer)
        {
            if (building.Faction != null)
            {
                return false;
            }

            if (!building.ClaimableBy(Faction.OfPlayer))
            {
                return false;
            }
        }

        // Things already marked for deconstruction or uninstall are refused, so dragging over them
        // again adds no duplicate designation.
        if (Map.designationManager.DesignationOn(t, DesignationDefOf.Deconstruct) != null)
        {
            return false;
        }

        return Map.designationManager.DesignationOn(t, DesignationDefOf.Uninstall) == null;
    }

    public override void DesignateThing(Thing t)
    {
        Map.designationManager.AddDesignation(new Designation(t, DesignationDefOf.Deconstruct));
    }

    public override void SelectedUpdate()
    {
        GenUI.RenderMouseoverBracket();
    }
}
