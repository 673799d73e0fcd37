/*
 * Spawns a small group of dust devils near the map centre, each with its own scale, and posts one
 * letter whose look targets cover the whole group.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace ValtaVex;

public class IncidentWorker_DustDevils : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;

        var list = new List<Thing>();
        CellFinder.RandomEdgeCell(map);

        // Drawn once outside the loop so every devil in the group travels the same way.
        var rot4 = Rot4.Random;

        for (var i = 0; i < Rand.Range(2, 4); i++)
        {
            var dustdevil = ThingMaker.MakeThing(DubDef.DustDevil) as DustDevil;
            list.Add(dustdevil);
            dustdevil.MaxScale = Rand.Range(3, 6);
            GenPlace.TryPlaceThing(dustdevil, map.Center, map, ThingPlaceMode.Near);
            dustdevil.SetPath(map, rot4);
        }

        SendStandardLetter(parms, new LookTargets(list));

        return true;
    }
}
