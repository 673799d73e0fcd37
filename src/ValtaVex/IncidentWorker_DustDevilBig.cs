/*
 * Spawns one large dust devil near the map's origin corner, sends it along a path in a random
 * direction, and posts a letter pointing at it.
 */
using RimWorld;
using Verse;

namespace ValtaVex;

public class IncidentWorker_DustDevilBig : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;
        var dustdevil = ThingMaker.MakeThing(DubDef.DustDevil) as DustDevil;
        dustdevil.MaxScale = Rand.Range(12, 18);
        GenPlace.TryPlaceThing(dustdevil, IntVec3.Zero, map, ThingPlaceMode.Near);
        dustdevil.SetPath(map, Rot4.Random);

        SendStandardLetter(parms, dustdevil);

        return true;
    }
}
