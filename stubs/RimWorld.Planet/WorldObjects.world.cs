// Stand-in for the game host (RimWorld.Planet): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public partial class WorldObjectDef : Def
    {
        public Type worldObjectClass = typeof(RimWorld.Planet.WorldObject);
        public string texture, expandingIconTexture;
        public bool expandingIcon;
    }
}

namespace RimWorld.Planet
{
    public partial class WorldObject : IExposable, ILoadReferenceable
    {
        public WorldObjectDef def;
        public int ID = -1;
        public int tileInt = -1;
        public Faction factionInt;
        public MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        public virtual int Tile { get => tileInt; set => tileInt = value; }
        public void SetFaction(Faction f) => factionInt = f;
        public virtual Vector3 DrawPos => Find.WorldGrid.GetTileCenter(Tile);
        public virtual Material Material => MaterialPool.MatFrom(def?.texture ?? "");
        public virtual Texture2D ExpandingIcon => ContentFinder<Texture2D>.Get(def?.expandingIconTexture ?? "");
        public virtual void PostAdd() { }
        public virtual void Tick() { }
        public virtual void Draw() { }
        public virtual void DrawExtraSelectionOverlays() { }
        public virtual string GetInspectString() => "";
        /// <summary>
        /// Saves only def, ID and tile, unlike RimWorld's WorldObject, which also saves its
        /// faction.
        /// </summary>
        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref ID, "ID", -1);
            Scribe_Values.Look(ref tileInt, "tile", -1);
        }
        public string GetUniqueLoadID() => "WorldObject_" + ID;
    }

    public partial class MapParent : WorldObject
    {
        public Map Map => Current.Game?.FindMap(this);
    }

    public partial class Settlement : MapParent { }

    public static partial class WorldObjectMaker
    {
        public static WorldObject MakeWorldObject(WorldObjectDef def)
        {
            var o = (WorldObject)Activator.CreateInstance(def.worldObjectClass);
            o.def = def;
            o.ID = Find.UniqueIDsManager.GetNextWorldObjectID();
            return o;
        }
    }

    public partial class WorldObjectsHolder
    {
        public List<WorldObject> worldObjects = new List<WorldObject>();
        public List<Settlement> Settlements => worldObjects.OfType<Settlement>().ToList();
        public void Add(WorldObject o)
        {
            if (o.ID < 0) o.ID = Find.UniqueIDsManager.GetNextWorldObjectID();
            worldObjects.Add(o);
            o.PostAdd();
        }
        public void Remove(WorldObject o) => worldObjects.Remove(o);
        public bool AnyWorldObjectAt(int tile) => worldObjects.Any(o => o.Tile == tile);
        public MapParent MapParentAt(int tile) => worldObjects.OfType<MapParent>().FirstOrDefault(o => o.Tile == tile);
        public void WorldObjectsHolderTick()
        {
            foreach (WorldObject o in worldObjects.ToList()) o.Tick();
        }
    }

    public static partial class ExpandableWorldObjectsUtility
    {
        /// <summary>
        /// Fixed at 0 here, unlike RimWorld, where it rises as the world camera zooms out and
        /// objects turn into expanding icons.
        /// </summary>
        public static float TransitionPct => 0f;
    }
}
