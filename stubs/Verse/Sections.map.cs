// Stand-in for the game host (Verse): only what this program calls. Meshes are kept as data and never drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    public partial class MapDrawer
    {
        public const int SectionSize = 17;
        public Section[,] sectionsInt;
        public Section[,] sections => sectionsInt ??= MakeSections();
        public IntVec2 SectionCount => new IntVec2((map.Size.x + SectionSize - 1) / SectionSize, (map.Size.z + SectionSize - 1) / SectionSize);
        public IntVec2 SectionCoordsAt(IntVec3 loc) => new IntVec2(loc.x / SectionSize, loc.z / SectionSize);
        /// <summary>
        /// This covers every section. In the game, only the sections inside the camera's current
        /// view are drawn.
        /// </summary>
        public CellRect VisibleSections => new CellRect(0, 0, SectionCount.x, SectionCount.z);
        Section[,] MakeSections()
        {
            var s = new Section[SectionCount.x, SectionCount.z];
            for (int x = 0; x < SectionCount.x; x++) for (int z = 0; z < SectionCount.z; z++) s[x, z] = new Section(new IntVec3(x, 0, z), map);
            return s;
        }
        /// <summary>
        /// This stub pools the change flags for the whole map, and every section regenerates its
        /// matching layers. The game records which section each change falls in and regenerates
        /// only the dirty sections, visible ones first.
        /// </summary>
        public void MapMeshDrawerUpdate_First()
        {
            MapMeshFlag dirty = changes.Aggregate(MapMeshFlag.None, (a, b) => a | b);
            changes.Clear();
            if (dirty != MapMeshFlag.None) foreach (Section s in sections) s.RegenerateLayers(dirty);
        }
        public void RegenerateEverythingNow() { foreach (Section s in sections) s.RegenerateAllLayers(); }
        public void DrawMapMesh() { foreach (IntVec3 c in VisibleSections) sections[c.x, c.z].DrawSection(false); }
    }

    public partial class Section
    {
        public IntVec3 botLeft;
        public Map map;
        public List<SectionLayer> layers = new List<SectionLayer>();
        public Section(IntVec3 sectionCoords, Map map)
        {
            botLeft = sectionCoords * MapDrawer.SectionSize;
            this.map = map;
            foreach (Type t in GenTypes.AllSubclassesNonAbstract(typeof(SectionLayer)))
                if (t.GetConstructor(new[] { typeof(Section) }) != null) layers.Add((SectionLayer)Activator.CreateInstance(t, this));
        }
        public CellRect CellRect => new CellRect(botLeft.x, botLeft.z, MapDrawer.SectionSize, MapDrawer.SectionSize).ClipInsideMap(map);
        public SectionLayer GetLayer(Type type) => layers.FirstOrDefault(l => l.GetType() == type);
        public void RegenerateAllLayers() { foreach (SectionLayer l in layers) l.Regenerate(); }
        public void RegenerateLayers(MapMeshFlag changeType) { foreach (SectionLayer l in layers) if ((l.relevantChangeTypes & changeType) != 0) l.Regenerate(); }
        public void DrawSection(bool drawSunShadowsOnly) { foreach (SectionLayer l in layers) if (l.Visible) l.DrawLayer(); }
    }

    public partial class SectionLayer
    {
        public Section section;
        public MapMeshFlag relevantChangeTypes;
        public List<LayerSubMesh> subMeshes = new List<LayerSubMesh>();
        public SectionLayer(Section section) { this.section = section; Map = section.map; }
        public virtual bool Visible => true;
        public virtual void Regenerate() { }
        public virtual void DrawLayer() { }
        public LayerSubMesh GetSubMesh(Material material)
        {
            LayerSubMesh sm = subMeshes.FirstOrDefault(m => m.material == material);
            if (sm == null) subMeshes.Add(sm = new LayerSubMesh(new Mesh(), material));
            return sm;
        }
        public void FinalizeMesh(MeshParts tags) { foreach (LayerSubMesh m in subMeshes) if (m.verts.Count > 0) m.FinalizeMesh(tags); }
        public void ClearSubMeshes(MeshParts parts) { foreach (LayerSubMesh m in subMeshes) m.Clear(parts); }
    }

    public partial class SectionLayer_Things : SectionLayer
    {
        public bool requireAddToMapMesh;
        public SectionLayer_Things(Section section) : base(section) { relevantChangeTypes = MapMeshFlag.Things | MapMeshFlag.Buildings; }
        public override void Regenerate()
        {
            ClearSubMeshes(MeshParts.All);
            foreach (Thing t in section.CellRect.Cells.SelectMany(c => section.map.thingGrid.ThingsListAt(c)).Distinct().Where(t => section.CellRect.Contains(t.Position)).ToList()) TakePrintFrom(t);
            FinalizeMesh(MeshParts.All);
        }
        public virtual void TakePrintFrom(Thing t) => t.Print(this);
    }

    public partial class SectionLayer_LightingOverlay : SectionLayer
    {
        public bool[] skyCells;
        public SectionLayer_LightingOverlay(Section section) : base(section) { relevantChangeTypes = MapMeshFlag.GroundGlow | MapMeshFlag.Roofs; }
        public override void Regenerate()
        {
            CellRect rect = section.CellRect;
            skyCells = rect.Cells.Select(c => Map.roofGrid.roofGrid[Map.cellIndices.CellToIndex(c)] == null).ToArray();
            LayerSubMesh sm = GetSubMesh(MatBases.LightOverlay);
            sm.Clear(MeshParts.All);
            SectionLayerGeometryMaker_Solid.MakeBaseGeometry(section, sm, AltitudeLayer.LightingOverlay);
            foreach (IntVec3 c in rect.Cells) { float g = Map.glowGrid.GameGlowAt(c); for (int i = 0; i < 9; i++) sm.colors.Add(new Color(g, g, g, 1f)); }
            sm.FinalizeMesh(MeshParts.All);
        }
    }

    public enum AltitudeLayer { Terrain, Floor, Building, Item, Pawn, MoteOverhead, LightingOverlay, MetaOverlays, FogOfWar }

    [Flags]
    public enum MeshParts { None = 0, Verts = 1, Tris = 2, Colors = 4, UVs1 = 8, All = 15 }

    public partial class LayerSubMesh
    {
        public bool finalized, disabled;
        public Material material;
        public Mesh mesh;
        public List<Vector3> verts = new List<Vector3>();
        public List<int> tris = new List<int>();
        public List<Color32> colors = new List<Color32>();
        public List<Vector3> uvs = new List<Vector3>();
        public LayerSubMesh(Mesh mesh, Material material) { this.mesh = mesh; this.material = material; }
        public void Clear(MeshParts parts)
        {
            if ((parts & MeshParts.Verts) != 0) verts.Clear();
            if ((parts & MeshParts.Tris) != 0) tris.Clear();
            if ((parts & MeshParts.Colors) != 0) colors.Clear();
            if ((parts & MeshParts.UVs1) != 0) uvs.Clear();
            finalized = false;
        }
        /// <summary>
        /// Only vertices and triangles are copied onto the mesh, so the Colors and UVs1 flags have
        /// no effect here. The game's version also applies the colour and UV lists.
        /// </summary>
        public void FinalizeMesh(MeshParts parts)
        {
            if ((parts & MeshParts.Verts) != 0) mesh.vertices = verts.ToArray();
            if ((parts & MeshParts.Tris) != 0) mesh.triangles = tris.ToArray();
            finalized = true;
        }
    }

    public static partial class SectionLayerGeometryMaker_Solid
    {
        public static void MakeBaseGeometry(Section section, LayerSubMesh sm, AltitudeLayer altitudeLayer)
        {
            float y = (float)altitudeLayer * 0.03846154f;
            CellRect rect = section.CellRect;
            for (int x = rect.minX; x <= rect.maxX; x++)
                for (int z = rect.minZ; z <= rect.maxZ; z++)
                {
                    int b = sm.verts.Count;
                    sm.verts.Add(new Vector3(x, y, z)); sm.verts.Add(new Vector3(x, y, z + 0.5f)); sm.verts.Add(new Vector3(x, y, z + 1));
                    sm.verts.Add(new Vector3(x + 0.5f, y, z + 1)); sm.verts.Add(new Vector3(x + 1, y, z + 1)); sm.verts.Add(new Vector3(x + 1, y, z + 0.5f));
                    sm.verts.Add(new Vector3(x + 1, y, z)); sm.verts.Add(new Vector3(x + 0.5f, y, z)); sm.verts.Add(new Vector3(x + 0.5f, y, z + 0.5f));
                    for (int i = 0; i < 8; i++) sm.tris.AddRange(new[] { b + i, b + (i + 1) % 8, b + 8 });
                }
            sm.FinalizeMesh(MeshParts.Verts | MeshParts.Tris);
        }
    }

    public static partial class Printer_Plane
    {
        public static void PrintPlane(SectionLayer layer, Vector3 center, Vector2 size, Material mat, float rot = 0f, bool flipUv = false, Vector2[] uvs = null, Color32[] colors = null, float topVerticesAltitudeBias = 0.01f, float uvzPayload = 0f)
        {
            LayerSubMesh sm = layer.GetSubMesh(mat);
            int b = sm.verts.Count;
            float hx = size.x / 2f, hz = size.y / 2f;
            sm.verts.Add(new Vector3(center.x - hx, center.y, center.z - hz)); sm.verts.Add(new Vector3(center.x - hx, center.y + topVerticesAltitudeBias, center.z + hz));
            sm.verts.Add(new Vector3(center.x + hx, center.y + topVerticesAltitudeBias, center.z + hz)); sm.verts.Add(new Vector3(center.x + hx, center.y, center.z - hz));
            for (int i = 0; i < 4; i++) sm.colors.Add(colors != null ? colors[i] : new Color32(255, 255, 255, 255));
            sm.tris.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
        }
    }

    public interface ICellBoolGiver
    {
        Color Color { get; }
        bool GetCellBool(int index);
        Color GetCellExtraColor(int index);
    }

    public partial class CellBoolDrawer
    {
        public ICellBoolGiver giver;
        public int mapSizeX, mapSizeZ;
        public bool wantDraw, dirty = true;
        public float opacity;
        public List<int> drawnCells = new List<int>();
        public CellBoolDrawer(ICellBoolGiver giver, int mapSizeX, int mapSizeZ, float opacity = 0.33f) { this.giver = giver; this.mapSizeX = mapSizeX; this.mapSizeZ = mapSizeZ; this.opacity = opacity; }
        public void MarkForDraw() => wantDraw = true;
        public void SetDirty() => dirty = true;
        public void CellBoolDrawerUpdate()
        {
            if (wantDraw && dirty) { drawnCells = Enumerable.Range(0, mapSizeX * mapSizeZ).Where(giver.GetCellBool).ToList(); dirty = false; }
            wantDraw = false;
        }
    }

    public static partial class MatBases
    {
        public static readonly Material Snow = new Material(), LightOverlay = new Material();
    }
}
