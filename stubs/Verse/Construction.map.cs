// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class ThingDefCountClass
    {
        public ThingDefCountClass() { }
        public ThingDefCountClass(ThingDef thingDef, int count) { this.thingDef = thingDef; this.count = count; }
    }

    public partial class BuildableDef
    {
        public int costStuffCount;
        public ThingDef blueprintDef, frameDef;
    }

    public partial class Blueprint_Build : Blueprint
    {
        public ThingDef stuffToUse;
        public Thing TryReplaceWithSolidThing(Pawn workerPawn = null)
        {
            IntVec3 pos = Position;
            Map map = Map;
            var frame = (Frame)ThingMaker.MakeThing(GenConstruct.FrameDefFor(def.entityDefToBuild));
            frame.stuffToUse = stuffToUse;
            frame.SetFaction(Faction);
            Destroy();
            return GenSpawn.Spawn(frame, pos, map, Rotation);
        }
    }

    public partial class Frame
    {
        public ThingDef stuffToUse;
        public float workDone;
        /// <summary>
        /// worker is ignored in this stub; the game uses the builder for the result's quality, art
        /// and records.
        /// </summary>
        public void CompleteConstruction(Pawn worker)
        {
            IntVec3 pos = Position;
            Map map = Map;
            Destroy();
            if (def.entityDefToBuild is TerrainDef terrain) { map.terrainGrid.SetTerrain(pos, terrain); return; }
            Thing t = ThingMaker.MakeThing((ThingDef)def.entityDefToBuild, stuffToUse);
            t.SetFaction(Faction);
            GenSpawn.Spawn(t, pos, map, Rotation);
        }
    }

    public static partial class MapExposeUtility
    {
        public static void ExposeUshort(Map map, Func<IntVec3, ushort> shortReader, Action<IntVec3, ushort> shortWriter, string label)
        {
            string data = null;
            if (Scribe.mode == LoadSaveMode.Saving) data = Convert.ToBase64String(map.AllCells.SelectMany(c => BitConverter.GetBytes(shortReader(c))).ToArray());
            Scribe_Values.Look(ref data, label);
            if (Scribe.mode != LoadSaveMode.LoadingVars || data == null) return;
            byte[] bytes = Convert.FromBase64String(data);
            int i = 0;
            foreach (IntVec3 c in map.AllCells) { shortWriter(c, BitConverter.ToUInt16(bytes, i)); i += 2; }
        }
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf] public static partial class ThingDefOf { public static ThingDef Cloth, Filth_Vomit, MealNutrientPaste, Mote_ColonistFleeing, SolarGenerator, Steel, Wall; }

    public static partial class GenConstruct
    {
        /// <summary>
        /// Defs are made lazily on first request here, whereas the game generates blueprint and
        /// frame defs for every buildable at startup.
        /// </summary>
        static ThingDef GeneratedDef(BuildableDef def, string prefix, Type cls)
        {
            ThingDef d = DefDatabase<ThingDef>.GetNamedSilentFail(prefix + def.defName);
            if (d != null) return d;
            d = new ThingDef { defName = prefix + def.defName, label = def.label, thingClass = cls, category = ThingCategory.Ethereal, entityDefToBuild = def, size = def.size, passability = cls == typeof(Frame) ? def.passability : Traversability.Standable };
            DefDatabase<ThingDef>.Add(d);
            return d;
        }
        public static ThingDef BlueprintDefFor(BuildableDef def) => def.blueprintDef ??= GeneratedDef(def, "Blueprint_", typeof(Blueprint_Build));
        public static ThingDef FrameDefFor(BuildableDef def) => def.frameDef ??= GeneratedDef(def, "Frame_", typeof(Frame));
        public static Blueprint_Build PlaceBlueprintForBuild(BuildableDef sourceDef, IntVec3 center, Map map, Rot4 rotation, Faction faction, ThingDef stuff)
        {
            var b = (Blueprint_Build)ThingMaker.MakeThing(BlueprintDefFor(sourceDef));
            b.stuffToUse = stuff;
            b.SetFaction(faction);
            GenSpawn.Spawn(b, center, map, rotation);
            return b;
        }
    }

    public static partial class CostListCalculator
    {
        public static List<ThingDefCountClass> CostListAdjusted(this BuildableDef entDef, ThingDef stuff, bool errorOnNullStuff = true)
        {
            // errorOnNullStuff is ignored and costStuffCount is added unscaled; the game divides
            // it by the stuff's volume per unit and logs an error when a stuff-made def gets no
            // stuff.
            var list = (entDef.costList ?? new List<ThingDefCountClass>()).Select(c => new ThingDefCountClass(c.thingDef, c.count)).ToList();
            if (stuff != null && entDef.costStuffCount > 0)
            {
                if (list.FirstOrDefault(c => c.thingDef == stuff) is ThingDefCountClass same) same.count += entDef.costStuffCount;
                else list.Add(new ThingDefCountClass(stuff, entDef.costStuffCount));
            }
            return list;
        }
    }

    public partial class Sketch
    {
        public List<SketchEntity> entities = new List<SketchEntity>();
        public IEnumerable<SketchThing> Things => entities.OfType<SketchThing>();
        public IEnumerable<SketchTerrain> Terrain => entities.OfType<SketchTerrain>();
        /// <summary>
        /// Only entity positions count, so a multi-cell thing adds a single cell here, while the
        /// game's rect covers each entity's full size.
        /// </summary>
        public CellRect OccupiedRect => entities.Count == 0 ? CellRect.Empty : CellRect.FromLimits(entities.Min(e => e.pos.x), entities.Min(e => e.pos.z), entities.Max(e => e.pos.x), entities.Max(e => e.pos.z));
        public void AddThing(ThingDef def, IntVec3 pos, Rot4 rot, ThingDef stuff = null, int stackCount = 1, bool canBuildOnWater = false)
        {
            entities.RemoveAll(e => e is SketchThing && e.pos == pos);
            entities.Add(new SketchThing { def = def, pos = pos, rot = rot, stuff = stuff, stackCount = stackCount });
        }
        public void AddTerrain(TerrainDef def, IntVec3 pos, bool wipeIfCollides = true)
        {
            if (wipeIfCollides) entities.RemoveAll(e => e is SketchTerrain && e.pos == pos);
            entities.Add(new SketchTerrain { def = def, pos = pos });
        }
        public void MoveOccupiedCenterToZero()
        {
            IntVec3 center = OccupiedRect.CenterCell;
            foreach (SketchEntity e in entities) e.pos -= center;
        }
    }

    public abstract partial class SketchEntity
    {
        public IntVec3 pos;
    }

    public abstract partial class SketchBuildable : SketchEntity
    {
        public abstract BuildableDef Buildable { get; }
        public abstract ThingDef Stuff { get; }
    }

    public partial class SketchThing : SketchBuildable
    {
        public ThingDef def, stuff;
        public Rot4 rot;
        public int stackCount = 1;
        public override BuildableDef Buildable => def;
        public override ThingDef Stuff => stuff;
    }

    public partial class SketchTerrain : SketchBuildable
    {
        public TerrainDef def;
        public override BuildableDef Buildable => def;
        public override ThingDef Stuff => null;
    }
}
