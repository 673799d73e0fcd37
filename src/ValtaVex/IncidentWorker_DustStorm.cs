/*
 * Starts a small dust storm on the world map, 5 to 10 traversal steps from the colony's tile,
 * heading straight for the colony. If no passable tile is found, the incident fails and nothing is
 * added to the world.
 */
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace ValtaVex;

public class IncidentWorker_DustStorm : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;

        var dust = (WorldObject_DustStorm)WorldObjectMaker.MakeWorldObject(DefDatabase<WorldObjectDef>.GetNamed("DustStorm"));

        if (!TileFinder.TryFindPassableTileWithTraversalDistance(map.Tile, 5, 10, out var tile))
        {
            return false;
        }

        dust.Tile = tile;
        dust.wandering = false;
        dust.big = false;
        // Travel time in ticks; 60000 ticks is one in-game day, so this gives about one to two
        // days of warning.
        dust.period = Rand.Range(60000, 120000);
        dust.destinationTile = map.Tile;

        Find.WorldObjects.Add(dust);

        Find.LetterStack.ReceiveLetter("Dust storm",
            "A dust storm is heading towards your colony. You have " + dust.period.ToStringTicksToPeriod() +
            " until it arrives", LetterDefOf.NegativeEvent);


        return true;
    }
}
