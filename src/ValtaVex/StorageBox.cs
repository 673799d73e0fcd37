/*
 * A non-stacking container that offers its CompCargo contents as a food dispenser. DispensableDef
 * and TryDispenseFood both pick the held ingestible with the highest preferability. The float menu
 * offers eating from the box when the pawn can reserve and reach it. An empty box gets a
 * deconstruct command, and while it holds something its label is drawn, but only at the closest
 * zoom.
 */
using System.Collections.Generic;
using System.Linq;
using RenlaLix;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex;

public class StorageBox : ThingWithComps, IFoodDispenser
{
    public CompCargo cargo => GetComp<CompCargo>();

    public override IEnumerable<Gizmo> GetGizmos()
    {
        foreach (var c in base.GetGizmos()) yield return c;
        // Shown only while the container is empty; the action destroys the box directly in
        // Deconstruct mode, with no job involved.
        if (!cargo.HasAnyContents)
            yield return new Command_Action
            {
                defaultLabel = "DesignatorDeconstruct".Translate(),
                defaultDesc = "DesignatorDeconstructDesc".Translate(),
                icon = ContentFinder<Texture2D>.Get("UI/Designators/Deconstruct"),
                action = delegate { Destroy(DestroyMode.Deconstruct); }
            };
    }

    public override bool CanStackWith(Thing other)
    {
        return false;
    }

    public override void DrawGUIOverlay()
    {
        if (Find.CameraDriver.CurrentZoom != CameraZoomRange.Closest) return;

        if (cargo.HasAnyContents)
            GenMapUI.DrawThingLabel(this, LabelCap);
    }

    public ThingDef DispensableDef
    {
        get
        {
            // Only items with ingestible props count; if there are none, the result is null, which
            // makes CanDispenseNow false.
            var list = cargo.innerContainer.Where(x => x.def.ingestible != null).ToList();
            if (list.NullOrEmpty()) return null;

            return list.OrderByDescending(x => x.def.ingestible.preferability).FirstOrDefault()?.def;
        }
    }

    public bool CanDispenseNow => DispensableDef != null;
    public ThingOwner container => cargo.innerContainer;

    public bool HasStockFor(ThingDef def)
    {
        return cargo.innerContainer.Any(x => x.def == def);
    }

    public Thing TryDispenseFood(Pawn eater, Pawn actor)
    {
        // Returns the held item itself, or null when nothing ingestible is held; eater and actor
        // do not affect the choice.
        return cargo.innerContainer.Where(x => x.def.ingestible != null)
            .OrderByDescending(x => x.def.ingestible.preferability).FirstOrDefault();
    }

    public override IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn)
    {
        foreach (var c in base.GetFloatMenuOptions(selPawn)) yield return c;
        if (!selPawn.CanReserveAndReach(this, PathEndMode.Touch, Danger.Deadly))
        {
            yield return new FloatMenuOption("CannotUseNoPath".Translate(), null);
        }
        else
        {
            if (CanDispenseNow)
            {
                void Ingest()
                {
                    // The ingest job targets the box itself with a count of 1.
                    Job job = new Job(JobDefOf.Ingest, this) { count = 1 };
                    selPawn.jobs.TryTakeOrderedJob(job);
                }

                yield return new FloatMenuOption("EatFromContainer".Translate(), Ingest);
            }
        }
    }
}
