/*
 * A scenario part records which planet the game is set on, and other code reads that planet back
 * through GamePlanet. After world generation it places the planet's world object and each
 * SpaceObjectDef whose Parent is that planet. On Mars it also adds two dust storms that travel
 * between random starting tiles.
 */
using System.Linq;
using RimWorld;
using Verse;
using RimWorld.Planet;

namespace ValtaVex
{
    public class ScenPart_Planet : ScenPart
    {
        public PlanetDef planet;

        /// <summary>
        /// This is only valid while the current scenario holds a ScenPart_Planet, since the first
        /// one found is dereferenced directly.
        /// </summary>
        public static PlanetDef GamePlanet => Current.Game.Scenario.parts.OfType<ScenPart_Planet>().FirstOrDefault().planet;
        public override void ExposeData()
        {
            base.ExposeData();
            // Scribe_Defs saves the planet by def reference, so a loaded game points back at the
            // same PlanetDef.
            Scribe_Defs.Look(ref planet, "planet");
        }

        public override void PostWorldGenerate()
        {
            base.PostWorldGenerate();
            var world = (WorldObject_Planet)WorldObjectMaker.MakeWorldObject(this.planet);
            // The planet object and its satellites all sit on tile 0; satellites position
            // themselves through their own DrawPos.
            world.Tile = 0;
            Find.WorldObjects.Add(world);

            foreach (var obj in DefDatabase<SpaceObjectDef>.AllDefs.Where(x => x.Parent == planet))
            {
                var worldObject = WorldObjectMaker.MakeWorldObject(obj);
                worldObject.Tile = 0;
                Find.WorldObjects.Add(worldObject);
            }
            //if on mars, add dust storms
            if (planet == Planets.Mars)
                for (var i = 0; i < 2; i++)
                {
                    var w = (WorldObject_DustStorm)WorldObjectMaker.MakeWorldObject(DefDatabase<WorldObjectDef>.GetNamed("DustStorm"));
                    w.Tile = TileFinder.RandomStartingTile();
                    w.destinationTile = TileFinder.RandomStartingTile();
                    // A storm's period is 60000 to 240000 ticks, that is one to four in-game days.
                    w.period = Rand.Range(60000, 240000);
                    Find.WorldObjects.Add(w);
                }
        }
    }

}
