/*
 * Builds a quick top-down colour preview of a tile's terrain without generating a full map. Reroll
 * sets up a bare Map for the tile and seeds Rand from the world seed and the tile. It runs only
 * the elevation/fertility step, then TerrainFrom picks a TerrainDef for each cell and Blitter
 * turns it into one pixel of the shared MapTexture. Blitter fills the blitz cache lazily with each
 * terrain texture's average colour. Rand state is pushed and popped around the work, and
 * MapGenerator.mapBeingGenerated is set only for its duration.
 */
using RimWorld;
using RimWorld.Planet;
using System.Collections.Generic;
using UnityEngine;
using Verse;
using Verse.Noise;

namespace ValtaVex
{

    /// <summary>
    /// This is a mess, seperated from the mission selector in to its own thing
    /// because it used more internals that most other mods do. But no one should
    /// copy the below. It is bad.
    /// </summary>
    [StaticConstructorOnStartup]
    public class ScreenshotUtil
    {
        /// <summary>
        /// Starts at 255x255 and is resized to the game's map size when the widths differ; RGB24
        /// stores no alpha.
        /// </summary>
        public static Texture2D MapTexture = new Texture2D(255, 255, TextureFormat.RGB24, false);
        public static Color EdificeCol = Color.grey;
        public static Color GroundCol = new ColorInt(7, 8, 13).ToColor;
        public static Color FogCol = new ColorInt(20, 20, 20).ToColor;
        /// <summary>
        /// Holds the averaged colour for each terrain def, filled on first use by Blitter; no code
        /// here removes entries.
        /// </summary>
        public static Dictionary<Def, Color> blitz = new Dictionary<Def, Color>();

        public static void Reroll(int tile)
        {
            // Only the width is compared because the map is square.
            if (MapTexture.width != Current.Game.initData.mapSize)
            {
                MapTexture.Resize(Current.Game.initData.mapSize, Current.Game.initData.mapSize);
                MapTexture.Apply(false);
            }
            // Bracketing with PushState/PopState keeps the seeding below from changing the game's
            // ongoing random sequence.
            Rand.PushState();
            MapParent parent = new MapParent();
            parent.Tile = tile;
            Map map = new Map();
            map.info.parent = parent;
            map.info.Size = new IntVec3(Current.Game.initData.mapSize, 1, Current.Game.initData.mapSize);
            // The bare map gets only a size, cell indices and a flood filler, which is enough for
            // the elevation/fertility step and the terrain lookup.
            map.cellIndices = new CellIndices(map);


            map.floodFiller = new FloodFiller(map);
            MapGenerator.mapBeingGenerated = map;
            // Combining the world seed with the tile makes the same tile give the same preview on
            // each call; the hill step is then seeded with its own SeedPart.
            int seedStartForMap = Gen.HashCombineInt(Find.World.info.Seed, map.Tile);
            Rand.Seed = seedStartForMap;
            RockNoises.Init(map);
            GenStep_ElevationFertility hill = new GenStep_ElevationFertility();
            Rand.Seed = Gen.HashCombineInt(seedStartForMap, hill.SeedPart);
            hill.Generate(map, default(GenStepParams));


            var Elev = MapGenerator.Elevation;
            var fert = MapGenerator.Fertility;
            // Each cell becomes the pixel at (x, z); the river is passed as null, so TerrainFrom's
            // river branches do not apply here.
            foreach (var item in map.AllCells)
            {
                var b = Blitter(TerrainFrom(item, map, Elev[item], fert[item], null));
                MapTexture.SetPixel(item.x, item.z, b);

            }
            // Clears the biome patch makers' state after the per-cell TerrainAt calls.
            foreach (var item in map.Biome.terrainPatchMakers)
            {
                item.Cleanup();
            }
            MapGenerator.mapBeingGenerated = null;
            Rand.PopState();
            MapTexture.Apply();
        }

        /// <summary>
        /// Places a HugeRiver centred in the middle 40% of each axis; on a 250-cell map the
        /// centre's x falls between 75 and 175.
        /// </summary>
        public static RiverMaker GenerateRiver(Map map)
        {
            float num = 46f;

            RiverDef def = DefDatabase<RiverDef>.GetNamed("HugeRiver");
            Vector3 c = new Vector3(Rand.Range(0.3f, 0.7f) * map.Size.x, 0f, Rand.Range(0.3f, 0.7f) * map.Size.z);
            return new RiverMaker(c, num, def);
        }


        /// <summary>
        /// A def whose colour is not white returns that colour directly. Otherwise the texture's
        /// cached average is used, or white if no texture is found; that white result is not
        /// cached, so the lookup repeats on each call.
        /// </summary>
        public static Color Blitter(TerrainDef def)
        {

            if (def.color != Color.white)
            {
                return def.color;
            }
            else
            {
                if (blitz.ContainsKey(def))
                {
                    return blitz[def];
                }
                else
                {

                    Texture2D t2d = ContentFinder<Texture2D>.Get(def.texturePath);


                    if (t2d != null)
                    {
                        // The texture is copied through a RenderTexture and read back, so pixels
                        // can be read even from a texture not marked readable.
                        RenderTexture rt = new RenderTexture(t2d.width, t2d.height, 0);
                        Graphics.Blit(t2d, rt);
                        RenderTexture.active = rt;
                        Texture2D buf = new Texture2D(rt.width, rt.height);
                        buf.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
                        buf.Apply(false);
                        RenderTexture.active = null;
                        blitz.Add(def, AverageColorFromTexture(buf));
                        rt.Release();
                        Object.Destroy(rt);
                        Object.Destroy(buf);
                        return blitz[def];
                    }
                    else
                    {
                        return Color.white;
                    }

                }


            }
        }


        /// <summary>
        /// Checks sources in a fixed order: deep ocean from the beach maker, river terrain, other
        /// beach terrain, any river-maker result, the biome patch makers, rock at elevation ≥ 0.61,
        /// the fertility table, and finally Sand. An elevation of 0.58 skips the rock branch and
        /// falls through to the fertility table.
        /// </summary>
        private static TerrainDef TerrainFrom(IntVec3 c, Map map, float elevation, float fertility, RiverMaker river)
        {
            TerrainDef terrainDef = null;
            if (river != null)
            {
                terrainDef = river.TerrainAt(c, true);
            }

            TerrainDef terrainDef2 = BeachMaker.BeachTerrainAt(c, map.Biome);
            if (terrainDef2 == TerrainDefOf.WaterOceanDeep)
            {
                return terrainDef2;
            }

            if (terrainDef != null && terrainDef.IsRiver)
            {
                return terrainDef;
            }

            if (terrainDef2 != null)
            {
                return terrainDef2;
            }

            if (terrainDef != null)
            {
                return terrainDef;
            }

            for (int i = 0; i < map.Biome.terrainPatchMakers.Count; i++)
            {
                terrainDef2 = map.Biome.terrainPatchMakers[i].TerrainAt(c, map, fertility);
                if (terrainDef2 != null)
                {
                    return terrainDef2;
                }
            }

            if (elevation > 0.55f)
            {
                if (elevation >= 0.61f)
                {
                    // RockDefAt depends on the noise that RockNoises.Init set up in Reroll.
                    return GenStep_RocksFromGrid.RockDefAt(c).building.naturalTerrain;
                }
            }



            terrainDef2 = TerrainThreshold.TerrainAtValue(map.Biome.terrainsByFertility, fertility);
            if (terrainDef2 != null)
            {
                return terrainDef2;
            }

            // The shared flag limits the missing-terrain error to a single log entry.
            if (!GenStep_Terrain.debug_WarnedMissingTerrain)
            {
                Log.Error(string.Concat("No terrain found in biome ", map.Biome.defName, " for elevation=", elevation, ", fertility=", fertility));
                GenStep_Terrain.debug_WarnedMissingTerrain = true;
            }

            return TerrainDefOf.Sand;
        }

        /// <summary>
        /// Sums each channel over all pixels, then truncates the mean to a byte; the pixels
        /// (255,0,0) and (0,0,0) give r = 127. Alpha is set to 0.
        /// </summary>
        private static Color32 AverageColorFromTexture(Texture2D tex)
        {

            Color32[] texColors = tex.GetPixels32();
            int total = texColors.Length;

            float r = 0;
            float g = 0;
            float b = 0;

            for (int i = 0; i < total; i++)
            {

                r += texColors[i].r;

                g += texColors[i].g;

                b += texColors[i].b;

            }

            return new Color32((byte)(r / total), (byte)(g / total), (byte)(b / total), 0);

        }

    }
}
