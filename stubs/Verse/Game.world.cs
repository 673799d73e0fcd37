// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;

namespace Verse
{
    public partial class Game
    {
        public World worldInt;
        public Scenario scenarioInt;
        public Storyteller storyteller = new Storyteller();
        public GameInitData initData = new GameInitData();
        public World World { get => worldInt; set => worldInt = value; }
        public Scenario Scenario { get => scenarioInt; set => scenarioInt = value; }
        public Map FindMap(int tile) => maps.FirstOrDefault(m => m.Tile == tile);
        public Map FindMap(MapParent mapParent) => maps.FirstOrDefault(m => m.info.parent == mapParent);
    }

    public static partial class Find
    {
        /// <summary>
        /// With no current game this gives null, where the game's Find.World reads
        /// Current.Game.World directly and throws.
        /// </summary>
        public static World World => Current.Game?.World;
        public static WorldGrid WorldGrid => World?.grid;
        public static WorldObjectsHolder WorldObjects => World?.worldObjects;
        public static WorldPawns WorldPawns => World?.worldPawns;
        public static WorldFeatures WorldFeatures => World?.features;
        public static WorldInterface WorldInterface => World?.UI;
        public static WorldSelector WorldSelector => WorldInterface?.selector;
        public static WorldCameraDriver WorldCameraDriver => WorldCameraManager.WorldCameraDriver;
        public static UnityEngine.Camera WorldCamera => WorldCameraManager.WorldCamera;
        public static GameInitData GameInitData => Current.Game?.initData;
        public static Scenario Scenario => Current.Game?.Scenario;
        public static Storyteller Storyteller => Current.Game?.storyteller;
        public static Map AnyPlayerHomeMap => Maps.FirstOrDefault(m => m.IsPlayerHome);
    }

    public partial class UniqueIDsManager
    {
        public int nextWorldFeatureID, nextWorldObjectID, nextFactionID;
        public int GetNextWorldFeatureID() => nextWorldFeatureID++;
        public int GetNextWorldObjectID() => nextWorldObjectID++;
        public int GetNextFactionID() => nextFactionID++;
    }

    public partial class MapInfo
    {
        public MapParent parent;
        public IntVec3 Size;
        public int Tile => parent?.Tile ?? -1;
    }

    public partial class Map
    {
        public MapInfo info = new MapInfo();
        public int Tile => info.Tile;
        public MapParent Parent => info.parent;
        public BiomeDef Biome => Tile >= 0 ? Find.WorldGrid?[Tile]?.biome : null;
        public FloodFiller floodFiller;
    }

    public partial class FloodFiller
    {
        public Map map;
        public FloodFiller(Map map) { this.map = map; }
    }

    public partial class GameInitData
    {
        public int startingTile = -1;
        public int mapSize = 250;
        public int startingPawnCount = 3;
        public bool permadeath, permadeathChosen;
        public List<Pawn> startingAndOptionalPawns = new List<Pawn>();
        public void ResetWorldRelatedMapInitData()
        {
            Current.Game.World = null;
            startingTile = -1;
        }
    }

    public static partial class Rand
    {
        public static Stack<System.Random> stateStack = new Stack<System.Random>();
        public static int Seed { set => random = new System.Random(value); }
        public static void PushState() { stateStack.Push(random); random = new System.Random(random.Next()); }
        public static void PushState(int replacementSeed) { PushState(); Seed = replacementSeed; }
        public static void PopState() => random = stateStack.Pop();
        public static int RangeInclusive(int min, int max) => Range(min, max + 1);
    }

    public static partial class Gen
    {
        public static int HashCombineInt(int seed, int value) => unchecked((int)((uint)seed ^ ((uint)value + 0x9e3779b9u + ((uint)seed << 6) + ((uint)seed >> 2))));
    }

    public static partial class GenText
    {
        public static int StableStringHash(string str)
        {
            int h = 23;
            foreach (char c in str ?? "") h = unchecked(h * 31 + c);
            return h;
        }
        public static string RandomSeedString() => new string(Enumerable.Range(0, 8).Select(_ => (char)('a' + Rand.Range(0, 26))).ToArray());
    }
}
