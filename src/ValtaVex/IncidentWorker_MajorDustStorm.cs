/*
 * Major variant of the dust storm incident: the storm spawns 7 to 10 tiles out and is flagged big,
 * so its arrival brings the major storm weather. It travels for about one to four days (60000 to
 * 240000 ticks) and is announced with a big-threat letter.
 */
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace ValtaVex;

public class IncidentWorker_MajorDustStorm : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;

        var dust = (WorldObject_DustStorm)WorldObjectMaker.MakeWorldObject(DefDatabase<WorldObjectDef>.GetNamed("DustStorm"));

        if (!TileFinder.TryFindPassableTileWithTraversalDistance(map.Tile, 7, 10, out var tile))
        {
            return false;
        }

        dust.Tile = tile;
        dust.wandering = false;
        dust.big = true;
        dust.period = Rand.Range(60000, 240000);
        dust.destinationTile = map.Tile;

        Find.WorldObjects.Add(dust);

        Find.LetterStack.ReceiveLetter("Major dust storm",
            "A huge dust storm is heading towards your colony. You have " + dust.period.ToStringTicksToPeriod() +
            " until it arrives, prepare carefully!", LetterDefOf.ThreatBig);


        return true;
    }
}
