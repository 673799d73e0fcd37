/*
 * Three biome workers let world generation pick one biome per planet. Each one scores every tile
 * 9999 when the running scenario's first ScenPart_Planet names its planet, and 0 otherwise. The
 * matching biome then outranks these rivals on every tile.
 */
using RimWorld;
using RimWorld.Planet;
using Verse;
using System.Linq;

namespace ValtaVex
{
    public class BiomeWorker_Moon : BiomeWorker
    {
        public override float GetScore(Tile tile, int tileID)
        {
            // The null-conditional yields a null planet instead of throwing when the scenario has
            // no ScenPart_Planet.
            var curplan = Current.Game.Scenario.parts.OfType<ScenPart_Planet>().FirstOrDefault()?.planet;
            if(curplan == Planets.Moon) {  return 9999f; }
            return 0f;
        }
    }

    public class BiomeWorker_Europa : BiomeWorker
    {
        public override float GetScore(Tile tile, int tileID)
        {
            var curplan = Current.Game.Scenario.parts.OfType<ScenPart_Planet>().FirstOrDefault()?.planet;
            if (curplan == Planets.Europa) { return 9999f; }
            return 0f;
        }
    }

    public class BiomeWorker_Mars : BiomeWorker
    {
        public override float GetScore(Tile tile, int tileID)
        {
            var curplan = Current.Game.Scenario.parts.OfType<ScenPart_Planet>().FirstOrDefault()?.planet;
            if (curplan == Planets.Mars) { return 9999f; }
            return 0f;
        }
    }
}
