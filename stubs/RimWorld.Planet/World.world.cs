// Stand-in for the game host (RimWorld.Planet): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace RimWorld.Planet
{
    public partial class World
    {
        public WorldInfo info = new WorldInfo();
        public WorldGrid grid;
        public WorldPathGrid pathGrid;
        public WorldObjectsHolder worldObjects = new WorldObjectsHolder();
        public WorldPawns worldPawns = new WorldPawns();
        public FactionManager factionManager = Current.Game?.factionManager ?? new FactionManager();
        public WorldFeatures features;
        public WorldRenderer renderer = new WorldRenderer();
        public WorldInterface UI = new WorldInterface();
        public List<WorldComponent> components = new List<WorldComponent>();
        public List<ThingDef> allNaturalRockDefs;
        public static List<ThingDef> tmpNaturalRockDefs = new List<ThingDef>();

        public void FillComponents()
        {
            foreach (Type t in GenTypes.AllSubclassesNonAbstract(typeof(WorldComponent)))
                if (!components.Any(c => c.GetType() == t)) components.Add((WorldComponent)Activator.CreateInstance(t, this));
        }
        public T GetComponent<T>() where T : WorldComponent => components.OfType<T>().FirstOrDefault();
        public bool HasCaves(int tile) => grid[tile].hilliness >= Hilliness.SmallHills;
        public IEnumerable<ThingDef> NaturalRockTypesIn(int tile)
        {
            allNaturalRockDefs ??= DefDatabase<ThingDef>.AllDefs.Where(d => d.IsNonResourceNaturalRock).ToList();
            Rand.PushState(tile);
            tmpNaturalRockDefs.Clear();
            tmpNaturalRockDefs.AddRange(allNaturalRockDefs);
            var result = new List<ThingDef>();
            for (int n = Math.Min(Rand.RangeInclusive(2, 3), tmpNaturalRockDefs.Count); result.Count < n;)
            {
                ThingDef d = tmpNaturalRockDefs.RandomElement();
                tmpNaturalRockDefs.Remove(d);
                result.Add(d);
            }
            Rand.PopState();
            return result;
        }
        public void WorldTick()
        {
            // Ticks only the components and world objects, unlike RimWorld's WorldTick, which also
            // ticks the world pawns and the faction manager.
            foreach (WorldComponent c in components.ToList()) c.WorldComponentTick();
            worldObjects.WorldObjectsHolderTick();
        }
    }

    public partial class WorldInfo
    {
        public string seedString = "seed";
        public float planetCoverage = 1f;
        public OverallRainfall overallRainfall = OverallRainfall.Normal;
        public OverallTemperature overallTemperature = OverallTemperature.Normal;
        public OverallPopulation overallPopulation = OverallPopulation.Normal;
        public int Seed => GenText.StableStringHash(seedString);
    }

    public abstract partial class WorldComponent : IExposable
    {
        public World world;
        public WorldComponent(World world) { this.world = world; }
        public virtual void WorldComponentTick() { }
        public virtual void ExposeData() { }
    }

    public enum Hilliness : byte { Undefined, Flat, SmallHills, LargeHills, Mountainous, Impassable }

    public static partial class HillinessUtility
    {
        public static string GetLabelCap(this Hilliness h) => h.ToString().CapitalizeFirst();
    }

    public partial class Tile
    {
        public BiomeDef biome;
        public float elevation = 100f, temperature = 20f, rainfall, swampiness;
        public Hilliness hilliness = Hilliness.Flat;
        public bool WaterCovered => elevation <= 0f;
    }

    public partial class WorldGrid
    {
        public const float Radius = 100f;
        public static int SubdivisionsCount = 10;
        public List<Tile> tiles = new List<Tile>();
        public List<Vector3> tileCenters;
        public List<List<int>> tileNeighbors;
        public float averageTileSize;
        public WorldGrid()
        {
            PlanetShapeGenerator.Generate(SubdivisionsCount, out tileCenters, out tileNeighbors, Radius);
            averageTileSize = Radius * Mathf.PI / Mathf.Sqrt(tileCenters.Count / 2f);
        }
        public int TilesCount => tileCenters.Count;
        public Tile this[int tileID] => tileID >= 0 && tileID < tiles.Count ? tiles[tileID] : null;
        public Vector3 GetTileCenter(int tileID) => tileCenters[tileID];
        public Vector2 LongLatOf(int tileID)
        {
            Vector3 c = tileCenters[tileID];
            return new Vector2((float)(Math.Atan2(c.x, c.z) * 180 / Math.PI), (float)(Math.Asin(Mathf.Clamp(c.y / Radius, -1f, 1f)) * 180 / Math.PI));
        }
    }

    public static partial class PlanetShapeGenerator
    {
        /// <summary>
        /// Lays tiles on a latitude-longitude grid of 4 × subdivisions rows and twice as many
        /// columns, so 10 gives 40 × 80 = 3200 tiles. Each tile gets at most four neighbors: east
        /// and west, which wrap around, and the tiles directly above and below. RimWorld instead
        /// builds its tiles from a subdivided icosahedron, where most tiles have six neighbors.
        /// </summary>
        public static void Generate(int subdivisionsCount, out List<Vector3> outVerts, out List<List<int>> outNeighbors, float radius)
        {
            int rows = 4 * subdivisionsCount, cols = 2 * rows;
            outVerts = new List<Vector3>();
            outNeighbors = new List<List<int>>();
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    double lat = (-90 + (r + 0.5) * 180 / rows) * Math.PI / 180, lon = (-180 + (c + 0.5) * 360 / cols) * Math.PI / 180;
                    outVerts.Add(new Vector3((float)(Math.Cos(lat) * Math.Sin(lon)), (float)Math.Sin(lat), (float)(Math.Cos(lat) * Math.Cos(lon))) * radius);
                    var n = new List<int> { r * cols + (c + 1) % cols, r * cols + (c + cols - 1) % cols };
                    if (r > 0) n.Add((r - 1) * cols + c);
                    if (r < rows - 1) n.Add((r + 1) * cols + c);
                    outNeighbors.Add(n);
                }
        }
    }

    public partial class WorldPathGrid
    {
        public bool Passable(int tile) => Find.WorldGrid[tile] is Tile t && !t.WaterCovered && t.hilliness != Hilliness.Impassable;
    }

    public partial class WorldPawns
    {
        public List<Pawn> pawnsAlive = new List<Pawn>();
        public IEnumerable<Pawn> AllPawnsAlive => pawnsAlive;
        /// <summary>
        /// Only adds the pawn to pawnsAlive, once, unlike RimWorld, whose PassToWorld also takes a
        /// discard mode and can discard the pawn instead of keeping it.
        /// </summary>
        public void PassToWorld(Pawn pawn) { if (!pawnsAlive.Contains(pawn)) pawnsAlive.Add(pawn); }
    }

    public partial class WorldFeatures
    {
        public static float AlphaScale = 0.3f, VisibleMinimumSize = 0.5f, VisibleMaximumSize = 5f;
        public List<WorldFeature> features = new List<WorldFeature>();
        public bool textsCreated;
    }

    public partial class WorldFeature
    {
        public static float FeatureSizePoint10 = 10f;
        public int uniqueID;
        public FeatureDef def;
        public string name;
        public Vector3 drawCenter;
        public float maxDrawSizeInTiles;
        public static void TweakChanged() { if (Find.World?.features != null) Find.WorldFeatures.textsCreated = false; }
    }

    public static partial class WorldFeatureTextMesh_TextMeshPro
    {
        public static float TextScale = 1f;
    }

    public static partial class TileFinder
    {
        public static bool IsValidTileForNewSettlement(int tile, System.Text.StringBuilder reason = null)
        {
            Tile t = Find.WorldGrid[tile];
            string why = t == null ? "InvalidTile" : t.WaterCovered || t.hilliness == Hilliness.Impassable ? "CannotLandBiome" : Find.WorldObjects.AnyWorldObjectAt(tile) ? "TileOccupied" : null;
            if (why != null) reason?.Append(why.Translate());
            return why == null;
        }
        public static int RandomStartingTile()
        {
            var valid = Enumerable.Range(0, Find.WorldGrid.TilesCount).Where(t => IsValidTileForNewSettlement(t)).ToList();
            return valid.Count == 0 ? -1 : valid.RandomElement();
        }
        public static bool TryFindPassableTileWithTraversalDistance(int rootTile, int minDist, int maxDist, out int result)
        {
            var dist = new Dictionary<int, int> { [rootTile] = 0 };
            var queue = new Queue<int>();
            queue.Enqueue(rootTile);
            var found = new List<int>();
            while (queue.Count > 0)
            {
                int t = queue.Dequeue();
                if (dist[t] >= minDist && Find.World.pathGrid.Passable(t)) found.Add(t);
                if (dist[t] >= maxDist) continue;
                foreach (int n in Find.WorldGrid.tileNeighbors[t])
                    if (!dist.ContainsKey(n)) { dist[n] = dist[t] + 1; queue.Enqueue(n); }
            }
            if (found.TryRandomElement(out result)) return true;
            result = -1;
            return false;
        }
    }
}
