// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public partial struct IntVec2
    {
        public int x, z;
        public IntVec2(int x, int z) { this.x = x; this.z = z; }
        public static IntVec2 One => new IntVec2(1, 1);
        public static IntVec2 Zero => new IntVec2(0, 0);
        public int Area => x * z;
        public static bool operator ==(IntVec2 a, IntVec2 b) => a.x == b.x && a.z == b.z;
        public static bool operator !=(IntVec2 a, IntVec2 b) => !(a == b);
        public override bool Equals(object o) => o is IntVec2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, z);
    }

    public partial struct IntVec3 : IEquatable<IntVec3>
    {
        public int x, y, z;
        public IntVec3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public IntVec3(Vector3 v) { x = (int)Math.Floor(v.x); y = 0; z = (int)Math.Floor(v.z); }
        public static IntVec3 Zero => new IntVec3(0, 0, 0);
        public static IntVec3 Invalid => new IntVec3(-1000, -1000, -1000);
        public static IntVec3 North => new IntVec3(0, 0, 1);
        public static IntVec3 South => new IntVec3(0, 0, -1);
        public static IntVec3 East => new IntVec3(1, 0, 0);
        public static IntVec3 West => new IntVec3(-1, 0, 0);
        public bool IsValid => y >= 0;
        public int LengthHorizontalSquared => x * x + z * z;
        public float LengthHorizontal => (float)Math.Sqrt(LengthHorizontalSquared);
        public Vector3 ToVector3() => new Vector3(x, y, z);
        public Vector3 ToVector3Shifted() => new Vector3(x + 0.5f, y, z + 0.5f);
        public static IntVec3 operator +(IntVec3 a, IntVec3 b) => new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static IntVec3 operator -(IntVec3 a, IntVec3 b) => new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static IntVec3 operator *(IntVec3 a, int i) => new IntVec3(a.x * i, a.y * i, a.z * i);
        public static bool operator ==(IntVec3 a, IntVec3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(IntVec3 a, IntVec3 b) => !(a == b);
        public bool Equals(IntVec3 o) => this == o;
        public override bool Equals(object o) => o is IntVec3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public int UniqueHashCode() => x * 10000 + z;
        public bool InBounds(Map map) => x >= 0 && z >= 0 && x < map.Size.x && z < map.Size.z;
        public float DistanceTo(IntVec3 b) => (this - b).LengthHorizontal;
        public int DistanceToSquared(IntVec3 b) => (this - b).LengthHorizontalSquared;
        public bool AdjacentTo8WayOrInside(IntVec3 o) => Math.Abs(x - o.x) <= 1 && Math.Abs(z - o.z) <= 1;
        public bool AdjacentToCardinal(IntVec3 o) => Math.Abs(x - o.x) + Math.Abs(z - o.z) == 1;
        public IntVec3 RotatedBy(Rot4 rot)
        {
            switch (rot.AsInt)
            {
                case 1: return new IntVec3(z, y, -x);
                case 2: return new IntVec3(-x, y, -z);
                case 3: return new IntVec3(-z, y, x);
                default: return this;
            }
        }
        public static IntVec3 FromString(string s) { var p = s.Trim('(', ')').Split(','); return new IntVec3(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2])); }
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    public partial struct Rot4 : IEquatable<Rot4>
    {
        byte rotInt;
        public Rot4(int rot) { rotInt = (byte)(((rot % 4) + 4) % 4); }
        public static Rot4 North => new Rot4(0);
        public static Rot4 East => new Rot4(1);
        public static Rot4 South => new Rot4(2);
        public static Rot4 West => new Rot4(3);
        public static Rot4 Invalid => new Rot4 { rotInt = 200 };
        public int AsInt { get => rotInt; set => rotInt = (byte)(((value % 4) + 4) % 4); }
        public bool IsValid => rotInt < 4;
        public bool IsHorizontal => rotInt == 1 || rotInt == 3;
        public float AsAngle => rotInt * 90f;
        public Quaternion AsQuat => Quaternion.AngleAxis(AsAngle, Vector3.up);
        public Rot4 Opposite => new Rot4(rotInt + 2);
        public IntVec3 FacingCell => rotInt switch { 0 => IntVec3.North, 1 => IntVec3.East, 2 => IntVec3.South, _ => IntVec3.West };
        public Vector3 FacingSign => FacingCell.ToVector3();
        /// <summary>
        /// Every direction other than Clockwise, including None and Opposite, turns one step
        /// counterclockwise here; the game leaves the rotation unchanged for None.
        /// </summary>
        public void Rotate(RotationDirection dir) => AsInt = rotInt + (dir == RotationDirection.Clockwise ? 1 : -1);
        public static bool operator ==(Rot4 a, Rot4 b) => a.rotInt == b.rotInt;
        public static bool operator !=(Rot4 a, Rot4 b) => a.rotInt != b.rotInt;
        public bool Equals(Rot4 o) => this == o;
        public override bool Equals(object o) => o is Rot4 r && r == this;
        public override int GetHashCode() => rotInt;
        public override string ToString() => rotInt.ToString();
    }

    public enum RotationDirection { None, Clockwise, Counterclockwise, Opposite }

    public partial struct CellRect : IEquatable<CellRect>
    {
        public int minX, maxX, minZ, maxZ;
        public CellRect(int minX, int minZ, int width, int height) { this.minX = minX; this.minZ = minZ; maxX = minX + width - 1; maxZ = minZ + height - 1; }
        public static CellRect Empty => new CellRect(0, 0, 0, 0);
        public int Width => maxX - minX + 1;
        public int Height => maxZ - minZ + 1;
        public int Area => Width * Height;
        public IntVec3 CenterCell => new IntVec3(minX + Width / 2, 0, minZ + Height / 2);
        public IntVec3 Min => new IntVec3(minX, 0, minZ);
        public IntVec3 Max => new IntVec3(maxX, 0, maxZ);
        public static CellRect CenteredOn(IntVec3 c, int radius) => new CellRect(c.x - radius, c.z - radius, radius * 2 + 1, radius * 2 + 1);
        public static CellRect SingleCell(IntVec3 c) => new CellRect(c.x, c.z, 1, 1);
        public static CellRect FromLimits(int minX, int minZ, int maxX, int maxZ) => new CellRect(Math.Min(minX, maxX), Math.Min(minZ, maxZ), Math.Abs(maxX - minX) + 1, Math.Abs(maxZ - minZ) + 1);
        public bool Contains(IntVec3 c) => c.x >= minX && c.x <= maxX && c.z >= minZ && c.z <= maxZ;
        public CellRect ExpandedBy(int d) => new CellRect(minX - d, minZ - d, Width + 2 * d, Height + 2 * d);
        public CellRect ContractedBy(int d) => ExpandedBy(-d);
        public IntVec3 ClosestCellTo(IntVec3 c) => new IntVec3(Math.Clamp(c.x, minX, maxX), 0, Math.Clamp(c.z, minZ, maxZ));
        /// <summary>
        /// A rect lying wholly outside the map comes back non-empty here, because FromLimits swaps
        /// crossed limits; the game clamps each field and leaves such a rect with max below min.
        /// </summary>
        public CellRect ClipInsideMap(Map map) => FromLimits(Math.Max(minX, 0), Math.Max(minZ, 0), Math.Min(maxX, map.Size.x - 1), Math.Min(maxZ, map.Size.z - 1));
        public bool InBounds(Map map) => minX >= 0 && minZ >= 0 && maxX < map.Size.x && maxZ < map.Size.z;
        public IEnumerable<IntVec3> Cells { get { for (int z = minZ; z <= maxZ; z++) for (int x = minX; x <= maxX; x++) yield return new IntVec3(x, 0, z); } }
        /// <summary>
        /// Yields the border in row order by scanning every cell; the game's EdgeCells walks round
        /// the perimeter instead.
        /// </summary>
        public IEnumerable<IntVec3> EdgeCells { get { foreach (IntVec3 c in Cells) if (c.x == minX || c.x == maxX || c.z == minZ || c.z == maxZ) yield return c; } }
        public IEnumerable<IntVec3> AdjacentCells { get { foreach (IntVec3 c in ExpandedBy(1).EdgeCells) yield return c; } }
        public IEnumerator<IntVec3> GetEnumerator() => Cells.GetEnumerator();
        public static bool operator ==(CellRect a, CellRect b) => a.minX == b.minX && a.maxX == b.maxX && a.minZ == b.minZ && a.maxZ == b.maxZ;
        public static bool operator !=(CellRect a, CellRect b) => !(a == b);
        public bool Equals(CellRect o) => this == o;
        public override bool Equals(object o) => o is CellRect r && r == this;
        public override int GetHashCode() => HashCode.Combine(minX, maxX, minZ, maxZ);
    }

    public partial class CellIndices
    {
        public int mapSizeX, mapSizeZ;
        public CellIndices(Map map) { mapSizeX = map.Size.x; mapSizeZ = map.Size.z; }
        public int NumGridCells => mapSizeX * mapSizeZ;
        public int CellToIndex(IntVec3 c) => c.z * mapSizeX + c.x;
        public int CellToIndex(int x, int z) => z * mapSizeX + x;
        public IntVec3 IndexToCell(int i) => new IntVec3(i % mapSizeX, 0, i / mapSizeX);
    }

    public static partial class GenAdj
    {
        public static readonly IntVec3[] CardinalDirections = { IntVec3.North, IntVec3.East, IntVec3.South, IntVec3.West };
        public static readonly IntVec3[] AdjacentCells = { IntVec3.North, IntVec3.East, IntVec3.South, IntVec3.West, new IntVec3(1, 0, 1), new IntVec3(1, 0, -1), new IntVec3(-1, 0, -1), new IntVec3(-1, 0, 1) };
        public static readonly IntVec3[] AdjacentCellsAndInside = { IntVec3.North, IntVec3.East, IntVec3.South, IntVec3.West, new IntVec3(1, 0, 1), new IntVec3(1, 0, -1), new IntVec3(-1, 0, -1), new IntVec3(-1, 0, 1), IntVec3.Zero };
        public static CellRect OccupiedRect(this Thing t) => OccupiedRect(t.Position, t.Rotation, t.def.size);
        public static IEnumerable<IntVec3> CellsAdjacentCardinal(this Thing t)
        {
            CellRect r = t.OccupiedRect();
            foreach (IntVec3 c in r.ExpandedBy(1).EdgeCells)
                if ((c.x >= r.minX && c.x <= r.maxX) || (c.z >= r.minZ && c.z <= r.maxZ)) yield return c;
        }
        public static CellRect OccupiedRect(this IntVec3 center, Rot4 rot, IntVec2 size)
        {
            // Only swaps width and depth for East and West. The game also shifts the center by one
            // cell for even sizes under some rotations, so even-sized things can cover other cells
            // here.
            int w = rot.IsHorizontal ? size.z : size.x, h = rot.IsHorizontal ? size.x : size.z;
            return new CellRect(center.x - (w - 1) / 2, center.z - (h - 1) / 2, w, h);
        }
    }
}
