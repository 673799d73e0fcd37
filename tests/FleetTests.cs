/*
 * xUnit facts that drive the program's Mars fleet through the game the way a player would: by
 * gizmo actions, float menu options, clicks on drawn window controls and game ticks. Each test
 * first calls Host.NewMap or Host.Boot, then checks ShipData mission states, spawned things,
 * letters and messages. The helpers at the top read global game state (Find, Messages,
 * Widgets.drawn), so the tests rely on the fixture's assembly attribute that turns off parallel
 * test runs. LandStartShip gives a landed Fleet_ShipBuilding without ticking through the descent.
 * Draw and Host.Click repaint a window so its recorded controls can be found by label.
 */
using System.IO;
using System.Linq;
using Example;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using ValtaVex;
using Verse;
using Xunit;

namespace Tests
{
    public class FleetTests
    {
        /// <summary>
        /// The world component that owns the fleet list. After NewMap(3), V5 expects Ships[0] to be
        /// landing and Ships[1] to be preparing.
        /// </summary>
        static WorldComp_Fleet Fleet => Find.World.GetComponent<WorldComp_Fleet>();
        /// <summary>
        /// Letters are matched by exact label and messages by exact text, so these checks say one
        /// was posted at some point, not that it is the newest.
        /// </summary>
        static bool Letter(string label) => Find.LetterStack.letters.Any(l => l.label == label);
        static bool Message(string text) => Messages.liveMessages.Any(m => m.text == text);

        /// <summary>
        /// FirstOrDefault gives null when no lander is on the map, which V6 expects once the start
        /// ship has touched down.
        /// </summary>
        static Fleet_ShipLander Lander(Map map) => map.listerThings.AllThings.OfType<Fleet_ShipLander>().FirstOrDefault();

        // Touches the start ship down at once, as the lander does at the end of its descent.
        static Fleet_ShipBuilding LandStartShip(Map map)
        {
            // Landed is called with zero velocity and zero angle. Assert.True fails the test here
            // if touchdown is refused, for example when something lies on the landing cells (see
            // V6_LanderTouchingCargoIsLost).
            Fleet_ShipLander lander = Lander(map);
            ShipData ship = lander.shipref;
            Assert.True(ship.Landed(lander, lander.Position, Vector3.zero, 0f));
            // Landed fills landedShipRef with the building that replaces the lander.
            return ship.landedShipRef;
        }

        /// <summary>
        /// The same 900 by 700 rect that Host.Click uses, so labels found after a Draw sit where a
        /// click would land.
        /// </summary>
        static Rect Screen => new Rect(0, 0, 900, 700);

        /// <summary>
        /// Paints one Repaint pass only. Widgets.drawn is cleared first, so afterwards it holds
        /// just the controls from this pass.
        /// </summary>
        static void Draw(System.Action<Rect> draw)
        {
            Event.current = new Event { type = EventType.Repaint };
            Widgets.drawn.Clear();
            draw(Screen);
        }

        [Fact]
        public void V1_AssetBundlesFromDataServeAssets()
        {
            // Boot has an empty body, but calling it runs Host's static constructor, which boots
            // the game once per test run.
            Host.Boot();
            Assert.Same(Start.Content, ValtaVexMod.Instance.Content);
            // Assert.Equal compares sequences in order, so the bundle load order is part of the
            // check.
            Assert.Equal(new[] { "valtavex", "ValtaVex.bundle" }, Assets.AssetLibrary.Select(b => b.name));
            Assert.NotNull(AssetFinder<Material>.Get("PlanetMat.mat"));
            Assert.Null(AssetFinder<Material>.Get("NoSuchThing.mat", false));
            Assert.Equal("assets/textures/planets/mars.png", Planets.Mars.SurfaceMat.mainTexture.name);
            Assert.Equal("assets/textures/planets/mars.png", ContentFinder<Texture2D>.Get("Textures/Planets/Mars").name);
            Assert.Equal("UI/Commands/LaunchShip", ContentFinder<Texture2D>.Get("UI/Commands/LaunchShip").name);
            Assert.Equal(4, Planets.Mars.GetFeatures.Count);
            Assert.Empty(Planets.Moon.GetFeatures);
        }

        [Fact]
        public void V1_BundleLoaderPassesABadFileAndAMissingPlatformFolder()
        {
            Host.Boot();
            // A fresh temp folder gives the loader a mod root that has a Data folder with a Linux
            // subfolder.
            string root = Path.Combine(Path.GetTempPath(), "bundles-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Data", "Linux"));
            File.WriteAllText(Path.Combine(root, "Data", "broken"), "no bundle");
            File.WriteAllText(Path.Combine(root, "Data", "Linux", "linux.bundle"), "<AssetBundle />");
            var pack = new ModContentPack(root, "test.bundles", "Bundles");
            // Recording the count first lets the assertions and the cleanup look only at bundles
            // this test added.
            int before = Assets.AssetLibrary.Count;
            RuntimePlatform platform = Application.platform;
            try
            {
                // The broken file in Data is not expected to load. The test expects only the Linux
                // folder's bundle to be added.
                Assets.AssetLoader(pack);
                Assert.Equal(new[] { "linux.bundle" }, Assets.AssetLibrary.Skip(before).Select(b => b.name));
                File.WriteAllText(Path.Combine(root, "Data", "shared.bundle"), "<AssetBundle />");
                Application.platform = RuntimePlatform.OSXPlayer;
                // With the platform set to OSX there is no folder for that platform. The test
                // expects only shared.bundle to be added after the first call's linux.bundle.
                Assets.AssetLoader(pack);
                Assert.Equal(new[] { "linux.bundle", "shared.bundle" }, Assets.AssetLibrary.Skip(before).Select(b => b.name));
            }
            finally
            {
                // Restores the global platform, trims the shared asset library, drops the expected
                // load error from the log and deletes the folder, so later tests start clean.
                Application.platform = platform;
                Assets.AssetLibrary.RemoveRange(before, Assets.AssetLibrary.Count - before);
                Log.errors.RemoveAll(e => e.Contains("Failed to load AssetLibrary"));
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void V2_NewGamePagesPickPlanetAndAstronauts()
        {
            Host.NewMap(1);
            Page first = Find.Scenario.GetFirstConfigPage();
            Assert.IsType<Page_CreateMarsParams>(first);
            Assert.IsType<Page_SelectLandingSite>(first.next);
            var part = Find.Scenario.parts.OfType<ScenPart_Planet>().Single();
            // Setting Moon first makes the Mars click below a visible change.
            part.planet = Planets.Moon;
            Host.Click(first.DoWindowContents, "Mars");
            Assert.Same(Planets.Mars, part.planet);
            // Clicking Europa leaves Mars selected, so the test expects that button not to change
            // the planet.
            Host.Click(first.DoWindowContents, "Europa");
            Assert.Same(Planets.Mars, part.planet);
            // The test expects CanDoNext to refuse and the landing-site page to be on the window
            // stack right after.
            Assert.False(first.CanDoNext());
            var site = Find.WindowStack.Windows.OfType<Page_SelectLandingSite>().Single();
            Assert.Same(Planets.Mars, ScenPart_Planet.GamePlanet);
            Host.Click(r => site.ExtraOnGUI(), "Gale crater");
            Assert.Equal("GaleCrater", Page_SelectLandingSite.hoverDef.defName);
            Assert.Equal(10, Find.GameInitData.startingTile);
            // With mapSize set to 40, the map-settings preview texture is expected to be 40 pixels
            // wide.
            Find.GameInitData.mapSize = 40;
            Host.Click(r => site.ExtraOnGUI(), "Next");
            Assert.True(Page_SelectLandingSite.DoingMapSettings);
            Assert.Equal(40, ScreenshotUtil.MapTexture.width);
            Assert.True(site.CanDoNext());
            Find.WorldObjects.Add(new Settlement { def = DefDatabase<WorldObjectDef>.GetNamed("Settlement"), Tile = 10 });
            Assert.False(site.CanDoNext());
            // The refusal is reported as a message, not a letter.
            Assert.True(Message("TileOccupied"));
            Pawn pawn = StartingPawnUtility.NewGeneratedStartingPawn();
            Assert.Same(DubDef.Commander, pawn.kindDef);
            Assert.Same(Faction.OfPlayer, pawn.Faction);
            // The pawn page is drawn once only to show that it draws without throwing.
            Draw(new Page_ConfigureStartingPawns().DoWindowContents);
            Assert.Contains(SkillDefOf.Shooting, DefDatabase<SkillDef>.AllDefsListForReading);
        }

        [Fact]
        public void V3_WorldIsMarsWithItsFeatures()
        {
            Host.NewMap();
            BiomeDef mars = DefDatabase<BiomeDef>.GetNamed("MarsBiome");
            // Names are sorted before comparing, so faction creation order does not matter.
            Assert.Equal(new[] { "NASA", "PlayerColony" }, Find.FactionManager.AllFactions.Select(f => f.def.defName).OrderBy(n => n));
            Assert.All(Find.WorldGrid.tiles, t => Assert.Same(mars, t.biome));
            Assert.Equal(4, Find.WorldFeatures.features.Count);
            Assert.Equal("Gale", DefDatabase<LocationDef>.GetNamed("GaleCrater").GetFeature.cleanName);
            // Tile 10 is the Gale crater tile chosen in V2.
            Assert.All(Find.World.NaturalRockTypesIn(10), r => Assert.Equal("MarsRock", r.defName));
            Assert.Same(mars, Find.CurrentMap.Biome);
            // Checks the map's top terrain so no deep ocean is placed on the Mars biome.
            Assert.DoesNotContain(TerrainDefOf.WaterOceanDeep, Find.CurrentMap.terrainGrid.topGrid);
        }

        [Fact]
        public void V4_PlanetMoonsOrbitAndWorldDrawsSun()
        {
            Host.NewMap();
            var objects = Find.WorldObjects.worldObjects;
            Assert.Contains(objects, o => o is WorldObject_Planet && o.def == Planets.Mars);
            var moons = objects.OfType<WorldObject_Sat>().ToList();
            Assert.Equal(new[] { "Deimos", "Phobos" }, moons.Select(m => m.def.defName).OrderBy(n => n));
            Assert.Equal(2, objects.OfType<WorldObject_DustStorm>().Count());
            // moons[0] is whichever moon came first in the list. The test only checks that its
            // drawn position moves after 100 ticks.
            Vector3 before = moons[0].DrawPos;
            Start.Tick(100);
            Assert.NotEqual(before, moons[0].DrawPos);
            WorldObject_Sat phobos = moons.Single(m => m.def.defName == "Phobos");
            before = phobos.DrawPos;
            // Phobos is ticked directly 60000 times per unit of OrbitPeriod, without the game
            // loop. The test expects it to end farther from its start than the length of
            // Periapsis.
            for (int i = 0; i < 60000 * phobos.Props.OrbitPeriod; i++) phobos.Tick();
            Assert.True((phobos.DrawPos - before).magnitude > phobos.Periapsis.magnitude);
            // A save and load round trip through Host.Reload must keep the orbit state, so the
            // reloaded moon draws at the same place.
            Assert.Equal(phobos.DrawPos, Host.Reload(phobos).DrawPos);
            // Drawing the world layers once is expected to fill the static sun, mesh and stars
            // fields that the Harmony patch keeps.
            Find.World.renderer.DrawWorldLayers();
            Assert.NotNull(Harmony_DrawWorldLayers.sun);
            Assert.NotNull(Harmony_DrawWorldLayers.mesh);
            Assert.NotNull(Harmony_DrawWorldLayers.stars);
        }

        [Fact]
        public void V5_ColonyMissionStartsWithPodsLanderAndShips()
        {
            Map map = Host.NewMap(3);
            var pods = map.listerThings.AllThings.OfType<ResourceDrop>().ToList();
            // NewMap(3) is expected to drop three resource pods. pods[0] and pods[2] are checked
            // by their place in the spawn list.
            Assert.Equal(3, pods.Count);
            // Cargo names are sorted, so crate order inside the pod does not matter.
            Assert.Equal(new[] { "Crate_Aluminium", "Crate_Polymer", "Crate_Steel" }, pods[0].cargo.innerContainer.Select(t => t.def.defName).OrderBy(n => n));
            Assert.Equal(new[] { "Tech", "Tech" }, pods[2].cargo.innerContainer.Select(t => t.def.defName));
            Fleet_ShipLander lander = Lander(map);
            // The lander holds six things. Three are the crew pawns, so three are not pawns.
            Assert.Equal(6, lander.innerContainer.Count);
            var crew = lander.innerContainer.OfType<Pawn>().ToList();
            Assert.Equal(3, crew.Count);
            Assert.All(crew, p => Assert.True(p.SuitedUp()));
            // The crew manifest must list the same pawns, in the same order, as the lander's
            // container.
            Assert.Equal(crew, lander.shipref.crewManifest);
            // The states are checked in fleet list order: the start ship is landing and the second
            // ship is still preparing.
            Assert.Equal(new[] { missionStatus.Landing, missionStatus.Preparing }, Fleet.Ships.Select(s => s.missionState));
            Assert.True(OnboardCam.ViewingOnboard);
            Assert.True(map.GameConditionManager.ConditionIsActive(GameConditionDef.Named("MartianAtmosphere")));
        }

        [Fact]
        public void V6_FleetShipsBuildFlyAndLand()
        {
            Map map = Host.NewMap(3);
            ShipData start = Fleet.Ships[0], second = Fleet.Ships[1];
            // 3200 ticks are expected to cover the start lander's whole descent.
            Start.Tick(3200);
            Assert.Equal(missionStatus.Landed, start.missionState);
            Assert.True(start.landedShipRef.Spawned);
            // The landed building takes over all six things the lander carried.
            Assert.Equal(6, start.landedShipRef.GetDirectlyHeldThings().Count);
            Assert.Null(Lander(map));
            Assert.True(Letter("Ship landed"));
            Assert.Empty(map.listerThings.AllThings.OfType<Mote>());
            Assert.Equal(missionStatus.OnRoute, second.missionState);

            // A ship built here is set to Building with timer 10. Twenty ticks are then enough for
            // it to reach Preparing and post its letter.
            ShipData built = MarsShipUtil.CreateNewShip(DubDef.ShipA, false, shipConfig.Cargo);
            built.missionState = missionStatus.Building;
            built.timer = 10;
            Start.Tick(20);
            Assert.Equal(missionStatus.Preparing, built.missionState);
            Assert.True(Letter("Construction Complete"));

            // Setting timer to 1 forces the next state on the next tick: OnRoute goes to
            // EntryPhase, then EntryPhase goes to Landing.
            second.timer = 1;
            Start.Tick(1);
            Assert.Equal(missionStatus.EntryPhase, second.missionState);
            Assert.True(Letter("Entry phase"));
            second.timer = 1;
            Start.Tick(1);
            Assert.Equal(missionStatus.Landing, second.missionState);
            // The second ship's lander is spawned with the same six things.
            Assert.Equal(6, Lander(map).innerContainer.Count);
            Start.Tick(3200);
            Assert.Equal(missionStatus.Landed, second.missionState);
            // The first landed ship is still spawned after the second one lands.
            Assert.True(start.landedShipRef.Spawned);
        }

        [Fact]
        public void V7_OnboardHudTogglesAutothrottleAndCutsEngine()
        {
            Map map = Host.NewMap();
            Fleet_ShipLander lander = Lander(map);
            Assert.Same(lander, OnboardCam.Lander);
            // One draw pass records the HUD controls, so the NAV row's rect can be found.
            Draw(r => CamGirl.camgirl.OnGUI());
            Assert.Contains(Widgets.drawn, d => d.label == "NAV");
            Rect nav = Widgets.drawn.First(d => d.label == "NAV").rect;
            // A mouse-down at this offset inside the NAV row is expected to turn the autopilot
            // off. It is sent straight to OnGUI, not through Host.Click.
            Event.current = new Event { type = EventType.MouseDown, mousePosition = new Vector2(nav.x + 132.5f, nav.center.y) };
            CamGirl.camgirl.OnGUI();
            Assert.False(lander.AP);
            // The old A/T value is stored so the check holds whichever way the toggle started.
            bool at = lander.AT;
            Host.Click(r => CamGirl.camgirl.OnGUI(), "A/T");
            Assert.Equal(!at, lander.AT);
            // Cutting the engine leaves the lander falling. After 1500 ticks the ship is expected
            // to be destroyed, with a letter saying it came in too fast and the onboard view
            // closed.
            Host.Click(r => CamGirl.camgirl.OnGUI(), "CUT");
            Assert.True(lander.EngineCutoff);
            ShipData ship = lander.shipref;
            Start.Tick(1500);
            Assert.Equal(missionStatus.Destroyed, ship.missionState);
            Assert.True(lander.Destroyed);
            Assert.Contains(Find.LetterStack.letters, l => l.text.ToString().Contains("too fast"));
            Assert.False(OnboardCam.ViewingOnboard);
        }

        [Fact]
        public void V8_LandedShipLaunchesWhenTanksAreFull()
        {
            Map map = Host.NewMap(3);
            Fleet_ShipBuilding ship = LandStartShip(map);
            ShipData data = ship.ShipData;
            Assert.Equal(missionStatus.Landed, data.missionState);
            // Emptying the first compound of the air tank should block launch: the state stays
            // Landed and the O2 message is shown.
            ship.o2AirTank.compound[0] = 0;
            Command_Action launch = ship.GetGizmos().OfType<Command_Action>().First(c => c.defaultLabel == "Launch");
            launch.action();
            Assert.Equal(missionStatus.Landed, data.missionState);
            Assert.True(Message("O2 below 50% required for launch"));

            // The colonist stands one cell south of the interaction cell. The "Enter ILAV" option
            // then moves it into the ship within 150 ticks.
            Pawn pawn = Host.Colonist(map, ship.InteractionCell + IntVec3.South);
            FloatMenuOption enter = ship.GetFloatMenuOptions(pawn).Single(o => o.Label == "Enter ILAV");
            enter.action();
            Start.Tick(150);
            Assert.False(pawn.Spawned);
            Assert.Contains(pawn, ship.GetDirectlyHeldThings());

            // Fills every tank the launch check reads, and the battery, so the same launch action
            // now starts Launching.
            ship.o2AirTank.compound[0] = ship.o2AirTank.cap(0);
            data.o2FuelTank = data.o2FuelTankCap;
            data.ch4FuelTank = data.ch4FuelTankCap;
            ship.batt.AddEnergy(99999f);
            launch.action();
            Assert.Equal(missionStatus.Launching, data.missionState);
            // The seed is fixed so the launch outcome is the same on every run and "Launch
            // success" can be asserted.
            Rand.Seed = 1;
            Start.Tick(3000);
            Assert.False(ship.Spawned);
            Assert.Equal(missionStatus.Returning, data.missionState);
            Assert.True(Letter("Launch success"));
            // The pawn that boarded while landed is carried into the ship's crew manifest.
            Assert.Contains(pawn, data.crewManifest);
        }

        [Fact]
        public void V9_FleetTabBuildsAndRenamesShips()
        {
            Map map = Host.NewMap(3);
            var tab = new MainTabWindow_Fleet();
            Find.WindowStack.Add(tab);
            int count = Fleet.Ships.Count;
            // "Build Ship" opens the config dialog. Its name is typed straight into ShipName
            // before "Start construction" is clicked.
            Host.Click(tab.DoWindowContents, "Build Ship");
            var dialog = Find.WindowStack.Windows.OfType<Dialog_PickShipBuildConfig>().Single();
            dialog.ShipName = "Bradbury";
            Host.Click(dialog.DoWindowContents, "Start construction");
            ShipData built = Fleet.Ships.Last();
            Assert.Equal(count + 1, Fleet.Ships.Count);
            Assert.Equal("Bradbury", built.shipName);
            Assert.Equal(missionStatus.Building, built.missionState);
            // Starting construction adds one Building ship with that name and closes the dialog.
            Assert.DoesNotContain(dialog, Find.WindowStack.Windows);

            var rename = new Dialog_RenameShip(built);
            // A name already used by another ship is rejected, and a new one is accepted.
            Assert.False(rename.NameIsValid(Fleet.Ships[0].shipName).Accepted);
            Assert.True(rename.NameIsValid("Sagan").Accepted);

            Fleet_ShipBuilding ship = LandStartShip(map);
            Find.Selector.ClearSelection();
            Find.Selector.Select(ship);
            // Each inspector tab of the landed ship is created and drawn once with the ship
            // selected, to show that none of them throws.
            foreach (System.Type type in ship.def.inspectorTabs)
                Draw(r => ((ITab)System.Activator.CreateInstance(type)).FillTab());
        }

        [Fact]
        public void V10_CratesHoldCargoAndGiveItUp()
        {
            Map map = Host.NewMap();
            // Host.Spawn gives the crate the player faction when its def allows one.
            var crate = (StorageBox)Host.Spawn("Crate_Aluminium", map, map.Center);
            Thing alu = crate.cargo.innerContainer.Single();
            Assert.Equal("Aluminium", alu.def.defName);
            Assert.Equal(75, alu.stackCount);
            // The expected mass is 76 while the aluminium stack is 75. The CargoMassStat part's
            // explanation is expected to start with "Contents:".
            Assert.Equal(76f, crate.GetStatValue(StatDefOf.Mass));
            Assert.StartsWith("Contents:", StatDefOf.Mass.parts.OfType<CargoMassStat>().Single().ExplanationPart(StatRequest.For(crate)));

            Pawn pawn = Host.Colonist(map, map.Center + IntVec3.East * 3);
            // Marking the aluminium for taking makes the crate a work target for
            // WorkGiver_TakeFromContainer.
            CompCargo.ToggleDesignation(alu, true);
            var giver = new WorkGiver_TakeFromContainer();
            Assert.Contains(crate, giver.PotentialWorkThingsGlobal(pawn));
            Assert.True(giver.HasJobOnThing(pawn, crate));
            pawn.jobs.StartJob(giver.JobOnThing(pawn, crate));
            // Within 400 ticks the job puts the aluminium on the map. The emptied crate's label is
            // then expected to end with " Empty".
            Start.Tick(400);
            Assert.True(alu.Spawned);
            Assert.Empty(crate.cargo.innerContainer);
            Assert.EndsWith(" Empty", crate.Label);

            var rations = (StorageBox)Host.Spawn("Rations", map, map.Center + IntVec3.North * 3);
            Assert.Equal("RationPack", rations.DispensableDef.defName);
            Assert.True(rations.CanDispenseNow);
            // A crate of non-food cargo has no dispensable def.
            Assert.Null(crate.DispensableDef);
            // A Tech crate made with ThingMaker is not spawned but already holds a minified solar
            // generator.
            var tech = (StorageBox)ThingMaker.MakeThing(CargoDef.Tech);
            Assert.Equal("SolarGenerator", ((MinifiedThing)tech.cargo.innerContainer.Single()).InnerThing.def.defName);
        }

        [Fact]
        public void V10_ColonistEatsFromARationCrate()
        {
            Map map = Host.NewMap();
            var crate = (StorageBox)Host.Spawn("Rations", map, map.Center);
            // An aluminium crate is also placed nearby, so the food search has a non-food crate to
            // skip.
            Host.Spawn("Crate_Aluminium", map, map.Center + IntVec3.West * 3);
            Pawn pawn = Host.Colonist(map, map.Center + IntVec3.East * 3);
            // Low food makes FoodUtility pick a source. The test expects the ration crate, with
            // RationPack as the food def.
            pawn.needs.food.CurLevel = 0.1f;
            Assert.Same(crate, FoodUtility.BestFoodSourceOnMap(pawn, pawn, false, out ThingDef food));
            Assert.Equal("RationPack", food.defName);
            crate.GetFloatMenuOptions(pawn).Single(o => o.Label == "EatFromContainer").action();
            Start.Tick(600);
            // After the eating job, 29 ration items are expected to remain across all stacks in
            // the crate.
            Assert.Equal(29, crate.cargo.innerContainer.Sum(t => t.stackCount));
            Assert.True(pawn.needs.food.CurLevel > 0.1f);
        }

        [Fact]
        public void V6_MissionStatesFollowTheirTimers()
        {
            Host.NewMap();
            // Each call adds a new Crew ship in the given state with the given timer. All of them
            // are advanced by the same ticks below.
            ShipData Ship(missionStatus state, int timer)
            {
                ShipData s = MarsShipUtil.CreateNewShip(DubDef.ShipA, false, shipConfig.Crew);
                s.missionState = state;
                s.timer = timer;
                return s;
            }
            ShipData paused = Ship(missionStatus.Preparing, 5), fueling = Ship(missionStatus.Fueling, 0);
            ShipData back = Ship(missionStatus.Returning, 1), waiting = Ship(missionStatus.EntryPhase, 1);
            // A paused ship keeps its timer: after five ticks it is still 5.
            paused.paused = true;
            // A returning ship with an empty manifest is expected to come back as Preparing with
            // three crew and a Reentry letter.
            back.crewManifest.Clear();
            // The seed is fixed so the random parts of the state changes repeat on every run.
            Rand.Seed = 1;
            Start.Tick(5);
            Assert.Equal(5, paused.timer);
            Assert.Equal(missionStatus.GoForLaunch, fueling.missionState);
            Assert.Equal(missionStatus.Preparing, back.missionState);
            Assert.Equal(3, back.crewManifest.Count);
            Assert.True(Letter("Reentry"));
            // The EntryPhase ship is expected to stay in EntryPhase after five ticks, with exactly
            // one lander on the current map.
            Assert.Equal(missionStatus.EntryPhase, waiting.missionState);
            Assert.Single(Find.CurrentMap.listerThings.AllThings.OfType<Fleet_ShipLander>());
        }

        [Fact]
        public void V6_LanderTouchingCargoIsLost()
        {
            Map map = Host.NewMap(3);
            Fleet_ShipLander lander = Lander(map);
            ShipData ship = lander.shipref;
            // An aluminium stack spawned under the lander makes Landed return false. The ship is
            // then destroyed, has no landed building and gets an obstacle letter.
            Host.Spawn("Aluminium", map, lander.Position);
            Assert.False(ship.Landed(lander, lander.Position, Vector3.zero, 0f));
            Assert.Equal(missionStatus.Destroyed, ship.missionState);
            Assert.True(lander.Destroyed);
            Assert.Null(ship.landedShipRef);
            Assert.Contains(Find.LetterStack.letters, l => l.text.ToString().Contains("hit an obstacle"));
        }

        [Fact]
        public void V8_ShipGizmosFuelAndAbortLaunch()
        {
            Map map = Host.NewMap(3);
            Fleet_ShipBuilding ship = LandStartShip(map);
            ShipData data = ship.ShipData;
            // Gizmos are fetched again on each call because their labels change with the state,
            // such as Begin Fueling changing to Stop Fueling.
            Command_Action Gizmo(string label) => ship.GetGizmos().OfType<Command_Action>().Single(c => c.defaultLabel == label);
            Gizmo("Begin Fueling").action();
            Assert.Equal(missionStatus.Fueling, data.missionState);
            // The O2 tank is emptied after fueling starts, so a positive level after 120 ticks
            // shows fuel flowing in.
            data.o2FuelTank = 0;
            Start.Tick(120);
            Assert.True(data.o2FuelTank > 0);
            Gizmo("Stop Fueling").action();
            Assert.Equal(missionStatus.Landed, data.missionState);
            data.o2FuelTank = data.o2FuelTankCap;
            ship.batt.AddEnergy(99999f);
            Gizmo("Launch").action();
            Assert.Equal(missionStatus.Launching, data.missionState);
            // Abort during Launching returns the ship to Landed. After 600 more ticks it is still
            // spawned.
            Gizmo("Abort").action();
            Assert.Equal(missionStatus.Landed, data.missionState);
            Start.Tick(600);
            Assert.True(ship.Spawned);
            // The ship is selected before its status gizmo is drawn.
            Find.Selector.ClearSelection();
            Find.Selector.Select(ship);
            // The gizmo is found by type name. After the large AddEnergy, it is expected to draw
            // "BATT 100.00%".
            Gizmo status = ship.GetGizmos().Single(g => g.GetType().Name == "ShipGizmo");
            Draw(r => status.GizmoOnGUI(Vector2.zero, 300f, default));
            Assert.Contains(Widgets.drawn, d => d.label == "BATT 100.00%");
        }

        [Fact]
        public void V9_FleetTabSuspendsAndReconfiguresAShip()
        {
            Host.NewMap();
            var tab = new MainTabWindow_Fleet();
            Find.WindowStack.Add(tab);
            // Ships[1] is the second fleet ship made by NewMap. Its timer is saved to check the
            // reconfigure delay.
            ShipData ship = Fleet.Ships[1];
            tab.selectedShip = ship;
            int timer = ship.timer;
            Host.Click(tab.DoWindowContents, "Suspend");
            Assert.Equal(missionStatus.Suspended, ship.missionState);
            Assert.True(ship.paused);
            Host.Click(tab.DoWindowContents, "Configuration");
            var config = Find.WindowStack.Windows.OfType<Dialog_PickShipConfig>().Single();
            // After the "Crew" and "Accept" clicks, the test expects the ship to be Cargo, its
            // timer to be 300000 higher and its crew manifest to be empty.
            Host.Click(config.DoWindowContents, "Crew");
            Host.Click(config.DoWindowContents, "Accept");
            Assert.Equal(shipConfig.Cargo, ship.ShipConfig);
            Assert.Equal(timer + 300000, ship.timer);
            Assert.Empty(ship.crewManifest);
            // Continue turns a suspended ship back into Preparing and clears paused.
            Host.Click(tab.DoWindowContents, "Continue");
            Assert.Equal(missionStatus.Preparing, ship.missionState);
            Assert.False(ship.paused);
        }

        [Fact]
        public void V9_FleetTabSwapsCrew()
        {
            Host.NewMap();
            var tab = new MainTabWindow_Fleet();
            Find.WindowStack.Add(tab);
            // The first living world pawn is the one the test expects the pick dialog to offer
            // first.
            Pawn other = Find.World.worldPawns.AllPawnsAlive.First();
            ShipData ship = MarsShipUtil.CreateNewShip(DubDef.ShipA, false, shipConfig.Crew);
            Pawn old = ship.crewManifest[0];
            tab.selectedShip = ship;
            // Clicking the crew member's label selects that pawn in the tab, and "Swap crew" then
            // opens the colonist picker.
            Host.Click(tab.DoWindowContents, old.LabelShort);
            Host.Click(tab.DoWindowContents, "Swap crew");
            var dialog = Find.WindowStack.Windows.OfType<Dialog_PickColonist>().Single();
            int count = ship.crewManifest.Count;
            Host.Click(dialog.DoWindowContents, "Choose");
            Assert.DoesNotContain(old, ship.crewManifest);
            Assert.Contains(other, ship.crewManifest);
            // A second Choose in the same dialog is expected to leave the crew size unchanged.
            Host.Click(dialog.DoWindowContents, "Choose");
            Assert.Equal(count, ship.crewManifest.Count);
        }

        [Fact]
        public void V9_ShipCrewTabKeepsWhatIsTyped()
        {
            Map map = Host.NewMap(3);
            Fleet_ShipBuilding ship = LandStartShip(map);
            Find.Selector.Select(ship);
            var tab = (ITab_ShipCrew)System.Activator.CreateInstance(ship.def.inspectorTabs.Single(t => t == typeof(ITab_ShipCrew)));
            // Text set before drawing must survive a draw pass of the crew tab.
            tab.searchString = "Dr.";
            Draw(r => tab.FillTab());
            Assert.Equal("Dr.", tab.searchString);
        }

        [Fact]
        public void V9_LandedShipDropsCargo()
        {
            Map map = Host.NewMap(3);
            Fleet_ShipBuilding ship = LandStartShip(map);
            Thing first = ship.GetDirectlyHeldThings()[0];
            ship.GetGizmos().OfType<Command_Action>().Single(c => c.defaultLabel == "Drop cargo").action();
            var dialog = Find.WindowStack.Windows.OfType<Dialog_PickCargoToExtract>().Single();
            // The button label carries the amount: the stack size clamped to 1..10. For example, a
            // stack of 75 gives "Drop 10" and a stack of 3 gives "Drop 3".
            Host.Click(dialog.DoWindowContents, "Drop " + Mathf.Clamp(first.stackCount, 1, 10));
            // Dropped cargo is expected on the map within 6 cells of the ship, and the ship then
            // holds five things instead of six.
            Assert.Contains(map.listerThings.AllThings, t => t.def == first.def && (t.Position - ship.Position).LengthHorizontal < 6f);
            Assert.Equal(5, ship.GetDirectlyHeldThings().Count);
        }

        [Fact]
        public void V8_DestroyedShipLeavesItsCrewOnTheMap()
        {
            Map map = Host.NewMap(3);
            Fleet_ShipBuilding ship = LandStartShip(map);
            // The crew is listed before the damage, because the ship's container goes away when
            // the ship is destroyed.
            var crew = ship.GetDirectlyHeldThings().OfType<Pawn>().ToList();
            // One large bomb hit destroys the ship. Its mission state becomes Destroyed, and each
            // crew pawn ends up spawned and downed.
            ship.TakeDamage(new DamageInfo(DamageDefOf.Bomb, 99999f));
            Assert.True(ship.Destroyed);
            Assert.Equal(missionStatus.Destroyed, ship.ShipData.missionState);
            Assert.All(crew, p => Assert.True(p.Spawned && p.Downed));
        }
    }
}
