// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class Map
    {
        public DesignationManager designationManagerInt; public DesignationManager designationManager => designationManagerInt ??= new DesignationManager(this);
        public AreaManager areaManagerInt; public AreaManager areaManager => areaManagerInt ??= new AreaManager(this);
    }

    public partial class DesignationDef : Def { }

    public partial class Designation : IExposable
    {
        public LocalTargetInfo target;
        public DesignationDef def;
        public DesignationManager designationManager;
        public Designation() { }
        public Designation(LocalTargetInfo target, DesignationDef def) { this.target = target; this.def = def; }
        public void Delete() => designationManager?.RemoveDesignation(this);
        /// <summary>
        /// Only the def is saved in this stub, not the target, which the game also writes.
        /// </summary>
        public void ExposeData() { Scribe_Defs.Look(ref def, "def"); }
    }

    public partial class DesignationManager
    {
        public Map map;
        public List<Designation> allDesignations = new List<Designation>();
        public DesignationManager(Map map) { this.map = map; }
        public void AddDesignation(Designation newDes) { newDes.designationManager = this; allDesignations.Add(newDes); }
        public void RemoveDesignation(Designation des) { allDesignations.Remove(des); des.designationManager = null; }
        public Designation DesignationOn(Thing t) => allDesignations.FirstOrDefault(d => d.target.Thing == t);
        public Designation DesignationOn(Thing t, DesignationDef def) => allDesignations.FirstOrDefault(d => d.def == def && d.target.Thing == t);
        public Designation DesignationAt(IntVec3 c, DesignationDef def) => allDesignations.FirstOrDefault(d => d.def == def && !d.target.HasThing && d.target.Cell == c);
        public void TryRemoveDesignationOn(Thing t, DesignationDef def) { if (DesignationOn(t, def) is Designation d) RemoveDesignation(d); }
        public IEnumerable<Designation> SpawnedDesignationsOfDef(DesignationDef def) => allDesignations.Where(d => d.def == def);
    }

    public abstract partial class Area : IExposable, ILoadReferenceable, ICellBoolGiver
    {
        public AreaManager areaManager;
        public int ID = -1;
        public bool[] innerGrid;
        public CellBoolDrawer drawer;
        public Area() { }
        public Area(AreaManager areaManager) { this.areaManager = areaManager; ID = areaManager.nextId++; innerGrid = new bool[areaManager.map.cellIndices.NumGridCells]; }
        public Map Map => areaManager.map;
        public abstract string Label { get; }
        public abstract Color Color { get; }
        public abstract int ListPriority { get; }
        public virtual bool Mutable => false;
        public virtual bool AssignableAsAllowed() => false;
        public virtual string GetUniqueLoadID() => "Area_" + ID;
        public bool this[int index] { get => innerGrid[index]; set { innerGrid[index] = value; drawer?.SetDirty(); } }
        public bool this[IntVec3 c] { get => this[Map.cellIndices.CellToIndex(c)]; set => this[Map.cellIndices.CellToIndex(c)] = value; }
        public IEnumerable<IntVec3> ActiveCells => Enumerable.Range(0, innerGrid.Length).Where(i => innerGrid[i]).Select(i => Map.cellIndices.IndexToCell(i));
        public int TrueCount => innerGrid.Count(b => b);
        public bool GetCellBool(int index) => innerGrid[index];
        public Color GetCellExtraColor(int index) => Color.white;
        public void MarkForDraw() => (drawer ??= new CellBoolDrawer(this, Map.Size.x, Map.Size.z)).MarkForDraw();
        public void Delete() => areaManager.areas.Remove(this);
        /// <summary>
        /// Only the ID is saved in this stub; the game also saves the cell grid, so here an area's
        /// cells are lost on reload.
        /// </summary>
        public virtual void ExposeData() { Scribe_Values.Look(ref ID, "ID", -1); }
    }

    public partial class Area_Allowed : Area
    {
        public string labelInt;
        public Color colorInt;
        public Area_Allowed() { }
        public Area_Allowed(AreaManager areaManager, string label = null) : base(areaManager) { labelInt = label ?? "AreaDefaultLabel".Translate(areaManager.areas.Count); colorInt = new Color(Rand.Value, Rand.Value, Rand.Value); }
        public override string Label => labelInt;
        public override Color Color => colorInt;
        public override int ListPriority => 500;
        public override bool Mutable => true;
        public override bool AssignableAsAllowed() => true;
        public override string GetUniqueLoadID() => "Area_" + ID + "_Named_" + labelInt;
    }

    public partial class Area_Home : Area
    {
        public Area_Home() { }
        public Area_Home(AreaManager areaManager) : base(areaManager) { }
        public override string Label => "Home".Translate();
        public override Color Color => new Color(0.3f, 0.3f, 0.9f);
        public override int ListPriority => 10000;
        public override string GetUniqueLoadID() => "Area_" + ID + "_Home";
    }

    public partial class AreaManager
    {
        public Map map;
        public List<Area> areas = new List<Area>();
        public int nextId;
        public AreaManager(Map map) { this.map = map; areas.Add(new Area_Home(this)); }
        public List<Area> AllAreas => areas;
        public Area_Home Home => Get<Area_Home>();
        public T Get<T>() where T : Area => areas.OfType<T>().FirstOrDefault();
        public bool TryMakeNewAllowed(out Area_Allowed newArea)
        {
            if (areas.OfType<Area_Allowed>().Count() >= 10) { newArea = null; return false; }
            newArea = new Area_Allowed(this);
            areas.Add(newArea);
            return true;
        }
    }

    public static partial class AreaUtility
    {
        public static string AreaAllowedLabel_Area(this Area area) => area?.Label ?? "NoAreaAllowed".Translate();
        public static void MakeAllowedAreaListFloatMenu(Action<Area> selAction, bool addNullAreaOption, bool addManageOption, Map map)
        {
            var options = new List<FloatMenuOption>();
            if (addNullAreaOption) options.Add(new FloatMenuOption("NoAreaAllowed".Translate(), () => selAction(null)));
            foreach (Area a in map.areaManager.AllAreas.Where(a => a.AssignableAsAllowed())) options.Add(new FloatMenuOption(a.Label, () => selAction(a)));
            Find.WindowStack.Add(new FloatMenu(options));
        }
    }

    public abstract partial class Designator : Command
    {
        public bool useMouseIcon;
        public SoundDef soundDragSustain, soundDragChanged, soundSucceeded;
        public Map Map => Find.CurrentMap;
        public virtual int DraggableDimensions => 0;
        public virtual bool DragDrawMeasurements => false;
        public virtual bool Visible => true;
        public virtual AcceptanceReport CanDesignateCell(IntVec3 loc) => false;
        public virtual AcceptanceReport CanDesignateThing(Thing t) => false;
        public virtual void DesignateSingleCell(IntVec3 c) { }
        public virtual void DesignateThing(Thing t) { }
        public virtual void DesignateMultiCell(IEnumerable<IntVec3> cells) { foreach (IntVec3 c in cells.ToList()) if (CanDesignateCell(c).Accepted) DesignateSingleCell(c); }
        public virtual void RenderHighlight(List<IntVec3> dragCells) { }
        public virtual void SelectedUpdate() { }
        public override void ProcessInput(Event ev) => Find.DesignatorManager.Select(this);
    }

    public abstract partial class Designator_Area : Designator { }
    public abstract partial class Designator_Cells : Designator { }

    public abstract partial class Designator_Place : Designator
    {
        public Rot4 placingRot = Rot4.North;
        public abstract BuildableDef PlacingDef { get; }
        public override AcceptanceReport CanDesignateCell(IntVec3 c) => GenConstruct.CanPlaceBlueprintAt(PlacingDef, c, placingRot, Map);
    }

    public partial class Designator_Build : Designator_Place
    {
        public BuildableDef entDef;
        public ThingDef stuffDef;
        public Designator_Build(BuildableDef entDef) { this.entDef = entDef; defaultLabel = entDef.label; defaultDesc = entDef.description; }
        public override BuildableDef PlacingDef => entDef;
        public override bool Visible => PlacingDef.IsResearchFinished;
        public override void DesignateSingleCell(IntVec3 c)
        {
            // Spawns the finished thing at once instead of placing a blueprint, as the game does
            // outside god mode.
            Thing t = ThingMaker.MakeThing((ThingDef)entDef, stuffDef);
            t.SetFaction(Faction.OfPlayerSilentFail);
            GenSpawn.Spawn(t, c, Map, placingRot);
        }
    }

    public partial class DesignatorManager
    {
        public Designator selectedDesignator;
        public Designator SelectedDesignator => selectedDesignator;
        public void Select(Designator des) => selectedDesignator = des;
        public void Deselect() => selectedDesignator = null;
    }

    public static partial class DesignatorUtility
    {
        /// <summary>
        /// Draws nothing in this stub, unlike the game, which highlights the cells the designator
        /// can act on.
        /// </summary>
        public static void RenderHighlightOverSelectableCells(Designator designator, List<IntVec3> dragCells) { }
    }

}

namespace RimWorld
{
    using Verse;

    [DefOf] public static partial class DesignationDefOf { public static DesignationDef Deconstruct, Uninstall; }

    public static partial class GenConstruct
    {
        /// <summary>
        /// The godMode and stuffDef arguments are ignored here; only bounds, buildings that would
        /// be wiped and place workers are checked.
        /// </summary>
        public static AcceptanceReport CanPlaceBlueprintAt(BuildableDef entDef, IntVec3 center, Rot4 rot, Map map, bool godMode = false, Thing thingToIgnore = null, Thing thing = null, ThingDef stuffDef = null)
        {
            CellRect rect = GenAdj.OccupiedRect(center, rot, entDef.size);
            if (!rect.InBounds(map)) return "OutOfBounds".Translate();
            foreach (IntVec3 c in rect.Cells)
                foreach (Thing t in c.GetThingList(map))
                    if (t != thingToIgnore && GenSpawn.SpawningWipes(entDef, t.def) && !(entDef.PlaceWorkers?.Any(p => p.ForceAllowPlaceOver(t.def)) ?? false))
                        return "SpaceAlreadyOccupied".Translate();
            foreach (PlaceWorker pw in entDef.PlaceWorkers ?? new List<PlaceWorker>())
            {
                AcceptanceReport r = pw.AllowsPlacing(entDef, center, rot, map, thingToIgnore, thing);
                if (!r.Accepted) return r;
            }
            return AcceptanceReport.WasAccepted;
        }
    }
}

namespace Verse
{
    public static partial class Find
    {
        public static DesignatorManager DesignatorManager => designatorManager;
        static DesignatorManager designatorManager = new DesignatorManager();
    }
}
