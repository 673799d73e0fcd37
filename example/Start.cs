/*
 * Starts the content pack headlessly and runs a new game. Boot does its work once: it locates the
 * folder holding About/About.xml and registers the pack as active. It then creates the program
 * assembly's Mod subclasses, loads Defs through DefLoader, rebinds DefOf fields, resolves
 * references and runs StaticConstructorOnStartup classes. NewGame calls Boot, then builds a world
 * and map from a fixed seed, and Tick advances the game. Main runs these in turn and prints what
 * loaded, Harmony's patched methods, the state after ticking and up to 200 logged errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace Example
{
    // Does what the game's executable does for this content pack: mods, defs, DefOfs, static constructors, a new game.
    public static class Start
    {
        public static ModContentPack Content;
        public static List<Mod> Mods = new List<Mod>();
        public static List<Def> Defs = new List<Def>();
        public static List<Type> StaticConstructors = new List<Type>();
        /// <summary>
        /// The flag is set before any work, so a second Boot returns at once even if the first one
        /// threw.
        /// </summary>
        static bool booted;

        /// <summary>
        /// CallerFilePath fills source with the calling file's compile-time path. That gives a
        /// third starting point when neither the output folder nor the working folder is under the
        /// pack.
        /// </summary>
        public static string FindRoot([CallerFilePath] string source = "")
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory, Path.GetDirectoryName(source) })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "About", "About.xml"))) return dir.FullName;
            throw new DirectoryNotFoundException("About/About.xml not found above " + AppContext.BaseDirectory);
        }

        public static void Boot()
        {
            if (booted) return;
            booted = true;
            // Only Mod subclasses in the assembly that declares ElveRiaMod are created.
            System.Reflection.Assembly program = typeof(ElveRia.ElveRiaMod).Assembly;
            string root = FindRoot();
            XElement about = XElement.Load(Path.Combine(root, "About", "About.xml"));
            Content = new ModContentPack(root, about.Element("packageId").Value, about.Element("name").Value);
            ModsConfig.activeModsHashSet.Add(Content.PackageId.ToLower());
            foreach (Type t in GenTypes.AllSubclassesNonAbstract(typeof(Mod)).Where(t => t.Assembly == program))
            {
                // Each Mod is built with the pack before DefLoader runs, so its constructor sees
                // none of the pack's defs.
                var mod = (Mod)Activator.CreateInstance(t, Content);
                Mods.Add(mod);
                LoadedModManager.runningModClasses.Add(mod);
            }
            // Order matters here. DefOfs can bind only once defs are in the database,
            // ResolveReferences then sees bound DefOfs, and static constructors run last over a
            // finished set.
            Defs = DefLoader.LoadFolder(Path.Combine(root, "Defs"), Content);
            DefOfHelper.RebindAllDefOfs(false);
            foreach (Def def in Defs) def.ResolveReferences();
            foreach (Type t in GenTypes.AllTypesWithAttribute<StaticConstructorOnStartup>())
            {
                // The runtime runs a static constructor at most once, so a type that is already
                // initialized is only added to the list.
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                StaticConstructors.Add(t);
            }
        }

        // As the host starts a new game with the program's scenario: a world from WorldGenerator, the landing site the
        // player would pick (the first location on the scenario's planet), then PageUtility.InitGameStart: home
        // settlement, map from MapGenerator, the scenario's parts.
        public static Map NewGame(int size = 40, int colonists = 3, Scenario scenario = null)
        {
            Boot();
            // Seeds Rand with 42, so generation starts from the same random state on every run.
            Rand.Seed = 42;
            Find.Selector.ClearSelection();
            // Clears the selection and any windows left by an earlier NewGame.
            Find.WindowStack.windows.Clear();
            Current.Game = new Game();
            Current.ProgramState = ProgramState.Entry;
            // Without a scenario argument, the first scenario built from defs is used.
            Current.Game.Scenario = scenario ?? ScenarioLister.ScenariosInCategory(ScenarioCategory.FromDef).First();
            Find.GameInitData.mapSize = size;
            Find.GameInitData.startingPawnCount = colonists;
            Current.Game.World = WorldGenerator.GenerateWorld(1f, "stand-in", OverallRainfall.AlmostNone, OverallTemperature.LittleBitColder, OverallPopulation.AlmostNone);
            // This is null when the scenario has no ScenPart_Planet; the next line then matches a
            // location whose Planet is also null.
            ValtaVex.PlanetDef planet = Current.Game.Scenario.parts.OfType<ValtaVex.ScenPart_Planet>().FirstOrDefault()?.planet;
            // The tile is -1 when no location matches.
            Find.GameInitData.startingTile = DefDatabase<ValtaVex.LocationDef>.AllDefs.FirstOrDefault(l => l.Planet == planet)?.Tile ?? -1;
            PageUtility.InitGameStart();
            return Find.CurrentMap;
        }

        public static void Tick(int ticks)
        {
            for (int i = 0; i < ticks; i++) Find.TickManager.DoSingleTick();
        }

        public static void Main(string[] args)
        {
            // The first argument is the tick count, which defaults to 2500.
            int ticks = args.Length > 0 ? int.Parse(args[0]) : 2500;
            Boot();
            Console.WriteLine("Content pack: " + Content.PackageId + " (" + Content.Name + ") at " + Content.RootDir);
            Console.WriteLine("Mods: " + string.Join(", ", Mods.Select(m => m.GetType().FullName)));
            // Counts defs per concrete type, sorted by name, e.g. Defs: 5 (JobDef 2, ThingDef 3).
            Console.WriteLine("Defs: " + Defs.Count + " (" + string.Join(", ", Defs.GroupBy(d => d.GetType().Name).OrderBy(g => g.Key).Select(g => g.Key + " " + g.Count())) + ")");
            Console.WriteLine("Static constructors run: " + StaticConstructors.Count);
            var patched = Harmony.GetAllPatchedMethods().ToList();
            Console.WriteLine("Patched methods: " + patched.Count);
            foreach (var m in patched) Console.WriteLine("  " + m.DeclaringType.FullName + "." + m.Name);
            Console.WriteLine("Back-compat converters: " + string.Join(", ", BackCompatibility.conversionChain.Select(c => c.GetType().FullName)));
            Map map = NewGame();
            Console.WriteLine("New game: map " + map.uniqueID + " " + map.Size.x + "x" + map.Size.z + ", " + map.components.Count + " map components, " + map.mapPawns.FreeColonistsSpawnedCount + " colonists");
            Tick(ticks);
            Console.WriteLine("Ticked " + Find.TickManager.TicksGame + " ticks");
            foreach (ValtaVex.ShipData ship in Find.World.GetComponent<ValtaVex.WorldComp_Fleet>().Ships)
                Console.WriteLine("  Ship " + ship.shipName + ": " + ship.missionState);
            Console.WriteLine("  Things on the map: " + map.listerThings.AllThings.Count);
            foreach (Pawn p in map.mapPawns.AllPawns)
                Console.WriteLine("  " + p.LabelCap + " at " + p.Position + ": " + string.Join(", ", p.needs.AllNeeds.Select(n => n.def.defName + " " + n.CurLevelPercentage.ToStringPercent())));
            if (Log.errors.Count > 0)
            {
                Console.WriteLine("Errors logged: " + Log.errors.Count);
                foreach (string e in Log.errors.Take(200)) Console.WriteLine("  " + e);
            }
        }
    }
}
