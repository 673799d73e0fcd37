/*
 * A placement rule for pipes that lets them go over other buildings but refuses a cell that
 * already has pipe of the same mode. That pipe can show up as a network zone, as a thing whose def
 * carries a pipe comp of that mode, or as a blueprint or frame for a different def that would
 * build one.
 */
using System.Linq;
using RenlaLix;
using RimWorld;
using Verse;

namespace ElveRia;

public class PlaceWorker_Pipe : PlaceWorker
{
    /// <summary>
    /// Returning true for every def lets pipes be laid over existing buildings; AllowsPlacing then
    /// limits stacking by pipe mode.
    /// </summary>
    public override bool ForceAllowPlaceOver(BuildableDef other)
    {
        return true;
    }

    public override AcceptanceReport AllowsPlacing(BuildableDef def, IntVec3 loc, Rot4 rot, Map map,
        Thing thingToIgnore = null, Thing t = null)
    {
        var ourDef = def as ThingDef;
        var pipe = ourDef.GetCompProperties<CompProperties_Pipe>();
        // The network's zone lookup catches pipe of this mode already laid in the cell, before the
        // things in the cell are checked one by one.
        if (map.PipeNet().ZoneAt(loc, pipe.mode))
        {
            return new AcceptanceReport("Pipe exists here");
        }

        var lt = loc.GetThingList(map);
        for (var i = 0; i < lt.Count; i++)
        {
            if (lt[i].def != null && lt[i].def.comps.OfType<CompProperties_Pipe>().Any(x => x.mode == pipe.mode))
            {
                return new AcceptanceReport("Building with same pipe type exists here");
            }

            // Blueprints and frames name what they will become through entityDefToBuild; a
            // blueprint of this same def is skipped by the check below.
            if (lt[i].def != null && lt[i].def.entityDefToBuild != null)
            {
                if (lt[i].def.entityDefToBuild is ThingDef thing && ourDef != thing)
                {
                    if (thing.comps.OfType<CompProperties_Pipe>().Any(x => x.mode == pipe.mode))
                    {
                        return new AcceptanceReport("Building with same pipe type exists here");
                    }
                }
            }
        }

        return true;
    }
}
