// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class PawnKindDef : Def
    {
        public ThingDef race;
        public FactionDef defaultFactionType;
    }

    public partial class Pawn : ThingWithComps
    {
        public PawnKindDef kindDef;
        public Name nameInt;
        public Pawn_NeedsTracker needs;
        public Pawn_DrawTracker drawer;
        public Pawn_DrawTracker Drawer => drawer ??= new Pawn_DrawTracker(this);
        public Name Name { get => nameInt; set => nameInt = value; }
        public RaceProperties RaceProps => def.race;
        public bool IsColonist => Faction == Faction.OfPlayer && RaceProps.Humanlike;
        public override string Label => nameInt?.ToStringShort ?? base.Label;
        public override void Tick()
        {
            base.Tick();
            if (this.IsHashIntervalTick(150)) needs?.NeedsTrackerTick();
            jobs?.JobTrackerTick();
            apparel?.ApparelTrackerTick();
        }
    }

    public abstract partial class Name { public abstract string ToStringShort { get; } }
    public partial class NameSingle : Name
    {
        public string nameInt;
        public NameSingle(string name) { nameInt = name; }
        public override string ToStringShort => nameInt;
    }

    public partial class Pawn_DrawTracker
    {
        public Pawn pawn;
        public PawnRenderer renderer;
        public Pawn_DrawTracker(Pawn pawn) { this.pawn = pawn; renderer = new PawnRenderer(pawn); }
    }

    public partial class PawnRenderer
    {
        public Pawn pawn;
        public PawnRenderer(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Empty in this stub; the game draws the pawn at the given location.
        /// </summary>
        public void RenderPawnAt(Vector3 drawLoc, Rot4? rotOverride = null, bool neverAimWeapon = false) { }
    }

    public static partial class PawnGenerator
    {
        public static Pawn GeneratePawn(PawnKindDef kindDef, Faction faction = null)
        {
            var p = (Pawn)ThingMaker.MakeThing(kindDef.race);
            p.kindDef = kindDef;
            p.SetFaction(faction);
            // Names the pawn from the kind's label and its ID number in this stub, while the game
            // picks a name through its name generator.
            p.Name = new NameSingle(kindDef.label + " " + p.thingIDNumber);
            p.needs = new Pawn_NeedsTracker(p);
            p.needs.AddOrRemoveNeedsAsAppropriate();
            return p;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public partial class FactionDef : Def
    {
        public bool isPlayer;
    }

    public partial class Faction : ILoadReferenceable
    {
        public FactionDef def;
        public int loadID;
        public string Name;
        public static Faction OfPlayer => Find.FactionManager.OfPlayer;
        public static Faction OfPlayerSilentFail => Current.Game == null ? null : Find.FactionManager.OfPlayer;
        public bool IsPlayer => def != null && def.isPlayer;
        public string GetUniqueLoadID() => "Faction_" + loadID;
    }

    public partial class FactionManager
    {
        public List<Faction> allFactions = new List<Faction>();
        public Faction ofPlayer;
        public Faction OfPlayer => ofPlayer;
        public IEnumerable<Faction> AllFactions => allFactions;
        public void Add(Faction f) { allFactions.Add(f); if (f.IsPlayer) ofPlayer = f; }
    }

    public partial class NeedDef : Def
    {
        public Type needClass;
        public float baseLevel = 0.5f;
        public float fallPerDay = 0.5f;
        public bool colonistsOnly, onlyIfCausedByHediff;
    }

    public abstract partial class Need : IExposable
    {
        public NeedDef def;
        public Pawn pawn;
        public float curLevelInt;
        public Need() { }
        public Need(Pawn pawn) { this.pawn = pawn; }
        public virtual float MaxLevel => 1f;
        public virtual float CurLevel { get => curLevelInt; set => curLevelInt = Mathf.Clamp(value, 0f, MaxLevel); }
        public float CurLevelPercentage { get => CurLevel / MaxLevel; set => CurLevel = value * MaxLevel; }
        public virtual void SetInitialLevel() => CurLevelPercentage = def.baseLevel;
        public abstract void NeedInterval();
        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref curLevelInt, "curLevel");
        }
    }

    public partial class Pawn_NeedsTracker
    {
        public Pawn pawn;
        public List<Need> needs = new List<Need>();
        public Pawn_NeedsTracker(Pawn pawn) { this.pawn = pawn; }
        public List<Need> AllNeeds => needs;
        public T TryGetNeed<T>() where T : Need => needs.Find(n => n is T) as T;
        public Need TryGetNeed(NeedDef def) => needs.Find(n => n.def == def);
        public bool ShouldHaveNeed(NeedDef nd)
        {
            // Only the colonists-only and hediff-only flags are checked in this stub; the game's
            // version also weighs race, life stage, mechanoid and other conditions before granting
            // a need.
            if (nd.colonistsOnly && (pawn.Faction == null || !pawn.Faction.IsPlayer)) return false;
            return !nd.onlyIfCausedByHediff;
        }
        public void AddOrRemoveNeedsAsAppropriate()
        {
            foreach (NeedDef nd in DefDatabase<NeedDef>.AllDefs)
            {
                Need have = TryGetNeed(nd);
                if (ShouldHaveNeed(nd))
                {
                    if (have != null) continue;
                    var n = (Need)Activator.CreateInstance(nd.needClass, pawn);
                    n.def = nd;
                    n.SetInitialLevel();
                    needs.Add(n);
                }
                else if (have != null) needs.Remove(have);
            }
        }
        public void NeedsTrackerTick()
        {
            foreach (Need n in needs.ToArray()) n.NeedInterval();
        }
    }
}
