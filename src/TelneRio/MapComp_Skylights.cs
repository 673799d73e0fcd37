/*
 * Holds per-map skylight data: a list of registered skylights, a boolean grid of cells they light,
 * and per-section cell lists. RegenGrid rebuilds the grid from the registered skylights. A static
 * map-ID lookup lets the Harmony patches reach the component quickly; they read SkylightGrid and
 * use SectionCells and roofGridCopy to lift roofs under skylit cells while a lighting section is
 * regenerated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace TelneRio;

public class MapComp_Skylights : MapComponent
{
    /// <summary>
    /// Keyed by map uniqueID; the constructor adds or replaces its entry and MapRemoved deletes it.
    /// </summary>
    public static Dictionary<int, MapComp_Skylights> LightComps = new Dictionary<int, MapComp_Skylights>();

    public bool[] SkylightGrid;
    public bool[] GardenGrid;
    /// <summary>
    /// Holds roofs lifted off skylit cells during overlay regeneration, indexed the same way as the
    /// roof grid.
    /// </summary>
    public RoofDef[] roofGridCopy;

    /// <summary>
    /// Returns the cell indices of the section followed by in-bounds cells bordering it, dropping
    /// neighbours past the map edge; the array is built on first request and the cached one is
    /// returned afterwards.
    /// </summary>
    public int[] SectionCells(Section section)
    {
        if (SectionCellsCache.TryGetValue(section, out var value))
        {
            return value;
        }

        var cellRect = section.CellRect;
        var list = new List<int>();
        foreach (var item in cellRect)
        {
            list.Add(map.cellIndices.CellToIndex(item));
        }

        foreach (var item2 in cellRect.AdjacentCells.Where(c => c.InBounds(map)))
        {
            list.Add(map.cellIndices.CellToIndex(item2));
        }

        value = list.ToArray();
        SectionCellsCache.Add(section, value);
        return value;
    }

    public List<Building_skyLight> cachedSkylights = new List<Building_skyLight>();
    public Dictionary<Section, int[]> SectionCellsCache = new Dictionary<Section, int[]>();

    public MapComp_Skylights(Map map)
        : base(map)
    {
        // An existing entry for the same map ID is overwritten with this instance, so constructing
        // a component twice never throws from Add.
        if (LightComps.ContainsKey(this.map.uniqueID))
        {
            LightComps[this.map.uniqueID] = this;
        }
        else
        {
            LightComps.Add(this.map.uniqueID, this);
        }

        // All three grids are sized to the map's cell count and read through CellToIndex.
        roofGridCopy = new RoofDef[map.cellIndices.NumGridCells];
        SkylightGrid = new bool[map.cellIndices.NumGridCells];
        GardenGrid = new bool[map.cellIndices.NumGridCells];
    }

    public override void MapRemoved()
    {
        LightComps.Remove(map.uniqueID);
        base.MapRemoved();
    }

    public void RegisterLight(Building_skyLight light)
    {
        // The Contains check keeps each skylight in the list at most once.
        if (!cachedSkylights.Contains(light))
        {
            cachedSkylights.Add(light);
        }
    }

    public void DeRegisterLight(Building_skyLight light)
    {
        if (cachedSkylights.Contains(light))
        {
            cachedSkylights.Remove(light);
        }
    }

    private bool wq(IntVec3 c)
    {
        return map.roofGrid.Roofed(c) || c.Impassable(map);
    }

    public bool GardenAt(IntVec3 cell)
    {
        return GardenGrid[map.cellIndices.CellToIndex(cell)];
    }

    public bool SkyAt(IntVec3 cell)
    {
        return SkylightGrid[map.cellIndices.CellToIndex(cell)];
    }

    /// <summary>
    /// Rebuilds the grid from scratch on each call; GardenGrid is not touched here.
    /// </summary>
    public void RegenGrid()
    {
        SkylightGrid = new bool[map.cellIndices.NumGridCells];
        foreach (var cachedSkylight in cachedSkylights)
        {
            // A skylight that can go over walls counts only when none of its cardinal neighbours
            // is roofed or impassable; others always count.
            if (!cachedSkylight.def.building.canPlaceOverWall || !cachedSkylight.CellsAdjacentCardinal().Any(c => map.roofGrid.Roofed(c) || c.Impassable(map)))
            {
                var cellRect = cachedSkylight.OccupiedRect();
                // Each counted skylight lights its footprint plus a one-cell ring, so a 1x1
                // skylight marks a 3x3 block.
                var cellRect2 = cellRect.ExpandedBy(1);
                foreach (var item in cellRect2)
                {
                    SkylightGrid[map.cellIndices.CellToIndex(item)] = true;
                }
            }
        }
    }
}
