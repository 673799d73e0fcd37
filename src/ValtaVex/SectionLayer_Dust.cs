/*
 * Draws the map's dust as a translucent textured overlay on the terrain, one section at a time.
 * Dust amounts come from the MapComp_Dust grid, divided by 100 in Pork, and become per-vertex
 * alpha so dust fades smoothly between cells. Rebuilds use the same mesh-dirty flag as snow, and
 * visibility follows the snow debug toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace ValtaVex;

[StaticConstructorOnStartup]
public class SectionLayer_Dust : SectionLayer
{
    public GridLayer grid;
    public Material Sewage = new(MatBases.Snow);

    // ReSharper disable once InconsistentNaming
    public Texture2D MarsDustTex = ContentFinder<Texture2D>.Get("Terrain/MarsDust");
    public SnowGrid snow;
    public float[] vertDepth = new float[9];

    public SectionLayer_Dust(Section section) : base(section)
    {
        // With this flag, the section rebuilds whenever the map marks snow meshes dirty.
        relevantChangeTypes = MapMeshFlag.Snow;
        Sewage.mainTexture = MarsDustTex;
        grid = Map.GetComponent<MapComp_Dust>().DustGrid;
        snow = Map.snowGrid;
    }

    public override bool Visible => DebugViewSettings.drawSnow;

    public float Pork(int index)
    {
        return grid.Grid[index] / 100f;
    }

    public override void Regenerate()
    {
        var subMesh = GetSubMesh(Sewage);
        // The nine-vertex-per-cell base geometry is built only once; later regenerations only
        // replace the vertex colours.
        if (subMesh.mesh.vertexCount == 0)
            SectionLayerGeometryMaker_Solid.MakeBaseGeometry(section, subMesh, AltitudeLayer.Terrain);

        subMesh.Clear(MeshParts.Colors);
        var cellRect = section.CellRect;
        var num = Map.Size.z - 1;
        var num2 = Map.Size.x - 1;
        subMesh.colors = new List<Color32>(subMesh.mesh.vertexCount);
        var flag = false;
        var cellIndices = Map.cellIndices;
        // Each cell reads its eight neighbours. At the map edge a missing neighbour takes the
        // cell's own value, so no index outside the map is read and edges do not fade to zero.
        for (var i = cellRect.minX; i <= cellRect.maxX; i++)
        {
            for (var j = cellRect.minZ; j <= cellRect.maxZ; j++)
            {
                var num3 = Pork(cellIndices.CellToIndex(i, j));
                var index = cellIndices.CellToIndex(i, j - 1);
                var num4 = j <= 0 ? num3 : Pork(index);
                index = cellIndices.CellToIndex(i - 1, j - 1);
                var num5 = j <= 0 || i <= 0 ? num3 : Pork(index);
                index = cellIndices.CellToIndex(i - 1, j);
                var num6 = i <= 0 ? num3 : Pork(index);
                index = cellIndices.CellToIndex(i - 1, j + 1);
                var num7 = j >= num || i <= 0 ? num3 : Pork(index);
                index = cellIndices.CellToIndex(i, j + 1);
                var num8 = j >= num ? num3 : Pork(index);
                index = cellIndices.CellToIndex(i + 1, j + 1);
                var num9 = j >= num || i >= num2 ? num3 : Pork(index);
                index = cellIndices.CellToIndex(i + 1, j);
                var num10 = i >= num2 ? num3 : Pork(index);
                index = cellIndices.CellToIndex(i + 1, j - 1);
                var num11 = j <= 0 || i >= num2 ? num3 : Pork(index);
                // Corners average four cells and edge midpoints average two, and vertex 8 is the
                // cell centre. Example: a cell at 0.5 with a west neighbour at 1.0 gives
                // vertDepth[1] = 0.75, which is alpha 191.
                vertDepth[0] = (num4 + num5 + num6 + num3) / 4f;
                vertDepth[1] = (num6 + num3) / 2f;
                vertDepth[2] = (num6 + num7 + num8 + num3) / 4f;
                vertDepth[3] = (num8 + num3) / 2f;
                vertDepth[4] = (num8 + num9 + num10 + num3) / 4f;
                vertDepth[5] = (num10 + num3) / 2f;
                vertDepth[6] = (num10 + num11 + num4 + num3) / 4f;
                vertDepth[7] = (num4 + num3) / 2f;
                vertDepth[8] = num3;
                for (var k = 0; k < 9; k++)
                {
                    // A vertex above 0.01 marks the section as showing dust; a section where no
                    // vertex does is disabled and draws nothing.
                    if (vertDepth[k] > 0.01f) flag = true;
                    subMesh.colors.Add(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue,
                        (byte)(255f * vertDepth[k])));
                }
            }
        }

        if (flag)
        {
            subMesh.disabled = false;
            subMesh.FinalizeMesh(MeshParts.Colors);
            return;
        }

        subMesh.disabled = true;
    }
}
