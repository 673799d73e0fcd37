/*
 * Tints fertile cells whose value in the hygiene Fertilizer grid is above zero, using a
 * tilled-soil texture over terrain-level geometry. Regenerate samples a 0 or 1 value for each cell
 * and its eight neighbours and averages them into nine vertex colours, so the tint fades at patch
 * edges. The submesh is turned off when nothing is visible. The layer shows only while the snow
 * debug view is on and LiteMode is off.
 */
using Verse;
using UnityEngine;

namespace RenlaLix
{
    [StaticConstructorOnStartup]
    public class SectionLayer_FertilizerGrid : SectionLayer
    {
        /// <summary>
        /// Taken once, at construction, from the map's hygiene component.
        /// </summary>
        public GridLayer grid;

        /// <summary>
        /// The vertex colour runs between fully clear and white at alpha 130.
        /// </summary>
        public Color32 ColorClear = new Color32(255, 255, 255, 0);
        public Color32 ColorWhite = new Color32(255, 255, 255, 130);

        /// <summary>
        /// A copy of the snow material with its texture swapped for tilled soil.
        /// </summary>
        public Material Sewage = new Material(MatBases.Snow);
        /// <summary>
        /// Scratch values for one cell; they are appended to the colour list in this order, nine
        /// per cell, so they line up with the vertices of the base geometry.
        /// </summary>
        public float[] vertDepth = new float[9];

        public SectionLayer_FertilizerGrid(Section section) : base(section)
        {
            relevantChangeTypes = MapMeshFlag.Terrain;

            Sewage.mainTexture = GraphicsCache.tilledSoilDryTex;
            grid = DubUtils.Hygiene(base.Map).Fertilizer;
        }

        public override bool Visible => !Settings.LiteMode && DebugViewSettings.drawSnow;

        private UnityEngine.Color32 IrrigationDepthColor(float snowDepth)
        {
            return UnityEngine.Color32.Lerp(ColorClear, ColorWhite, snowDepth);
        }

        private bool Filled(int index)
        {
            var edifice = base.Map.edificeGrid[index];
            return edifice != null && edifice.def.Fillage == FillCategory.Full;
        }

        public float Pork(bool fertile, int c)
        {
            // Returns 1 only when the settings option is on, the cell is fertile and its grid
            // value is positive; otherwise it returns 0.
            if (RenlaLixMod.Settings.FertilizerVisible && fertile && this.grid.Grid[c] > 0f)
            {
                return 1f;
            }
            return 0f;
        }

        public override void Regenerate()
        {
            var terrainSetFertilizerSubmesh = GetSubMesh(Sewage);

            // No vertades? Generate they must be :)
            if (terrainSetFertilizerSubmesh.mesh.vertexCount == 0)
                SectionLayerGeometryMaker_Solid.MakeBaseGeometry(section, terrainSetFertilizerSubmesh, AltitudeLayer.Terrain);

            // The old colours are cleared so that the list holds exactly one entry per vertex.
            terrainSetFertilizerSubmesh.Clear(MeshParts.Colors);


            var cellRect = section.CellRect;
            // Highest valid index on each axis, used to stop neighbour reads from leaving the map.
            int mapSizeZ = base.Map.Size.z - 1;
            int mapSizeX = base.Map.Size.x - 1;
            terrainSetFertilizerSubmesh.colors = new System.Collections.Generic.List<Color32>(terrainSetFertilizerSubmesh.mesh.vertexCount);
            bool foundDepth = false;
            var cellIndices = base.Map.cellIndices;
            // Loop through the verts
            for (int x = cellRect.minX; x <= cellRect.maxX; x++)
            {
                for (int z = cellRect.minZ; z <= cellRect.maxZ; z++)
                {
                    // Fertile patch: terrain has fertility
                    TerrainDef terrain = Map.terrainGrid.TerrainAt(cellIndices.CellToIndex(x, z));
                    bool fertile = terrain?.fertility > 0f;
                    // Neighbour samples reuse this cell's fertile flag and read only the
                    // neighbour's grid value.
                    float num = this.Pork(fertile, cellIndices.CellToIndex(x, z));
                    // Where a neighbour would fall off the map, the cell's own value is used
                    // instead.
                    float num2 = z <= 0 ? num : this.Pork(fertile, cellIndices.CellToIndex(x, z - 1));
                    float num3 = z <= 0 || x <= 0 ? num : this.Pork(fertile, cellIndices.CellToIndex(x - 1, z - 1));
                    float num4 = x <= 0 ? num : this.Pork(fertile, cellIndices.CellToIndex(x - 1, z));
                    float num5 = z >= mapSizeZ || x <= 0 ? num : this.Pork(fertile, cellIndices.CellToIndex(x - 1, z + 1));
                    float num6 = z >= mapSizeZ ? num : this.Pork(fertile, cellIndices.CellToIndex(x, z + 1));
                    float num7 = z >= mapSizeZ || x >= mapSizeX ? num : this.Pork(fertile, cellIndices.CellToIndex(x + 1, z + 1));
                    float num8 = x >= mapSizeX ? num : this.Pork(fertile, cellIndices.CellToIndex(x + 1, z));
                    float num9 = z <= 0 || x >= mapSizeX ? num : this.Pork(fertile, cellIndices.CellToIndex(x + 1, z - 1));
                    // Corners average four samples, edge midpoints average two, and the centre
                    // keeps its own. A lit cell with only dark neighbours gets 0.25 at the
                    // corners, 0.5 at the edges and 1 in the middle.
                    this.vertDepth[0] = (num2 + num3 + num4 + num) / 4f;
                    this.vertDepth[1] = (num4 + num) / 2f;
                    this.vertDepth[2] = (num4 + num5 + num6 + num) / 4f;
                    this.vertDepth[3] = (num6 + num) / 2f;
                    this.vertDepth[4] = (num6 + num7 + num8 + num) / 4f;
                    this.vertDepth[5] = (num8 + num) / 2f;
                    this.vertDepth[6] = (num8 + num9 + num2 + num) / 4f;
                    this.vertDepth[7] = (num2 + num) / 2f;
                    this.vertDepth[8] = num;
                    // Check for visible depths and colour the verts
                    for (int i = 0; i < 9; i++)
                    {
                        // Any vertex above 0.01 counts as visible.
                        if (this.vertDepth[i] > 0.01f)
                        {
                            foundDepth = true;
                        }

                        terrainSetFertilizerSubmesh.colors.Add(IrrigationDepthColor(this.vertDepth[i]));
                    }
                }
            }
            if (foundDepth)
            {
                terrainSetFertilizerSubmesh.disabled = false;
                terrainSetFertilizerSubmesh.FinalizeMesh(MeshParts.Colors);
                return;
            }
            // With no visible vertex the mesh is left unfinalized and disabled, so nothing is
            // drawn.
            terrainSetFertilizerSubmesh.disabled = true;
        }
    }
}
