// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public abstract partial class MapComponent : IExposable
    {
        public Map map;
        public MapComponent(Map map) { this.map = map; }
        public virtual void MapComponentTick() { }
        public virtual void MapComponentUpdate() { }
        public virtual void MapComponentOnGUI() { }
        public virtual void FinalizeInit() { }
        public virtual void MapGenerated() { }
        public virtual void MapRemoved() { }
        public virtual void ExposeData() { }
    }

    public partial class Map : IExposable
    {
        public int uniqueID;
        public IntVec3 Size { get => info.Size; set => info.Size = value; }
        public CellIndices cellIndices;
        public List<MapComponent> components = new List<MapComponent>();
        public List<Thing> things = new List<Thing>();
        public List<Thing>[] thingGridCells;
        public MapPawns mapPawns;
        public MapDrawer mapDrawer;
        public int Index => Find.Maps.IndexOf(this);
        /// <summary>
        /// Always true in this stub; the game checks whether the map's parent is a player home.
        /// </summary>
        public bool IsPlayerHome => true;
        public int NumGridCells => cellIndices.NumGridCells;
        public IEnumerable<IntVec3> AllCells => new CellRect(0, 0, Size.x, Size.z).Cells;
        public CellRect BoundsRect => new CellRect(0, 0, Size.x, Size.z);
        public IntVec3 Center => new IntVec3(Size.x / 2, 0, Size.z / 2);

        public Map() { }
        public Map(int uniqueID, IntVec3 size)
        {
            this.uniqueID = uniqueID;
            Size = size;
            cellIndices = new CellIndices(this);
            thingGridCells = new List<Thing>[cellIndices.NumGridCells];
            for (int i = 0; i < thingGridCells.Length; i++) thingGridCells[i] = new List<Thing>();
            mapPawns = new MapPawns(this);
            mapDrawer = new MapDrawer(this);
        }

        public void FillComponents()
        {
            foreach (Type t in GenTypes.AllSubclassesNonAbstract(typeof(MapComponent)))
                if (!components.Any(c => c.GetType() == t))
                    components.Add((MapComponent)Activator.CreateInstance(t, this));
        }

        public T GetComponent<T>() where T : MapComponent => components.OfType<T>().FirstOrDefault();
        public MapComponent GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));

        public void RegisterThing(Thing t)
        {
            things.Add(t);
            foreach (IntVec3 c in t.OccupiedRect().Cells)
                if (c.InBounds(this)) thingGridCells[cellIndices.CellToIndex(c)].Add(t);
            if (t is Pawn p) mapPawns.RegisterPawn(p);
        }

        public void DeregisterThing(Thing t)
        {
            things.Remove(t);
            foreach (List<Thing> l in thingGridCells) l.Remove(t);
            if (t is Pawn p) mapPawns.DeRegisterPawn(p);
        }

        public void MapPreTick() { }
        public void MapPostTick()
        {
            MapSystemsTick();
            foreach (MapComponent c in components.ToList()) c.MapComponentTick();
        }

        /// <summary>
        /// Only the unique ID is saved or loaded here; the game's map also exposes its grids,
        /// things and components.
        /// </summary>
        public void ExposeData()
        {
            Scribe_Values.Look(ref uniqueID, "uniqueID", -1);
        }
    }

    public partial class MapPawns
    {
        public Map map;
        public List<Pawn> pawnsSpawned = new List<Pawn>();
        public MapPawns(Map map) { this.map = map; }
        public IReadOnlyList<Pawn> AllPawnsSpawned => pawnsSpawned;
        public IEnumerable<Pawn> AllPawns => pawnsSpawned;
        public IEnumerable<Pawn> FreeColonistsSpawned => pawnsSpawned.Where(p => p.Faction == Faction.OfPlayer);
        public int FreeColonistsSpawnedCount => FreeColonistsSpawned.Count();
        public void RegisterPawn(Pawn p) { if (!pawnsSpawned.Contains(p)) pawnsSpawned.Add(p); }
        public void DeRegisterPawn(Pawn p) => pawnsSpawned.Remove(p);
    }

    [Flags]
    public enum MapMeshFlag { None = 0, Things = 1, FogOfWar = 2, Buildings = 4, GroundGlow = 8, Terrain = 16, Roofs = 32, Snow = 64, Zone = 128, PowerGrid = 256, BuildingsDamage = 512, Gas = 1024 }

    public partial class MapDrawer
    {
        public Map map;
        public List<MapMeshFlag> changes = new List<MapMeshFlag>();
        public MapDrawer(Map map) { this.map = map; }
        public void WholeMapChanged(MapMeshFlag change) => changes.Add(change);
        /// <summary>
        /// This stub only appends the flags to the change list and ignores the cell; the game marks
        /// the matching drawing sections for regeneration.
        /// </summary>
        public void MapMeshDirty(IntVec3 loc, MapMeshFlag dirtyFlags) => changes.Add(dirtyFlags);
    }

    public partial class SectionLayer
    {
        public Map Map;
    }

    public partial class UniqueIDsManager
    {
        public int nextThingID, nextMapID;
        public int GetNextThingID() => nextThingID++;
        public int GetNextMapID() => nextMapID++;
    }

    public partial class TickManager
    {
        public int ticksGameInt;
        public int TicksGame => ticksGameInt;
        /// <summary>
        /// Same as TicksGame in this stub; the game adds the absolute tick at which the game
        /// started.
        /// </summary>
        public int TicksAbs => ticksGameInt;
        public TimeSpeed CurTimeSpeed = TimeSpeed.Normal;
        public TimeSlower slower = new TimeSlower();
        public bool Paused => CurTimeSpeed == TimeSpeed.Paused;
        public void DoSingleTick()
        {
            ticksGameInt++;
            foreach (Map map in Find.Maps)
            {
                map.MapPreTick();
                // Each spawned thing in map.things is ticked according to its ticker type; the
                // game uses tick lists instead. Rare and long ticks fire when the tick plus the
                // ID's hash offset divides by 250 or 2000.
                foreach (Thing t in map.things.ToList())
                {
                    if (t.Destroyed || !t.Spawned) continue;
                    switch (t.def.tickerType)
                    {
                        case TickerType.Normal: t.Tick(); break;
                        case TickerType.Rare: if ((ticksGameInt + t.thingIDNumber.HashOffset()) % 250 == 0) t.TickRare(); break;
                        case TickerType.Long: if ((ticksGameInt + t.thingIDNumber.HashOffset()) % 2000 == 0) t.TickLong(); break;
                    }
                }
                map.MapPostTick();
            }
            Current.Game.World?.WorldTick();
        }
    }

    public enum TimeSpeed { Paused, Normal, Fast, Superfast, Ultrafast }

    public partial class TimeSlower
    {
        public int forceNormalSpeedUntil;
        public void SignalForceNormalSpeed() => forceNormalSpeedUntil = Find.TickManager.TicksGame + 800;
    }

    public enum ProgramState { Entry, MapInitializing, Playing }

    public partial class Game
    {
        public List<Map> maps = new List<Map>();
        public TickManager tickManager = new TickManager();
        public UniqueIDsManager uniqueIDsManager = new UniqueIDsManager();
        public RimWorld.FactionManager factionManager = new RimWorld.FactionManager();
        public int currentMapIndex;
        public List<Map> Maps => maps;
        public Map CurrentMap { get => maps.Count == 0 ? null : maps[currentMapIndex]; set => currentMapIndex = maps.IndexOf(value); }
        public void AddMap(Map map) => maps.Add(map);
    }

    public static partial class Current
    {
        public static ProgramState ProgramState = ProgramState.Entry;
        public static Game Game;
    }

    public static partial class Find
    {
        public static TickManager TickManager => Current.Game.tickManager;
        public static List<Map> Maps => Current.Game?.maps ?? new List<Map>();
        public static Map CurrentMap => Current.Game?.CurrentMap;
        public static UniqueIDsManager UniqueIDsManager => Current.Game?.uniqueIDsManager ?? fallbackIDs;
        static UniqueIDsManager fallbackIDs = new UniqueIDsManager();
        public static WindowStack WindowStack = new WindowStack();
        public static RimWorld.FactionManager FactionManager => Current.Game.factionManager;
    }
}
