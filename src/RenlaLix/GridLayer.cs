/*
 * Holds one float per map cell for a map overlay and tracks which draw sections need rebuilding.
 * Writers such as AddAt, AddAtCapped and SetAt change a cell. When the value really changes, they
 * mark the CellBoolDrawer dirty and, through Dirtify, flag the section holding that cell.
 * RefreshSections later regenerates a flagged section's layer and clears its flag. The drawer
 * reads GetCellBool and GetCellExtraColor, so any cell above zero is shown, tinted by its value.
 */
using Verse;
using UnityEngine;
using RimWorld;
using System;

namespace RenlaLix;

public class GridLayer : ICellBoolGiver, IExposable
{
    /// <summary>
    /// Draws cells whose value is above zero. SetDirty makes it rebuild after changes.
    /// </summary>
    public CellBoolDrawer Drawer;
    /// <summary>
    /// One flag per map draw section, indexed by section coordinates. Dirtify sets a flag and
    /// RefreshSections clears it.
    /// </summary>
    public bool[,] DirtyFlags;
    /// <summary>
    /// Value at which the overlay colour reaches full strength in GetCellExtraColor. Higher values
    /// are clamped to it.
    /// </summary>
    public float GridLimit = 100f;
    /// <summary>
    /// Indexed by the map's cell index, with one entry per grid cell.
    /// </summary>
    public float[] Grid;
    public Color GridColour;
    public Color GridColourClear;
    public Map map;
    /// <summary>
    /// Regenerates the given layer type for one section only if that section was flagged. It
    /// returns true when a regeneration happened, so a caller can tell whether work was done.
    /// </summary>
    public bool RefreshSections(int x, int z, Type t)
    {
        var result = false;
        if (DirtyFlags[x, z])
        {
            DirtyFlags[x, z] = false;
            map.mapDrawer.sections[x, z].GetLayer(t).Regenerate();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Regenerates the given layer in every section and ignores the dirty flags. The flags are not
    /// cleared here.
    /// </summary>
    public void RegenAllSections(Type layer)
    {
        var sections = map.mapDrawer.sections;
        var upperBound = sections.GetUpperBound(0);
        var upperBound2 = sections.GetUpperBound(1);
        for (var i = sections.GetLowerBound(0); i <= upperBound; i++)
        {
            for (var j = sections.GetLowerBound(1); j <= upperBound2; j++)
            {
                sections[i, j].GetLayer(layer).Regenerate();
            }
        }
    }

    /// <summary>
    /// Works at section granularity. Any change inside a section marks that whole section for
    /// RefreshSections.
    /// </summary>
    public void Dirtify(IntVec3 c)
    {
        var intVec = map.mapDrawer.SectionCoordsAt(c);
        DirtyFlags[intVec.x, intVec.z] = true;
    }

    public GridLayer(Map map, Color col)
    {
        GridColour = col;
        GridColourClear = col;
        // The clear colour keeps the same RGB at zero alpha, so the lerp in GetCellExtraColor
        // fades in without shifting hue.
        GridColourClear.a = 0f;
        this.map = map;
        Grid = new float[map.cellIndices.NumGridCells];
        Drawer = new CellBoolDrawer(this, map.Size.x, map.Size.z);
        DirtyFlags = new bool[map.mapDrawer.SectionCount.x, map.mapDrawer.SectionCount.z];
    }

    public Color Color => Color.white;

    public bool GetCellBool(int index)
    {
        return Grid[index] > 0;
    }

    public Color GetCellExtraColor(int index)
    {
        var vec = map.cellIndices.IndexToCell(index);
        // With GridLimit 100, a value of 50 gives t = 0.5, halfway to the full colour. A value of
        // 250 gives t = 1.
        var t = GenMath.LerpDoubleClamped(0f, GridLimit, 0f, 1f, Grid[index]);
        return Color.Lerp(GridColourClear, GridColour, t);
    }

    public void ExposeData()
    {
        // Saved as the bits of each cell's float, high and low halves apart, so a cell loads back
        // exactly as it was saved.
        MapExposeUtility.ExposeUshort(map, c => (ushort)(Bits(c) >> 16), (c, val) => Grid[map.cellIndices.CellToIndex(c)] = BitConverter.Int32BitsToSingle(val << 16), "GridHigh");
        // The GridLow setter ORs into the cell's current bits, so GridHigh must be loaded before
        // it.
        MapExposeUtility.ExposeUshort(map, c => (ushort)Bits(c), (c, val) => Grid[map.cellIndices.CellToIndex(c)] = BitConverter.Int32BitsToSingle(Bits(c) | val), "GridLow");
    }

    private int Bits(IntVec3 c)
    {
        return BitConverter.SingleToInt32Bits(ValueAtFloat(c));
    }

    /// <summary>
    /// Raises cells toward a cone that peaks at depth in the centre and falls to zero at the
    /// radius, never lowering any cell. With radius 4 and depth 10, a cell 2 away is raised to 5 if
    /// it is below 5. Nothing is marked dirty here.
    /// </summary>
    public void AddRadial(IntVec3 center, Map map, float radius, float depth)
    {
        var num = GenRadial.NumCellsInRadius(radius);
        for (var i = 0; i < num; i++)
        {
            var intVec = center + GenRadial.RadialPattern[i];
            var num2 = map.cellIndices.CellToIndex(intVec);
            if (!intVec.InBounds(map))
            {
                continue;
            }
            var num3 = (center - intVec).LengthHorizontal;
            var num4 = 1f - num3 / radius;
            if (Grid[num2] < num4 * depth)
            {
                Grid[num2] = num4 * depth;
            }
        }
    }

    /// <summary>
    /// Lowers cells toward an inverted cone that is zero at the centre and reaches depth at the
    /// radius, never raising any cell. With radius 4 and depth 10, a cell 2 away drops to 5 if it
    /// is above that. Nothing is marked dirty.
    /// </summary>
    public void RemoveRadial(IntVec3 center, Map map, float radius, float depth)
    {
        var num = GenRadial.NumCellsInRadius(radius);
        for (var i = 0; i < num; i++)
        {
            var intVec = center + GenRadial.RadialPattern[i];
            var num2 = map.cellIndices.CellToIndex(intVec);
            if (intVec.InBounds(map))
            {
                var num3 = (center - intVec).LengthHorizontal / radius * depth;
                if (num3 < Grid[num2])
                {
                    Grid[num2] = num3;
                }
            }
        }
    }

    public void MarkForDraw()
    {
        if (map == Find.CurrentMap)
        {
            Drawer.MarkForDraw();
        }
    }

    /// <summary>
    /// The cast truncates toward zero, so 2.9 reads as 2 and -0.5 reads as 0.
    /// </summary>
    public int ValueAt(int c)
    {
        return (int)Grid[c];
    }

    public float ValueAtFloat(int c)
    {
        return Grid[c];
    }

    public int ValueAt(IntVec3 c)
    {
        var i = map.cellIndices.CellToIndex(c);
        return (int)Grid[i];
    }

    public float ValueAtFloat(IntVec3 c)
    {
        var i = map.cellIndices.CellToIndex(c);
        return Grid[i];
    }

    /// <summary>
    /// regen only takes effect together with a real change. Flag additionally dirties the map mesh
    /// at the cell.
    /// </summary>
    public void AddAtCapped(IntVec3 c, float added, float cap, bool regen = true, bool setdirty = true, MapMeshFlag Flag = MapMeshFlag.None)
    {
        var i = map.cellIndices.CellToIndex(c);
        var num = Grid[i];
        var value = num + added;
        // The result is kept within 0 to cap. For example, 8 + 5 with cap 10 stores 10, and 3 - 5
        // stores 0. If the clamp leaves the value unchanged, nothing is marked dirty.
        value = Mathf.Clamp(value, 0f, cap);
        Grid[i] = value;
        if (Mathf.Abs(value - num) > 0f)
        {
            if (setdirty)
            {
                Drawer.SetDirty();
            }
            if (regen)
            {
                Dirtify(c);
                if (Flag != MapMeshFlag.None)
                {
                    map.mapDrawer.MapMeshDirty(c, Flag);
                }
            }
        }
    }

    /// <summary>
    /// Unlike AddAtCapped, there is no clamp, so values can go negative or grow without limit.
    /// </summary>
    public void AddAt(IntVec3 c, float v, bool regen = true, bool setdirty = true, MapMeshFlag Flag = MapMeshFlag.None)
    {
        var i = map.cellIndices.CellToIndex(c);
        var num = Grid[i];
        var num2 = num + v;
        Grid[i] = num2;
        if (Mathf.Abs(num - num2) > 0f)
        {
            if (setdirty)
            {
                Drawer.SetDirty();
            }
            if (regen)
            {
                Dirtify(c);
                if (Flag != MapMeshFlag.None)
                {
                    map.mapDrawer.MapMeshDirty(c, Flag);
                }
            }
        }
    }

    public void SetAt(IntVec3 c, float val, bool regen = true, bool setdirty = true, MapMeshFlag Flag = MapMeshFlag.None)
    {
        var i = map.cellIndices.CellToIndex(c);
        // An exact float comparison. Writing the same value returns early without marking anything
        // dirty.
        if (Grid[i] == val)
        {
            return;
        }

        Grid[i] = val;
        if (setdirty)
        {
            Drawer.SetDirty();
        }
        if (regen)
        {
            Dirtify(c);
            if (Flag != MapMeshFlag.None)
            {
                map.mapDrawer.MapMeshDirty(c, Flag);
            }
        }
    }
}
