/*
 * Builds the hab blueprints offered for placement. SketchFactory creates three Sketchbooks on
 * first access to HabSketches, each wrapping a Sketch of aluminium walls, airlocks and polymer
 * floor tiles, centred on zero. Sketchbook.Resolve stores the sketch and its label, paints a
 * pixel-map icon from it, and creates a Designator_Sketch that points back to the book. costCached
 * totals the materials needed by the sketch's buildable entities. Resolve must run before
 * costCached, because costCached reads sketch.
 */
using RimWorld;
using Verse;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ValtaVex
{
    public class Sketchbook
    {
        public List<ThingDefCountClass> _costCached = new List<ThingDefCountClass>();
        public Sketch sketch;
        public string Label;
        public Texture2D icon;
        public Designator_Sketch designator;
        /// <summary>
        /// Rebuilds the list from scratch on each call, replacing _costCached, so repeated calls
        /// never double the counts. Each buildable entity's adjusted cost list is merged into one
        /// entry per ThingDef by adding counts; for example, two walls costing 5 aluminium each
        /// give a single entry of 10. Entities that aren't SketchBuildable add nothing.
        /// </summary>
        public List<ThingDefCountClass> costCached()
        {
            this._costCached = new List<ThingDefCountClass>();
            foreach (var item in sketch.entities)
            {
                if(item is SketchBuildable buildable)
                    foreach (var itm in CostListCalculator.CostListAdjusted(buildable.Buildable, buildable.Stuff))
                    {
                        // Looks for an existing entry for the same material, so that counts merge
                        // instead of creating duplicate entries.
                        ThingDefCountClass cachedMaterial = _costCached.FirstOrDefault(x => x.thingDef == itm.thingDef);
                        if (cachedMaterial != null)
                            cachedMaterial.count += itm.count;
                        else
                            _costCached.Add(new ThingDefCountClass(itm.thingDef, itm.count));
                    }
            }
            return _costCached;
        }

        public void Resolve(string l, Sketch s)
        {
            sketch = s;
            Label = l;
            // The icon is 4 pixels wider and taller than the sketch's occupied rect. Point
            // filtering keeps each cell a sharp square when the icon is scaled.
            this.icon = new Texture2D(s.OccupiedRect.Width + 4, s.OccupiedRect.Height + 4, TextureFormat.ARGB32, false)
            {
                filterMode = FilterMode.Point
            };
            // Fills every pixel with Color.clear, so cells with no terrain or things stay
            // transparent.
            var colors = this.icon.GetPixels();
            for (int index = 0; index < colors.Length; ++index)
                colors[index] = Color.clear;
            this.icon.SetPixels(colors);
            this.icon.Apply(false);
            // Assumes the sketch is centred on zero, as the factory methods arrange before calling
            // Resolve; half of (size + 2) shifts cell positions into texture space. For example,
            // an occupied width of 11 gives an icon width of 15 and an offset of 6, so x values
            // from -5 to 5 land on pixels 1 to 11.
            var num1 = (s.OccupiedRect.Width + 2) / 2;
            var num2 = (s.OccupiedRect.Height + 2) / 2;
            // Terrain is painted first in a darker grey, then things are painted over it in full
            // grey, so a walled cell shows as a thing.
            foreach (var terrain in sketch.Terrain)
                this.icon.SetPixel(terrain.pos.x + num1, terrain.pos.z + num2, Color.grey * 0.8f);
            foreach (var thing in sketch.Things)
                this.icon.SetPixel(thing.pos.x + num1, thing.pos.z + num2, Color.grey);
            this.icon.Apply(false);
            designator = new Designator_Sketch()
            {
                icon = this.icon,
                defaultLabel = this.Label,
                defaultDesc = this.Label,
                Sketchbook = this
            };   
        }
    }

    public static class SketchFactory
    {
        private static List<Sketchbook> _HabSketches;
        public static List<Sketchbook> HabSketches
        {
            get
            {
                // The list is built lazily and rebuilt whenever it is null or empty. The call
                // order makes the list read HAB 1, Tunnel, HAB 2.
                if (_HabSketches.NullOrEmpty())
                {
                    _HabSketches = new List<Sketchbook>();
                    _HabSketches.Add(sketch1());
                    _HabSketches.Add(sketch2());
                    _HabSketches.Add(sketch3());
                }
                return _HabSketches;
            }
        }

        /// <summary>
        /// A round room: walls go on the ring of cells between radius 4.9 and 5.95, and floor
        /// covers every cell within 4.9. The ring cell at (5,0,0) is left open, and an airlock is
        /// placed on each side of that gap at x 4 and x 6, each flanked by walls at z -1 and +1.
        /// </summary>
        public static Sketchbook sketch1()
        {
            var zero = IntVec3.Zero;
            var sketch = new Sketch();
            var cellsFinal = GenRadial.RadialCellsAround(zero, 4.9f, 5.95f);
            var terrainCells = GenRadial.RadialCellsAround(zero, 4.9f, true).ToList();
            foreach (IntVec3 c in cellsFinal)
            {
                if(c != zero + new IntVec3(5,0,0))
                    sketch.AddThing(ThingDefOf.Wall, c, new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            }
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(6, 0, -1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(6, 0, 1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            sketch.AddThing(DubDef.Airlock, zero + new IntVec3(6, 0, 0), new Rot4(), null, 1, canBuildOnWater: true);
            sketch.AddThing(DubDef.Airlock, zero + new IntVec3(4, 0, 0), new Rot4(), null, 1, canBuildOnWater: true);
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(4, 0, -1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(4, 0, 1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            var terrain = TerrainDef.Named("PolymerTile");
            foreach (IntVec3 c in terrainCells)
                sketch.AddTerrain(terrain, c, true);     
            // Moves the sketch so its occupied rect is centred on zero; Resolve's icon offsets
            // depend on this.
            sketch.MoveOccupiedCenterToZero();
            var book = new Sketchbook();
            book.Resolve("HAB 1", sketch);
            return book;
        }

        /// <summary>
        /// The same layout as sketch1 at a larger size: a wall ring between radii 6.7 and 7.95,
        /// floor within 6.9, a gap at (7,0,0), and airlocks at x 6 and x 8.
        /// </summary>
        public static Sketchbook sketch3()
        {
            var zero = IntVec3.Zero;
            var sketch = new Sketch();
            var cellsFinal = GenRadial.RadialCellsAround(zero, 6.7f, 7.95f);
            var terrainCells = GenRadial.RadialCellsAround(zero, 6.9f, true).ToList();
            foreach (IntVec3 c in cellsFinal)
            {
                if (c != zero + new IntVec3(7, 0, 0))
                    sketch.AddThing(ThingDefOf.Wall, c, new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            }
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(8, 0, -1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(8, 0, 1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            sketch.AddThing(DubDef.Airlock, zero + new IntVec3(8, 0, 0), new Rot4(), null, 1, canBuildOnWater: true);
            sketch.AddThing(DubDef.Airlock, zero + new IntVec3(6, 0, 0), new Rot4(), null, 1, canBuildOnWater: true);
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(6, 0, -1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            sketch.AddThing(ThingDefOf.Wall, zero + new IntVec3(6, 0, 1), new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            var terrain = TerrainDef.Named("PolymerTile");
            foreach (IntVec3 c in terrainCells)
                sketch.AddTerrain(terrain, c, true);
            sketch.MoveOccupiedCenterToZero();
            var book = new Sketchbook();
            book.Resolve("HAB 2", sketch);
            return book;
        }

        /// <summary>
        /// An 8 by 5 rectangle (x 0 to 7, z 0 to 4), floored throughout, with walls on its edge
        /// cells and an airlock at each end.
        /// </summary>
        public static Sketchbook sketch2()
        {
            var sketch = new Sketch();
            var rect = new CellRect(0,0,8,5);
            var terrain = TerrainDef.Named("PolymerTile");
            foreach (IntVec3 c in rect.Cells)
                sketch.AddTerrain(terrain, c, true);
            foreach (IntVec3 c in rect.EdgeCells)
                sketch.AddThing(ThingDefOf.Wall, c, new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            // CenterCell is (4,2), so the traced positions are: an airlock at (7,2) with walls at
            // (8,3) and (8,1), then an airlock at (0,2) with walls at (-1,1) and (-1,3). Both
            // airlocks sit on edge cells that already received a wall.
            var tmp = rect.CenterCell;
            tmp.x += 3;
            sketch.AddThing(DubDef.Airlock, tmp, new Rot4(), null, 1, canBuildOnWater: true);
            tmp.x++;
            tmp.z++;
            sketch.AddThing(ThingDefOf.Wall, tmp, new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            tmp.z -= 2;
            sketch.AddThing(ThingDefOf.Wall, tmp, new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);
            tmp.z++;
            tmp.x -= 8;
            sketch.AddThing(DubDef.Airlock, tmp, new Rot4(), null, 1, canBuildOnWater: true);
            tmp.x--;
            tmp.z--;
            sketch.AddThing(ThingDefOf.Wall, tmp, new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);

            tmp.z += 2;
            sketch.AddThing(ThingDefOf.Wall, tmp, new Rot4(), DubDef.Aluminium, 1, canBuildOnWater: true);

            sketch.MoveOccupiedCenterToZero();
            var book = new Sketchbook();
            book.Resolve("Tunnel", sketch);
            return book;
        }
    }
}
