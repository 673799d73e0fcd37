/*
 * Runs xUnit checks on a simulated map covering hazard incidents, dust, work jobs, schedules,
 * content lock-down, power connections and several pawn behaviours. Each test builds a new map
 * with Host.NewMap, spawns things and pawns through Host, and triggers incidents or work givers
 * through the static helpers below. It then advances the simulation with Example.Start.Tick and
 * asserts on map, pawn and world state. The helpers keep no state of their own. Shared state lives
 * in the map, the world object list, the letter stack, the tick counter and the log, so assertions
 * that read the last letter or last storm expect the incident just fired to be the newest entry.
 */
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using ValtaVex;
using Verse;
using Verse.AI;
using Xunit;

namespace Tests
{
    public class HazardTests
    {
        /// <summary>
        /// Looks the incident up by defName and calls its worker's TryExecute directly against the
        /// map, skipping any storyteller scheduling. The returned flag is the worker's own answer,
        /// so false means the incident refused to run.
        /// </summary>
        static bool Fire(string incident, Map map, bool forced = false) =>
            DefDatabase<IncidentDef>.GetNamed(incident).Worker.TryExecute(new IncidentParms { target = map, forced = forced });

        /// <summary>
        /// Asks the named scanner work giver for a job for this pawn and starts it at once, so the
        /// ticks that follow execute it. A null result means no target qualified and nothing was
        /// started, which tests use to check refusals.
        /// </summary>
        static Job Work(Pawn pawn, string giver)
        {
            Job job = ((WorkGiver_Scanner)DefDatabase<WorkGiverDef>.GetNamed(giver).Worker).TryGiveJob(pawn);
            if (job != null) pawn.jobs.StartJob(job);
            return job;
        }

        /// <summary>
        /// Places an air outlet with a gas tank one cell east of it. The tank's stored amount and
        /// capacity for the given slot are both set to amount, so the tank reads as full in that
        /// slot.
        /// </summary>
        static Building_AirOutlet Outlet(Map map, int gas, float amount)
        {
            var outlet = (Building_AirOutlet)Host.Spawn("airOutlet", map, new IntVec3(5, 0, 20));
            var tank = Host.Spawn("GasTank", map, new IntVec3(6, 0, 20)).TryGetComp<CompStorageTank>();
            // One tick runs between spawning and filling, so the fill is written only after the
            // new buildings have been through a tick.
            Example.Start.Tick(1);
            tank.compound[gas] = tank.capacity[gas] = amount;
            return outlet;
        }

        /// <summary>
        /// All 24 hourly slots get the same assignment, so the pawn's block is the same at any hour
        /// and priority checks do not depend on the game clock.
        /// </summary>
        static Pawn Scheduled(Map map, TimeAssignmentDef block)
        {
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 10));
            for (int h = 0; h < 24; h++) pawn.timetable.SetAssignment(h, block);
            return pawn;
        }

        /// <summary>
        /// Returns the last dust storm in the world object list, or null if there is none. Tests
        /// call it right after firing a storm incident and expect that storm to be the new one.
        /// </summary>
        static WorldObject_DustStorm Storm() => Find.WorldObjects.worldObjects.OfType<WorldObject_DustStorm>().LastOrDefault();

        [Fact]
        public void V17_DustStormArrivesAndDirtiesSolarPanels()
        {
            Map map = Host.NewMap();
            var dust = map.GetComponent<MapComp_Dust>().DustGrid;
            var panel = Host.Spawn("SolarGenerator", map, new IntVec3(5, 0, 5));
            var solar = panel.TryGetComp<ValtaVex.CompPowerPlantSolar>();
            IntVec3 roofed = new IntVec3(20, 0, 20);
            map.roofGrid.SetRoof(roofed, RoofDefOf.RoofConstructed);
            Assert.True(Fire("MajorDustStorm", map));
            var storm = Storm();
            Assert.True(storm.big);
            // Period 10 makes the storm arrive within the ten ticks below instead of waiting out
            // its normal period. After arrival the storm must be gone from the world list and must
            // have set the map's weather to MajorDustStorm.
            storm.period = 10;
            // Every cell starts at 50, so any cell the storm touched will read something other
            // than 50 afterwards.
            System.Array.Fill(dust.Grid, 50f);
            Example.Start.Tick(10);
            Assert.Same(DubDef.MajorDustStorm, map.weatherManager.curWeather);
            Assert.DoesNotContain(storm, Find.WorldObjects.worldObjects);
            Example.Start.Tick(1000);
            // The roofed cell must still read exactly 50 after 1000 ticks, while more than 800
            // other cells must have changed. This shows the storm skips cells under a constructed
            // roof.
            Assert.Equal(50, dust.ValueAt(roofed));
            Assert.True(dust.Grid.Count(v => v != 50f) > 800);
            Assert.True(solar.dirtTracker > 0);
            // Sky glow is pinned to 1 before each power reading, so the two readings differ only
            // by panel dirt.
            map.skyManager.curSkyGlowInt = 1f;
            float dirty = solar.DesiredPowerOutput;
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 10));
            // The panel's cell goes into the home area before the CleanEquipment giver is asked,
            // and the giver must then offer a job. Thirty ticks later the job must have succeeded
            // and the dirt tracker must be back to 0.
            map.areaManager.Home[panel.Position] = true;
            Assert.NotNull(Work(pawn, "CleanEquipment"));
            Example.Start.Tick(30);
            Assert.Equal(JobCondition.Succeeded, pawn.jobs.lastJobEndCondition);
            Assert.Equal(0f, solar.dirtTracker);
            map.skyManager.curSkyGlowInt = 1f;
            // A clean panel at full glow must give 1700 to one decimal place, and the dirty
            // reading taken earlier must be below that.
            Assert.Equal(1700f, solar.DesiredPowerOutput, 1);
            Assert.True(dirty < 1700f);
        }

        [Fact]
        public void DustDevilsSweepDustAndStormsNeedAMapAndWeather()
        {
            Map map = Host.NewMap();
            var dust = map.GetComponent<MapComp_Dust>().DustGrid;
            System.Array.Fill(dust.Grid, 50f);
            // Three hundred ticks with no weather or devils must leave every cell at 50, so dust
            // does not shift on its own.
            Example.Start.Tick(300);
            Assert.All(dust.Grid, v => Assert.Equal(50f, v));
            Assert.True(Fire("DustDevils", map));
            var devils = map.listerThings.AllThings.OfType<DustDevil>().ToList();
            // DustDevils must spawn two or three devils. After 40 ticks the cell under the first
            // devil must read 0, and after 700 more ticks every devil must have been destroyed.
            Assert.InRange(devils.Count, 2, 3);
            Example.Start.Tick(40);
            Assert.Equal(0, dust.ValueAt(devils[0].Position));
            Example.Start.Tick(700);
            Assert.All(devils, d => Assert.True(d.Destroyed));
            System.Array.Fill(dust.Grid, 50f);
            // Spawning a wall zeroes the dust on its cell at once, with no tick needed.
            Host.Spawn("Wall", map, new IntVec3(3, 0, 3));
            Assert.Equal(0, dust.ValueAt(new IntVec3(3, 0, 3)));
            // A bomb blast of radius 2 centred on (20,20) must clear (21,20), one cell away, and
            // leave (24,20), four cells away, at 50.
            GenExplosion.DoExplosion(new IntVec3(20, 0, 20), map, 2f, DamageDefOf.Bomb, null);
            Assert.Equal(0, dust.ValueAt(new IntVec3(21, 0, 20)));
            Assert.Equal(50, dust.ValueAt(new IntVec3(24, 0, 20)));
            Assert.True(Fire("DustStorm", map));
            var storm = Storm();
            Assert.False(storm.big);
            // A plain DustStorm is not big, its period lies between 60000 and 120000 ticks
            // inclusive, and it posts a letter labelled Dust storm.
            Assert.InRange(storm.period, 60000, 120000);
            Assert.Equal("Dust storm", Find.LetterStack.letters.Last().label);
            // The storm is sent to a tile other than the map's and expires after 5 ticks. It must
            // leave the world list without setting this map's weather to DustStorm.
            storm.destinationTile = map.Tile + 1;
            storm.period = 5;
            Example.Start.Tick(6);
            Assert.DoesNotContain(storm, Find.WorldObjects.worldObjects);
            Assert.NotSame(DubDef.DustStorm, map.weatherManager.curWeather);
        }

        [Fact]
        public void DustGridSurvivesSaveAndLoad()
        {
            Map map = Host.NewMap();
            var dust = map.GetComponent<MapComp_Dust>();
            dust.DustGrid.SetAt(new IntVec3(4, 0, 4), 37.5f);
            // Saves the component into an in-memory element through Scribe, then loads that
            // element into a fresh component for the same map. Each side needs the order init,
            // ExposeData, finalize.
            Scribe.saver.InitSaving(null, "dust");
            dust.ExposeData();
            var saved = Scribe.saver.FinalizeSaving();
            var back = new MapComp_Dust(map);
            Scribe.loader.InitLoadingFromElement(saved);
            back.ExposeData();
            Scribe.loader.FinalizeLoading();
            // The reloaded cell must match 37.5 to two decimal places, and the count of nonzero
            // cells must be unchanged, so no other cell gains or loses dust in the round trip.
            Assert.Equal(37.5f, back.DustGrid.ValueAtFloat(new IntVec3(4, 0, 4)), 2);
            Assert.Equal(dust.DustGrid.Grid.Count(v => v > 0), back.DustGrid.Grid.Count(v => v > 0));
        }

        [Fact]
        public void V18_HazardIncidentsDoTheirHarm()
        {
            Map map = Host.NewMap();
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 10));
            // Accidents must lower the colonist's hit points and post a letter labelled accident.
            Assert.True(Fire("Accidents", map));
            Assert.True(pawn.HitPoints < pawn.MaxHitPoints);
            Assert.Equal("accident", Find.LetterStack.letters.Last().label);

            var suit = (Apparel_EVAsuit)ThingMaker.MakeThing(ThingDef.Named("Apparel_EVAsuit"));
            pawn.apparel.Wear(suit);
            // SuitBreach must drop the worn suit below 5000 o2 and below 1000 pressure.
            Assert.True(Fire("SuitBreach", map));
            Assert.True(suit.o2 < 5000f && suit.pressure < 1000f);

            var air = map.GetComponent<MapComponent_Air>();
            var door = (Building_Door)Host.Spawn("Airlock", map, new IntVec3(20, 0, 20));
            // Index of the cell the airlock faces, found from its position plus its rotation's
            // facing cell. Two CG entries for that index are set to 1000 before Blowout fires. The
            // incident must then destroy the door and post a Decompression letter.
            int inside = map.cellIndices.CellToIndex(door.Position + door.Rotation.FacingCell);
            air.CG[0, inside] = air.CG[2, inside] = 1000f;
            Assert.True(Fire("Blowout", map));
            Assert.True(door.Destroyed);
            Assert.Equal("Decompression", Find.LetterStack.letters.Last().label);

            // With 20000 in tank slot 4, ToxicVenting must set the outlet's toxicincident flag and
            // break it down. The refusal test below puts 10000 in the same slot and expects the
            // incident to refuse.
            var outlet = Outlet(map, 4, 20000f);
            Assert.True(Fire("ToxicVenting", map));
            Assert.True(outlet.toxicincident && outlet.IsBrokenDown());

            // Hit points are summed over all colonist buildings before and after, so the check
            // holds whichever building buildingDamage picks. Exactly 25 must be lost in total.
            int hp = map.listerBuildings.allBuildingsColonist.Sum(b => b.HitPoints);
            Assert.True(Fire("buildingDamage", map));
            Assert.Equal(hp - 25, map.listerBuildings.allBuildingsColonist.Sum(b => b.HitPoints));

            // A new ship set to Building must have its timer raised by 36000 to 96000 ticks
            // inclusive when ConstructionSetback fires.
            var ship = MarsShipUtil.CreateNewShip(DubDef.ShipA, false, shipConfig.Crew);
            ship.missionState = missionStatus.Building;
            int timer = ship.timer;
            Assert.True(Fire("ConstructionSetback", map));
            Assert.InRange(ship.timer - timer, 36000, 96000);
            // Once the ship is switched to Preparing, MissionScrub must add exactly 60000 to the
            // summed timers of every preparing ship in the fleet. For example, if this is the only
            // preparing ship, its own timer rises by 60000. The list is built before firing, so
            // the same ships are summed both times.
            ship.missionState = missionStatus.Preparing;
            var preparing = Find.World.GetComponent<WorldComp_Fleet>().Ships.Where(x => x.missionState == missionStatus.Preparing).ToList();
            int timers = preparing.Sum(x => x.timer);
            Assert.True(Fire("MissionScrub", map));
            Assert.Equal(timers + 60000, preparing.Sum(x => x.timer));
        }

        [Fact]
        public void HazardIncidentsRefuseWhenNothingQualifies()
        {
            // The map starts with no pawns, and the first refusal checks Accidents against that
            // empty map.
            Map map = Host.NewMap(2);
            Assert.Empty(map.mapPawns.AllPawns);
            Assert.False(Fire("Accidents", map));
            // Each step adds a single thing, and the next incident must still refuse. An animal
            // alone and then a colonist without a suit give SuitBreach nothing, and a lone airlock
            // gives Blowout nothing.
            GenSpawn.Spawn(Host.Animal(), new IntVec3(12, 0, 12), map);
            Assert.False(Fire("SuitBreach", map));
            Host.Colonist(map, new IntVec3(10, 0, 10));
            Assert.False(Fire("SuitBreach", map));
            Host.Spawn("Airlock", map, new IntVec3(20, 0, 20));
            Assert.False(Fire("Blowout", map));
            // An outlet with 10000 in slot 4 must neither fire ToxicVenting nor set its
            // toxicincident flag. ConstructionSetback is then fired with no ship set to Building
            // here and must refuse.
            var outlet = Outlet(map, 4, 10000f);
            Assert.False(Fire("ToxicVenting", map));
            Assert.False(outlet.toxicincident);
            Assert.False(Fire("ConstructionSetback", map));
        }

        [Fact]
        public void V19_DigSandGivesIcySandbagsThatFeedTheExtractor()
        {
            Map map = Host.NewMap();
            IntVec3 c = new IntVec3(12, 0, 12);
            map.terrainGrid.SetTerrain(c, DubDef.IcyRegolith);
            var des = DubDef.Blueprints.resolvedDesignators.OfType<Designator_DigIcySand>().Single();
            // Icy regolith can be designated once, and a second designation of the same cell is
            // rejected. Plain regolith is rejected, and an icy cell at x = 1 is refused with the
            // reason TooCloseToMapEdge.
            Assert.True(des.CanDesignateCell(c).Accepted);
            des.DesignateSingleCell(c);
            Assert.False(des.CanDesignateCell(c).Accepted);
            map.terrainGrid.SetTerrain(c + IntVec3.East, DubDef.Regolith);
            Assert.False(des.CanDesignateCell(c + IntVec3.East).Accepted);
            map.terrainGrid.SetTerrain(new IntVec3(1, 0, 12), DubDef.IcyRegolith);
            Assert.Equal("TooCloseToMapEdge", des.CanDesignateCell(new IntVec3(1, 0, 12)).Reason);
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 10));
            // ConstructDigSand must find the designated cell. After 400 ticks the cell must be
            // plain regolith, and exactly one IceSandBag stack of 30 must lie on the map.
            Assert.NotNull(Work(pawn, "ConstructDigSand"));
            Example.Start.Tick(400);
            Assert.Same(DubDef.Regolith, map.terrainGrid.TerrainAt(c));
            Thing bags = map.listerThings.ThingsOfDef(DubDef.IceSandBag).Single();
            Assert.Equal(30, bags.stackCount);
            var miwex = (Building_IceCrystalExtractor)Host.Spawn("MIWEX", map, new IntVec3(20, 0, 20));
            // LoadSandbags must carry the whole stack into the extractor, raising slush by exactly
            // 30 and destroying the stack.
            Assert.NotNull(Work(pawn, "LoadSandbags"));
            Example.Start.Tick(300);
            Assert.Equal(30, miwex.slush);
            Assert.True(bags.Destroyed);
            Thing more = Host.Spawn("IceSandBag", map, new IntVec3(8, 0, 8));
            // At slush 251 the giver offers no job. Back at 0, it targets the newly spawned bag at
            // (8,8) as targetB.
            miwex.slush = 251;
            Assert.Null(Work(pawn, "LoadSandbags"));
            miwex.slush = 0;
            Assert.Same(more, Work(pawn, "LoadSandbags").targetB.Thing);
        }

        [Fact]
        public void V20_TunnelSketchCostsAluminiumAndPlacesBlueprints()
        {
            Map map = Host.NewMap();
            // Exactly three hab sketches must exist, in this order. The tunnel at index 1 must
            // have its designator among the blueprint designators.
            Assert.Equal(new[] { "HAB 1", "Tunnel", "HAB 2" }, SketchFactory.HabSketches.Select(s => s.Label));
            Sketchbook tunnel = SketchFactory.HabSketches[1];
            Assert.Contains(tunnel.designator, DubDef.Blueprints.resolvedDesignators);
            // Single throws unless exactly one cost entry is aluminium, and that entry must be
            // 120.
            var cost = tunnel.costCached().Single(c => c.thingDef == DubDef.Aluminium);
            Assert.Equal(120, cost.count);
            Designator_Sketch des = tunnel.designator;
            // The map centre accepts the sketch and (1,1) near the corner does not. Designating at
            // the centre must place 40 PolymerTile, 24 Wall and 2 Airlock blueprints, counted by
            // each blueprint's entityDefToBuild defName.
            Assert.True(des.CanDesignateCell(map.Center).Accepted);
            Assert.False(des.CanDesignateCell(new IntVec3(1, 0, 1)).Accepted);
            des.DesignateSingleCell(map.Center);
            Assert.Equal(new[] { 40, 24, 2 }, new[] { "PolymerTile", "Wall", "Airlock" }.Select(n => map.listerThings.AllThings.OfType<Blueprint>().Count(b => b.def.entityDefToBuild.defName == n)));
        }

        [Fact]
        public void V21_SchedulePrioritiesFollowFitnessAndEvaBlocks()
        {
            Map map = Host.NewMap();
            Pawn fit = Scheduled(map, DubDef.Fitness), eva = Scheduled(map, DubDef.EVA), free = Scheduled(map, TimeAssignmentDefOf.Anything);
            // fit and free are set tired at rest 0.1, free is also low on joy at 0.1, and eva
            // keeps its default needs.
            fit.needs.rest.CurLevel = free.needs.rest.CurLevel = 0.1f;
            free.needs.joy.CurLevel = 0.1f;
            var work = new JobGiver_Work();
            var rest = new JobGiver_GetRest();
            // Expected work priority is 2 under Fitness and 9 under EVA. Expected rest priority is
            // 0 under Fitness despite low rest, and 8 under Anything.
            Assert.Equal(2f, work.GetPriority(fit));
            Assert.Equal(9f, work.GetPriority(eva));
            Assert.Equal(0f, rest.GetPriority(fit));
            Assert.Equal(8f, rest.GetPriority(free));
            // After one tick of the rest job, free must be resting and its joy priority must be 0.
            // Moving the game clock to tick 120000 changes the same pawn's joy priority to 6.
            free.jobs.StartJob(rest.TryGiveJob(free));
            Example.Start.Tick(1);
            Assert.True(free.needs.rest.Resting);
            Assert.Equal(0f, new ThinkNode_Priority_GetJoy().GetPriority(free));
            Find.TickManager.ticksGameInt = 120000;
            Assert.Equal(6f, new ThinkNode_Priority_GetJoy().GetPriority(free));
        }

        [Fact]
        public void V21_InspectPaneSetsAPawnsTimetable()
        {
            Pawn p = Scheduled(Host.NewMap(), TimeAssignmentDefOf.Anything);
            // A mouse-down at (100,10) is set as the current GUI event before the pane is drawn.
            // The pane must handle that click by setting timetable slot 1 to Work.
            UnityEngine.Event.current = new UnityEngine.Event { type = UnityEngine.EventType.MouseDown, mousePosition = new UnityEngine.Vector2(100f, 10f) };
            InspectPaneFiller.DoPaneContentsFor(p, new UnityEngine.Rect(0, 0, 900, 700));
            Assert.Same(TimeAssignmentDefOf.Work, p.timetable.times[1]);
        }

        [Fact]
        public void V21_OpenRoofMakesRoomOutdoorsWhereNoFireStarts()
        {
            Map map = Host.NewMap();
            // Walls on the edge of a 5 by 5 square around the centre enclose a 3 by 3 room, and
            // each of the inner 3 by 3 cells gets a constructed roof.
            foreach (IntVec3 c in CellRect.CenteredOn(map.Center, 2).EdgeCells) Host.Spawn("Wall", map, c);
            foreach (IntVec3 c in CellRect.CenteredOn(map.Center, 1).Cells) map.roofGrid.SetRoof(c, RoofDefOf.RoofConstructed);
            Room room = map.Center.GetRoom(map);
            Assert.False(room.UsesOutdoorTemperature);
            // While the room is roofed and indoors, fire can start at its centre and next to it.
            // Cell (3,3), outside the walls, has zero chance.
            Assert.True(FireUtility.ChanceToStartFireIn(map.Center, map) > 0f);
            Assert.True(FireUtility.TryStartFireIn(map.Center + IntVec3.East, map, 0.5f));
            Assert.Equal(0f, FireUtility.ChanceToStartFireIn(new IntVec3(3, 0, 3), map));
            // Removing the roof from one inner cell must make the whole room use outdoor
            // temperature, and the chance at the centre must drop to 0. The fire started earlier
            // must be gone within 150 ticks.
            map.roofGrid.SetRoof(map.Center + IntVec3.North, null);
            Assert.True(map.Center.GetRoom(map).UsesOutdoorTemperature);
            Assert.Equal(0f, FireUtility.ChanceToStartFireIn(map.Center, map));
            Example.Start.Tick(150);
            Assert.Empty(map.listerThings.AllThings.OfType<Fire>());
            // A door opened by hand by a colonist standing next to it must be open after 24 ticks
            // and closed again 2 ticks later.
            var door = (Building_Door)Host.Spawn("Door", map, new IntVec3(5, 0, 5));
            door.StartManualOpenBy(Host.Colonist(map, new IntVec3(5, 0, 6)));
            Example.Start.Tick(24);
            Assert.True(door.Open);
            Example.Start.Tick(2);
            Assert.False(door.Open);
        }

        [Fact]
        public void V21_ContentLockDownKeepsOtherPacksOut()
        {
            Map map = Host.NewMap();
            // Defs tied to a pack with the Core package id are held back. An incident with the
            // buildingDamage worker class refuses unless forced, while the mod's own
            // buildingDamage incident can fire unforced.
            var core = new ModContentPack(Example.Start.Content.RootDir, ModContentPack.CoreModPackageId, "Core");
            var parms = new IncidentParms { target = map };
            var foreign = new IncidentDef { defName = "ForeignRaid", workerClass = typeof(IncidentWorker_buildingDamage), modContentPack = core };
            Assert.False(foreign.Worker.CanFireNow(parms));
            Assert.True(foreign.Worker.CanFireNow(new IncidentParms { target = map, forced = true }));
            Assert.True(DefDatabase<IncidentDef>.GetNamed("buildingDamage").Worker.CanFireNow(parms));
            // Core recipes are unavailable, a core thing counts as unresearched and its build
            // designator is hidden, while the MIWEX designator stays visible.
            Assert.False(new RecipeDef { defName = "CoreRecipe", modContentPack = core }.AvailableNow);
            var coreWall = new ThingDef { defName = "CoreWall", modContentPack = core };
            Assert.False(coreWall.IsResearchFinished);
            Assert.False(new Designator_Build(coreWall).Visible);
            Assert.True(new Designator_Build(DubDef.MIWEX).Visible);
            // Widgets.drawn is cleared so that only this menu's controls are recorded. The main
            // menu must show exactly NewColony and then Options.
            Widgets.drawn.Clear();
            MainMenuDrawer.DoMainMenuControls(new UnityEngine.Rect(0, 0, 450, 450), false);
            Assert.Equal(new[] { "NewColony", "Options" }, Widgets.drawn.Select(d => d.label));
        }

        [Fact]
        public void V21_DefEditsRefundFullyAndWeighCargo()
        {
            Map map = Host.NewMap();
            // Every thing def from this mod's content pack must return all of its resources when
            // deconstructed.
            Assert.All(DefDatabase<ThingDef>.AllDefs.Where(d => d.modContentPack == Example.Start.Content), d => Assert.Equal(1f, d.resourcesFractionWhenDeconstructed));
            // The Mass stat must carry exactly one CargoMassStat part. The crate's mass must equal
            // its def mass plus, for each held thing, mass times stack count, to two decimal
            // places.
            Assert.Single(StatDefOf.Mass.parts.OfType<CargoMassStat>());
            var box = (StorageBox)Host.Spawn("Crate_Steel", map, new IntVec3(8, 0, 8));
            float contents = box.cargo.GetDirectlyHeldThings().Sum(t => t.GetStatValue(StatDefOf.Mass) * t.stackCount);
            Assert.True(contents > 0f);
            Assert.Equal(box.def.GetStatValueAbstract(StatDefOf.Mass) + contents, box.GetStatValue(StatDefOf.Mass), 2);
        }

        [Fact]
        public void V21_ShipBuildingsConnectThroughTheCustomSearch()
        {
            Map map = Host.NewMap();
            var conduit = Host.Spawn("PowerConduit", map, new IntVec3(10, 0, 10)).TryGetComp<CompPowerTrader>();
            var plain = ((ThingWithComps)Host.Spawn("Airlock", map, new IntVec3(6, 0, 10))).GetComp<CompPowerTrader>();
            var building = (Fleet_ShipBuilding)ThingMaker.MakeThing(DubDef.ShipA);
            building.shipID = MarsShipUtil.CreateNewShip(DubDef.ShipA, false, shipConfig.Crew).shipID;
            var ship = ((Fleet_ShipBuilding)GenSpawn.Spawn(building, new IntVec3(15, 0, 10), map)).GetComp<CompPowerBattery>();
            // Log lines containing "ran connector" are counted before and after each connection to
            // show which path ran. The airlock links to the conduit without adding a line, while
            // the ship building links through the search and adds exactly one.
            int ran = Log.messages.Count(m => m.Contains("ran connector"));
            plain.TryManualReconnect();
            Assert.Same(conduit, plain.connectParent);
            Assert.Equal(ran, Log.messages.Count(m => m.Contains("ran connector")));
            PowerConnectionMaker.TryConnectToAnyPowerNet(ship);
            Assert.Same(conduit, ship.connectParent);
            Assert.Equal(ran + 1, Log.messages.Count(m => m.Contains("ran connector")));
            // PullASwapper must be false once the search has finished.
            Assert.False(PowerPatches.PullASwapper);
        }

        [Fact]
        public void V21_MoodBreaksNeedABadThoughtGroup()
        {
            Map map = Host.NewMap();
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 10));
            // Mood at 0.3 with no thoughts gives no possible mood breaks. After one memory with a
            // mood effect of -10, exactly one break must be possible, and it must be Minor.
            pawn.needs.mood.CurLevel = 0.3f;
            Assert.Empty(pawn.mindState.mentalBreaker.CurrentPossibleMoodBreaks);
            var sad = new ThoughtDef { defName = "Sad", stages = { new ThoughtStage { baseMoodEffect = -10f } } };
            pawn.needs.mood.thoughts.memories.TryGainMemory(sad);
            Assert.Equal(MentalBreakIntensity.Minor, pawn.mindState.mentalBreaker.CurrentPossibleMoodBreaks.Single().intensity);
        }

        [Fact]
        public void V22_LmfrReactorShowsFuelAndEffects()
        {
            Map map = Host.NewMap();
            var lmfr = (Building_LMFR)Host.Spawn("LMFR", map, new IntVec3(10, 0, 10));
            // A newly spawned reactor must report five slots, pop PoppedReactorCoreA, have a
            // graphic, draw effects and show a Fuel Remaining line in its inspect string.
            Assert.Equal(5, lmfr.SlotCount);
            Assert.Equal("PoppedReactorCoreA", lmfr.PoppedCoreDef.defName);
            Assert.NotNull(lmfr.Graphic);
            Assert.True(lmfr.DrawFX);
            Assert.Contains("Fuel Remaining = ", lmfr.GetInspectString());
        }

        [Fact]
        public void V22_SuitedPawnVomitsWithoutFilth()
        {
            Map map = Host.NewMap();
            Pawn suited = Host.Colonist(map, new IntVec3(10, 0, 10)), bare = Host.Colonist(map, new IntVec3(20, 0, 20));
            suited.apparel.Wear((Apparel)ThingMaker.MakeThing(ThingDef.Named("Apparel_EVAsuit")));
            // Both pawns start Vomit. After 900 ticks the suited pawn's job must have succeeded,
            // and every vomit filth must lie within 2 cells of the bare pawn, with at least one
            // present. So only the unsuited pawn leaves filth.
            foreach (Pawn p in new[] { suited, bare }) p.jobs.StartJob(JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("Vomit")));
            Example.Start.Tick(900);
            Assert.Equal(JobCondition.Succeeded, suited.jobs.lastJobEndCondition);
            Assert.All(map.listerThings.ThingsOfDef(ThingDefOf.Filth_Vomit), f => Assert.True(f.Position.DistanceTo(bare.Position) < 2f));
            Assert.NotEmpty(map.listerThings.ThingsOfDef(ThingDefOf.Filth_Vomit));
        }

        [Fact]
        public void V22_RapportChatSucceeds()
        {
            Map map = Host.NewMap();
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 10)), talkee = Host.Colonist(map, new IntVec3(14, 0, 10));
            // Setting the host faction and prisoner flag directly makes talkee a prisoner of the
            // player without a capture, so ShrinkPatient targets it. After 400 ticks the job must
            // have succeeded and the PrisonersChatted record must read 1.
            talkee.guest.hostFactionInt = Faction.OfPlayer;
            talkee.guest.isPrisonerInt = true;
            Assert.Same(talkee, Work(pawn, "ShrinkPatient").targetA.Thing);
            Example.Start.Tick(400);
            Assert.Equal(JobCondition.Succeeded, pawn.jobs.lastJobEndCondition);
            Assert.Equal(1f, pawn.records.GetValue(RecordDefOf.PrisonersChatted));
        }

        [Fact]
        public void V22_InjuredPawnWithMedicalKitTendsItself()
        {
            Map map = Host.NewMap();
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 10));
            Thing bed = Host.Spawn("Bed", map, new IntVec3(14, 0, 14));
            ThinkNode node = DefDatabase<ThinkTreeDef>.GetNamed("ValtaVexSelfTend").thinkRoot;
            // The think node offers no job to a healthy pawn, nor to one that has only
            // ToxicBuildup. After a MedicalKit is worn it must issue TendSelf aimed at the bed.
            Assert.False(node.TryIssueJobPackage(pawn, default).IsValid);
            pawn.health.AddHediff(HediffMaker.MakeHediff(DefDatabase<HediffDef>.GetNamed("ToxicBuildup"), pawn));
            Assert.False(node.TryIssueJobPackage(pawn, default).IsValid);
            pawn.apparel.Wear((Apparel)ThingMaker.MakeThing(ThingDef.Named("MedicalKit")));
            Job job = node.TryIssueJobPackage(pawn, default).job;
            Assert.Equal("TendSelf", job.def.defName);
            Assert.Same(bed, job.targetA.Thing);
            pawn.jobs.StartJob(job);
            // After 601 ticks the pawn must stand on or next to the bed, and the job must have
            // succeeded. The node then offers nothing, and it still offers nothing after
            // Heatstroke is added and an EVA suit is worn.
            Example.Start.Tick(601);
            Assert.True(pawn.Position.AdjacentTo8WayOrInside(bed.Position));
            Assert.Equal(JobCondition.Succeeded, pawn.jobs.lastJobEndCondition);
            Assert.False(node.TryIssueJobPackage(pawn, default).IsValid);
            pawn.health.AddHediff(HediffMaker.MakeHediff(DefDatabase<HediffDef>.GetNamed("Heatstroke"), pawn));
            pawn.apparel.Wear((Apparel)ThingMaker.MakeThing(ThingDef.Named("Apparel_EVAsuit")));
            Assert.False(node.TryIssueJobPackage(pawn, default).IsValid);
        }

        [Fact]
        public void V22_PlumeDarkensTheSky()
        {
            Map map = Host.NewMap();
            // At game tick 30000 and after one more tick, sky glow must be 1. Three hundred ticks
            // after Plume fires, glow must be 0 to two decimal places.
            Find.TickManager.ticksGameInt = 30000;
            Example.Start.Tick(1);
            Assert.Equal(1f, map.skyManager.CurSkyGlow);
            Assert.True(Fire("Plume", map));
            Example.Start.Tick(300);
            Assert.Equal(0f, map.skyManager.CurSkyGlow, 2);
        }
    }
}
