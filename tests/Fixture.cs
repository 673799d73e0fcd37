using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Host
    {
        static Host()
        {
            GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "program-tests-" + System.Guid.NewGuid().ToString("N"));
            Start.Boot();
            BootErrors = Log.errors.ToList();
        }

        public static System.Collections.Generic.List<string> BootErrors;

        public static void Boot() { }

        public static Map NewMap(int colonists = 0)
        {
            Boot();
            return Start.NewGame(30, colonists);
        }

        // A starting colonist of the program's kind, spawned at the cell as the scenario would land one.
        public static Pawn Colonist(Map map, IntVec3 cell)
        {
            Pawn p = RimWorld.StartingPawnUtility.NewGeneratedStartingPawn();
            GenSpawn.Spawn(p, cell, map);
            return p;
        }

        public static Thing Spawn(string defName, Map map, IntVec3 cell, Rot4 rot = default)
        {
            ThingDef def = DefDatabase<ThingDef>.GetNamed(defName);
            Thing t = ThingMaker.MakeThing(def);
            if (t.def.CanHaveFaction) t.SetFaction(RimWorld.Faction.OfPlayer);
            return GenSpawn.Spawn(t, cell, map, rot);
        }

        // Starts the job and ticks until it ends (at most max ticks); the condition it ended with.
        public static JobCondition Run(Pawn p, Verse.AI.Job job, int max = 5000)
        {
            p.jobs.StartJob(job);
            for (int i = 0; i < max && p.jobs.curJob == job; i++) Start.Tick(1);
            return p.jobs.curJob == job ? JobCondition.Ongoing : p.jobs.lastJobEndCondition;
        }

        // An animal of a plain race made here (the program's defs hold none), of the faction given.
        public static Pawn Animal(RimWorld.Faction faction = null)
        {
            var race = new ThingDef { defName = "Animal", label = "animal", thingClass = typeof(Pawn), category = ThingCategory.Pawn, race = new RaceProperties { Humanlike = false, intelligence = Intelligence.Animal, body = RimWorld.BodyDefOf.Human } };
            return PawnGenerator.GeneratePawn(new PawnKindDef { defName = "Animal", label = "animal", race = race }, faction);
        }

        // Saves the object as a save game holds it, then loads it back as a new object.
        public static T Reload<T>(T saved) where T : class, IExposable
        {
            T back = null;
            Scribe.saver.InitSaving(null, "save");
            Scribe_Deep.Look(ref saved, "saved");
            Scribe.loader.InitLoadingFromElement(Scribe.saver.FinalizeSaving());
            Scribe_Deep.Look(ref back, "saved");
            Scribe.loader.FinalizeLoading();
            return back;
        }

        // Draws the window's contents once, then clicks the control drawn with this label and draws again.
        public static void Click(System.Action<Rect> draw, string label)
        {
            var rect = new Rect(0, 0, 900, 700);
            Event.current = new Event { type = EventType.Repaint };
            Widgets.drawn.Clear();
            draw(rect);
            Rect target = Widgets.drawn.First(d => d.label == label).rect;
            Event.current = new Event { type = EventType.MouseDown, mousePosition = target.center };
            Widgets.drawn.Clear();
            draw(rect);
            Event.current = new Event { type = EventType.Repaint };
        }
    }
}
