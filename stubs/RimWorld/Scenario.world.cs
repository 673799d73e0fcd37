// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public partial class Scenario : IExposable
    {
        public string name;
        public List<ScenPart> parts = new List<ScenPart>();
        public IEnumerable<ScenPart> AllParts => parts;
        public Page GetFirstConfigPage()
        {
            Page first = PageUtility.StitchedPages(parts.SelectMany(p => p.GetConfigPages()).ToList());
            Page last = first;
            while (last?.next != null) last = last.next;
            if (last != null) last.nextAct = PageUtility.InitGameStart;
            return first;
        }
        public void PostWorldGenerate() { foreach (ScenPart p in parts) p.PostWorldGenerate(); }
        public void GenerateIntoMap(Map map) { foreach (ScenPart p in parts) p.GenerateIntoMap(map); }
        public void PostMapGenerate(Map map) { foreach (ScenPart p in parts) p.PostMapGenerate(map); }
        public void ExposeData()
        {
            Scribe_Values.Look(ref name, "name");
            Scribe_Collections.Look(ref parts, "parts", LookMode.Deep);
        }
    }

    public abstract partial class ScenPart : IExposable
    {
        public const float RowHeight = 30f;
        public virtual void DoEditInterface(Listing_ScenEdit listing) { }
        public virtual string Summary(Scenario scen) => null;
        public virtual void ExposeData() { }
        public virtual void PostWorldGenerate() { }
        public virtual void GenerateIntoMap(Map map) { }
        public virtual void PostMapGenerate(Map map) { }
        public virtual IEnumerable<Thing> PlayerStartingThings() { yield break; }
        public virtual IEnumerable<Page> GetConfigPages() { yield break; }
    }

    public partial class ScenPart_PlayerPawnsArriveMethod : ScenPart
    {
        public override void GenerateIntoMap(Map map)
        {
            int i = 0;
            // The arrive method is ignored here and pawns are spawned at small offsets from the
            // map centre. RimWorld brings them in by drop pod or standing arrival.
            foreach (Pawn p in Find.GameInitData.startingAndOptionalPawns)
                GenSpawn.Spawn(p, map.Center + new IntVec3(i++ % 5, 0, i / 5), map);
        }
    }

    public partial class ScenarioDef : Def
    {
        public Scenario scenario;
    }

    public enum ScenarioCategory { Undefined, FromDef, CustomLocal, SteamWorkshop }

    public static partial class ScenarioLister
    {
        public static IEnumerable<Scenario> ScenariosInCategory(ScenarioCategory cat)
        {
            RecacheIfDirty();
            // This stub lists only scenarios from defs and its cache refresh is empty. RimWorld
            // also lists locally saved and Workshop scenarios in those categories.
            return cat == ScenarioCategory.FromDef ? DefDatabase<ScenarioDef>.AllDefs.Select(d => d.scenario) : Enumerable.Empty<Scenario>();
        }
        public static void RecacheIfDirty() { }
    }

    public partial class Listing_ScenEdit : Listing_Standard
    {
        public Rect GetScenPartRect(ScenPart part, float height) => GetRect(height);
    }
}
