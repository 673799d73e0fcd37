/*
 * Stores one float per map cell and shows it as a tinted cell overlay while other code reads and
 * edits it. Writers either change a single cell or stamp a linear falloff around a centre cell.
 * Single-cell writes can mark the overlay dirty and set a flag on the map-drawer section that
 * holds the cell. RefreshSections later turns each flag into one regeneration of a chosen section
 * layer and clears the flag. When saved, values are stored as 16-bit integers scaled over 0 to
 * 100.
 */
using System;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class GridLayer : ICellBoolGiver, IExposable
    {
        public CellBoolDrawer Drawer;
        /// <summary>
        /// One flag per map-drawer section, sized from the section count at construction; Dirtify
        /// sets a flag and RefreshSections clears it.
        /// </summary>
        public bool[,] DirtyFlags;

        /// <summary>
        /// Indexed by the map's cell index, so its length equals the map's cell count; a cell is
        /// drawn only when its value is above 0.
        /// </summary>
        public float[] Grid;

        //grid colour2 set automatically
        public Color GridColour;

        public Color GridColourClear;

        /// <summary>
        /// Value at which the tint reaches full GridColour; e.g. with 100, a cell holding 25 is
        /// drawn a quarter of the way from the clear colour.
        /// </summary>
        public float GridLimit = 100;

        public Map map;

        public GridLayer(Map map, Color col)
        {
            GridColour = col;
            GridColourClear = col;
            // Same RGB with zero alpha, so the lerp in GetCellExtraColor fades only the opacity.
            GridColourClear.a = 0f;
            this.map = map;
            Grid = new float[map.cellIndices.NumGridCells];
            Drawer = new CellBoolDrawer(this, map.Size.x, map.Size.z);
            DirtyFlags = new bool[map.mapDrawer.SectionCount.x, map.mapDrawer.SectionCount.z];
        }

        /// <summary>
        /// Base colour for the cell drawer; the per-cell tint comes from GetCellExtraColor.
        /// </summary>
        public Color Color => Color.white;

        public bool GetCellBool(int index)
        {
            return Grid[index] > 0f;
        }

        public Color GetCellExtraColor(int index)
        {
            var c = map.cellIndices.IndexToCell(index);
            // Clamped to 0..1, so values above GridLimit draw at full colour.
            var LerpFert = GenMath.LerpDoubleClamped(0, GridLimit, 0, 1, Grid[index]);
            return Color.Lerp(GridColourClear, GridColour, LerpFert);
        }

        public void ExposeData()
        {
            // Each cell is written through CompoundFloatToShort, and on load is decoded straight
            // back into Grid by cell index.
            MapExposeUtility.ExposeUshort(map, c => CompoundFloatToShort(ValueAtFloat(c)), (c, val) => Grid[map.cellIndices.CellToIndex(c)] = compoundShortToFloat(val), "Grid");
        }

        private static ushort CompoundFloatToShort(float depth)

        {
            // Maps 0..100 onto 0..65535, a step of about 0.0015; e.g. 25 gives 16383.75, rounded
            // to 16384, which decodes back to about 25.0004.
            int roundToInt = Mathf.RoundToInt(((depth / 100) * 65535));
            return (ushort)roundToInt;
        }

        private static float compoundShortToFloat(ushort depth)
        {
            float Result = (((float)depth) / 65535) * 100;
            return Result;
        }
    

public void AddRadial(IntVec3 center, Map map, float radius, float depth, MapMeshFlag flag)
        {
            int num = GenRadial.NumCellsInRadius(radius);
            for (int i = 0; i < num; i++)
            {
                IntVec3 c = center + GenRadial.RadialPattern[i];
                int index = map.cellIndices.CellToIndex(c);
                if (GenGrid.InBounds(c, map))
                {
                    float lengthHorizontal = (center - c).LengthHorizontal;
                    // Linear falloff from 1 at the centre to 0 at the radius; e.g. radius 4 and
                    // depth 10 give 5 to a cell 2 away.
                    float result = (1f - (lengthHorizontal / radius));
                    // Only raises cells, so overlapping stamps keep the highest value rather than
                    // summing.
                    if (Grid[index] < (result * depth))
                    {
                        Grid[index] = result * depth;
                        map.mapDrawer.MapMeshDirty(c, flag);
                    }
                }
            }
        }

        public void RemoveRadial(IntVec3 center, Map map, float radius, float depth, MapMeshFlag flag)
        {
            int num = GenRadial.NumCellsInRadius(radius);
            for (int i = 0; i < num; i++)
            {
                IntVec3 c = center + GenRadial.RadialPattern[i];
                int index = map.cellIndices.CellToIndex(c);
                if (GenGrid.InBounds(c, map))
                {
                    float lengthHorizontal = (center - c).LengthHorizontal;
                    // Same falloff as AddRadial but clamped to 0..1; e.g. radius 4 and depth 10
                    // take 5 from a cell 2 away, and the result is then floored at 0.
                    float creep = GenMath.LerpDoubleClamped(0, radius, 1, 0, lengthHorizontal);
                    float remove = depth * creep;
                    Grid[index] -= remove;
                    if (Grid[index] < 0)
                    {
                        Grid[index] = 0;
                    }
                    // Every in-bounds cell is marked dirty, even one that already held 0.
                    map.mapDrawer.MapMeshDirty(c, flag);
                }
            }
        }

        public void MarkForDraw()
        {
            // The drawer is pushed only for the map currently being viewed.
            if (map == Find.CurrentMap)
            {
                Drawer.MarkForDraw();
            }
        }

        public int ValueAt(IntVec3 c)
        {
            // Truncates toward zero, so 3.9 reads as 3.
            return (int)Grid[map.cellIndices.CellToIndex(c)];
        }

        public float ValueAtFloat(IntVec3 c)
        {
            return Grid[map.cellIndices.CellToIndex(c)];
        }

        public void AddAtCapped(IntVec3 c, float added, float cap, bool regen = true, bool setdirty = true, MapMeshFlag Flag = MapMeshFlag.None)
        {
            int num = map.cellIndices.CellToIndex(c);
            float num2 = Grid[num];
            // Keeps the result between 0 and cap; e.g. 8 plus 5 with cap 10 stores 10, and 2 minus
            // 5 stores 0.
            float num3 = Mathf.Clamp(value: (num2 + added), min: (0f), max: (cap));

            Grid[num] = num3;
            // Nothing is marked when the clamp left the value unchanged, e.g. when adding to a
            // cell already at cap.
            if(Mathf.Abs(num3 - num2) > 0)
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

        public void AddAt(IntVec3 c, float v, bool regen = true, bool setdirty = true, MapMeshFlag Flag = MapMeshFlag.None)
        {
            int num = map.cellIndices.CellToIndex(c);
            float num2 = Grid[num];
            // Unlike AddAtCapped, this does not clamp, so the value can go below 0 or above
            // GridLimit.
            float num3 = num2 + v;
            Grid[num] = num3;
            if (Mathf.Abs(num2 - num3) > 0)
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
            int num = map.cellIndices.CellToIndex(c);
            // When the value is unchanged, exact equality skips all dirty marking.
            if (Grid[num] == val)
            {
                return;
            }
            Grid[num] = val;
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

        /// <summary>
        /// If Dirtify flagged section (x, z), clears the flag and regenerates that section's layer
        /// of type t, then returns whether it did so. Edits flagged through Dirtify show up only
        /// when callers walk the sections with this method.
        /// </summary>
        public bool RefreshSections(int x, int z, Type t)
        {
            var refresh = false;

            if (DirtyFlags[x,z])
            {
                DirtyFlags[x, z] = false;
                var s = map.mapDrawer.sections[x, z];
                s.GetLayer(t).Regenerate();
                refresh = true;

            }


            return refresh;
        }

        /// <summary>
        /// Regenerates the layer in every section without reading or clearing DirtyFlags.
        /// </summary>
        public void RegenAllSections(Type layer)
        {
            var s = map.mapDrawer.sections;
            var upper0 = s.GetUpperBound(0);
            var upper1 = s.GetUpperBound(1);
            for (var i = s.GetLowerBound(0); i <= upper0; i++)
            for (var j = s.GetLowerBound(1); j <= upper1; j++)
                s[i, j].GetLayer(layer).Regenerate();
        }

        public void Dirtify(IntVec3 c)
        {
            // Converts the cell to map-drawer section coordinates, which index DirtyFlags.
            var IntVec2 = map.mapDrawer.SectionCoordsAt(c);
            DirtyFlags[IntVec2.x, IntVec2.z] = true;
        }
    }
}
