// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class Map
    {
        public MapTemperature mapTemperatureInt; public MapTemperature mapTemperature => mapTemperatureInt ??= new MapTemperature(this);
        public List<Room> rooms = new List<Room>();
        public Room[] roomGrid;
        public bool roomsDirty = true;
        public int roomsSignature = -1;
        public void Notify_RoomsDirty() => roomsDirty = true;
        /// <summary>
        /// Unlike the game, which builds rooms from regions it updates as the map changes, this
        /// stub flood-fills the whole grid again whenever rooms are flagged dirty or the thing
        /// count and building IDs differ from the last build.
        /// </summary>
        public Room RoomAt(IntVec3 c)
        {
            int sig = things.Count;
            foreach (Thing t in things) if (t is Building) sig = unchecked(sig * 31 + t.thingIDNumber);
            if (roomsDirty || roomGrid == null || sig != roomsSignature) RebuildRooms(sig);
            return c.InBounds(this) ? roomGrid[cellIndices.CellToIndex(c)] : null;
        }
        public void RebuildRooms(int sig)
        {
            Room[] old = roomGrid;
            var oldTemps = rooms.ToDictionary(r => r, r => r.Temperature);
            roomsDirty = false;
            roomsSignature = sig;
            roomGrid = new Room[NumGridCells];
            rooms = new List<Room>();
            bool Wall(int i, out bool door) { Building e = edificeGrid[i]; door = e is Building_Door; return !door && e != null && e.def.passability == Traversability.Impassable; }
            for (int i = 0; i < NumGridCells; i++)
            {
                if (roomGrid[i] != null || Wall(i, out bool isDoor)) continue;
                var room = new Room { map = this, ID = rooms.Count, isDoor = isDoor };
                rooms.Add(room);
                var open = new Stack<IntVec3>();
                open.Push(cellIndices.IndexToCell(i));
                roomGrid[i] = room;
                while (open.Count > 0)
                {
                    IntVec3 cur = open.Pop();
                    room.cells.Add(cur);
                    if (isDoor) continue;
                    foreach (IntVec3 d in GenAdj.CardinalDirections)
                    {
                        IntVec3 n = cur + d;
                        if (!n.InBounds(this)) continue;
                        int j = cellIndices.CellToIndex(n);
                        if (roomGrid[j] != null || Wall(j, out bool nDoor) || nDoor) continue;
                        roomGrid[j] = room;
                        open.Push(n);
                    }
                }
                room.temperature = old == null ? mapTemperature.OutdoorTemp : room.cells.Average(c => old[cellIndices.CellToIndex(c)] is Room r ? oldTemps[r] : mapTemperature.OutdoorTemp);
            }
        }
        public void MapSystemsTick()
        {
            int ticks = Find.TickManager.TicksGame;
            if (ticks % 120 == 0) foreach (Room r in rooms.ToList()) r.TempTracker.EqualizeTemperature();
            if (ticks % 250 == 0) foreach (Room r in rooms.ToList()) r.UpdateRoleQuick();
            skyManager.SkyManagerUpdate();
            powerNetManager.PowerNetsTick();
            GameConditionManager.GameConditionManagerTick();
        }
    }

    public partial class MapTemperature
    {
        public Map map;
        public float outdoorTemp = 21f;
        public MapTemperature(Map map) { this.map = map; }
        /// <summary>
        /// A fixed value in this stub. In the game, outdoor temperature follows the tile's climate,
        /// the season and the time of day, and SeasonalTemp is a separate figure.
        /// </summary>
        public float OutdoorTemp => outdoorTemp;
        public float SeasonalTemp => outdoorTemp;
    }

    public enum RegionType { Set_Passable, Set_All }

    public partial class Region
    {
        public Room room;
        public ListerThings ListerThings => new ListerThings(room.map, room);
        public Room Room => room;
    }

    public partial class Room
    {
        public int ID;
        public Map map;
        public List<IntVec3> cells = new List<IntVec3>();
        public bool isDoor;
        public float temperature;
        public RoomRoleDef role;
        public bool roleDirty = true;
        public bool isPrisonCell;
        public RoomTempTracker tempTracker;
        public static readonly Color PrisonFieldColor = new Color(1f, 0.7f, 0.2f), NonPrisonFieldColor = new Color(0.3f, 0.3f, 1f);
        public Map Map => map;
        public IEnumerable<IntVec3> Cells => cells;
        public int CellCount => cells.Count;
        public bool IsDoorway => isDoor;
        public RoomTempTracker TempTracker => tempTracker ??= new RoomTempTracker(this);
        public List<Region> Regions => new List<Region> { new Region { room = this } };
        public bool TouchesMapEdge => cells.Any(c => c.x == 0 || c.z == 0 || c.x == map.Size.x - 1 || c.z == map.Size.z - 1);
        public int OpenRoofCount => cells.Count(c => !map.roofGrid.Roofed(c));
        public bool UsesOutdoorTemperature => TouchesMapEdge || OpenRoofCount * 2 > CellCount;
        public float Temperature { get => UsesOutdoorTemperature ? map.mapTemperature.OutdoorTemp : temperature; set => temperature = value; }
        public List<Thing> ContainedThingsList => cells.SelectMany(c => map.thingGridCells[map.cellIndices.CellToIndex(c)]).Distinct().ToList();
        public List<Thing> ContainedAndAdjacentThings => cells.SelectMany(c => GenAdj.AdjacentCellsAndInside.Select(d => c + d)).Distinct().Where(c => c.InBounds(map)).SelectMany(c => map.thingGridCells[map.cellIndices.CellToIndex(c)]).Distinct().ToList();
        public RoomRoleDef Role { get { if (roleDirty) UpdateRoleQuick(); return role; } }
        public void UpdateRoleQuick()
        {
            roleDirty = false;
            isPrisonCell = ContainedAndAdjacentThings.OfType<Building_Bed>().Any(b => b.ForPrisoners && b.GetRoom() == this);
            float best = 0f;
            role = null;
            foreach (RoomRoleDef d in DefDatabase<RoomRoleDef>.AllDefs)
            {
                float s = d.Worker?.GetScore(this) ?? 0f;
                if (s > best) { role = d; best = s; }
            }
            role ??= DefDatabase<RoomRoleDef>.AllDefs.FirstOrDefault(d => d.workerClass == null);
        }
        public void Notify_TerrainChanged() => roleDirty = true;
    }

    public partial class RoomTempTracker
    {
        public Room room;
        public RoomTempTracker(Room room) { this.room = room; }
        float Outdoor => room.map.mapTemperature.OutdoorTemp;
        float Frac(Func<IntVec3, bool> f) => (float)room.cells.Count(f) / room.CellCount;
        public float NoRoofEqualizationTempChangePerInterval() => Frac(c => !c.Roofed(room.map)) * (Outdoor - room.Temperature) * 0.25f;
        public float ThinRoofEqualizationTempChangePerInterval() => Frac(c => c.GetRoof(room.map) is RoofDef r && !r.isThickRoof) * (Outdoor - room.Temperature) * 0.02f;
        public float DeepEqualizationTempChangePerInterval() => Frac(c => c.GetRoof(room.map) is RoofDef r && r.isThickRoof) * (15f - room.Temperature) * 0.02f;
        public float WallEqualizationTempChangePerInterval()
        {
            int walls = room.cells.SelectMany(c => GenAdj.CardinalDirections.Select(d => c + d)).Distinct()
                .Count(w => w.InBounds(room.map) && room.map.RoomAt(w) == null && GenAdj.CardinalDirections.Any(d => room.map.RoomAt(w + d) is Room o && o != room && o.UsesOutdoorTemperature));
            return (float)walls / room.CellCount * (Outdoor - room.Temperature) * 0.01f;
        }
        public void EqualizeTemperature()
        {
            if (room.UsesOutdoorTemperature || room.isDoor) return;
            room.Temperature += ThinRoofEqualizationTempChangePerInterval() + NoRoofEqualizationTempChangePerInterval() + WallEqualizationTempChangePerInterval() + DeepEqualizationTempChangePerInterval();
        }
    }

    public partial class RoomRoleDef : Def
    {
        public Type workerClass;
        public RoomRoleWorker workerInt;
        public RoomRoleWorker Worker => workerClass == null ? null : workerInt ??= (RoomRoleWorker)Activator.CreateInstance(workerClass);
    }

    public abstract partial class RoomRoleWorker
    {
        public abstract float GetScore(Room room);
    }

    public static partial class GridsUtility
    {
        /// <summary>
        /// allowedRegionTypes is ignored in this stub. In the game it limits which kinds of region
        /// can yield a room.
        /// </summary>
        public static Room GetRoom(this IntVec3 loc, Map map, RegionType allowedRegionTypes = RegionType.Set_Passable) => map.RoomAt(loc);
        public static Room GetRoom(this Thing thing, RegionType allowedRegionTypes = RegionType.Set_Passable) => thing.MapHeld == null ? null : thing.PositionHeld.GetRoom(thing.MapHeld);
        public static bool UsesOutdoorTemperature(this IntVec3 c, Map map) => c.GetRoom(map) is not Room r || r.UsesOutdoorTemperature;
        public static bool IsInPrisonCell(this IntVec3 c, Map map) => c.GetRoom(map) is Room r && r.isPrisonCell;
    }

    public partial class Thing
    {
        public float AmbientTemperature => MapHeld == null ? 21f : GenTemperature.GetTemperatureForCell(PositionHeld, MapHeld);
    }

    public static partial class GenText
    {
        /// <summary>
        /// This stub always prints Celsius with a plain C. The game converts to the player's chosen
        /// temperature unit and uses its degree symbol.
        /// </summary>
        public static string ToStringTemperature(this float celsiusTemp, string format = "F1") => celsiusTemp.ToString(format) + "C";
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class GenTemperature
    {
        public static readonly Color ColorRoomCold = new Color(0.3f, 0.6f, 1f, 0.5f);
        public static float GetTemperatureForCell(IntVec3 c, Map map) => c.GetRoom(map)?.Temperature ?? map.mapTemperature.OutdoorTemp;
        public static bool PushHeat(this IntVec3 c, Map map, float energy)
        {
            Room room = c.GetRoom(map);
            if (room == null || room.UsesOutdoorTemperature) return false;
            room.Temperature += energy / room.CellCount;
            return true;
        }
        public static float ControlTemperatureTempChange(IntVec3 cell, Map map, float energyLimit, float targetTemperature)
        {
            Room room = cell.GetRoom(map);
            if (room == null || room.UsesOutdoorTemperature) return 0f;
            float max = energyLimit / room.CellCount, need = targetTemperature - room.Temperature;
            return energyLimit > 0f ? Mathf.Max(0f, Mathf.Min(need, max)) : Mathf.Min(0f, Mathf.Max(need, max));
        }
        public static void EqualizeTemperaturesThroughBuilding(Building b, float rate, bool twoWay)
        {
            IEnumerable<IntVec3> sides = twoWay ? new[] { b.Position + b.Rotation.FacingCell, b.Position - b.Rotation.FacingCell } : GenAdj.CardinalDirections.Select(d => b.Position + d);
            List<Room> rs = sides.Where(c => c.InBounds(b.Map)).Select(c => c.GetRoom(b.Map)).Where(r => r != null && !r.isDoor).Distinct().ToList();
            if (rs.Count < 2) return;
            float avg = rs.Average(r => r.Temperature);
            foreach (Room r in rs) if (!r.UsesOutdoorTemperature) r.Temperature += (avg - r.Temperature) * Mathf.Min(1f, rate / r.CellCount);
        }
    }
}
