/*
 * Marks things that hold water for draining. A cell qualifies when any thing on it has a
 * CompWaterStorage with more than zero water and no drainOutDes yet. Designating the cell adds
 * drainOutDes to each such thing.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Designator_DrainWater : Designator
{
    public Designator_DrainWater()
    {
        defaultLabel = "DrainWater".Translate();
        defaultDesc = "DrainWaterDesc".Translate();
        useMouseIcon = true;
        soundSucceeded = SoundDefOf.Designate_SmoothSurface;
    }

    public override AcceptanceReport CanDesignateCell(IntVec3 c)
    {
        return c.InBounds(Map) && c.GetThingList(Map).Any(t => CanDesignateThing(t).Accepted);
    }

    public override void DesignateSingleCell(IntVec3 c)
    {
        // ToList fixes the set of matches before designations are added, since each added
        // designation changes CanDesignateThing's answer.
        foreach (Thing t in c.GetThingList(Map).Where(t => CanDesignateThing(t).Accepted).ToList())
        {
            DesignateThing(t);
        }
    }

    public override AcceptanceReport CanDesignateThing(Thing t)
    {
        return t.TryGetComp<CompWaterStorage>() is { WaterStorage: > 0f } && Map.designationManager.DesignationOn(t, DubDef.drainOutDes) == null;
    }

    public override void DesignateThing(Thing t)
    {
        Map.designationManager.AddDesignation(new Designation(t, DubDef.drainOutDes));
    }
}
