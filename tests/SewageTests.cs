/*
 * Drives the plumbing and hygiene features end to end on a fresh host map. Each test spawns
 * buildings around the anchor cell A and ticks the game. It then goes through the same entry
 * points a player or the host would use: work givers, the needs think tree, gizmos, designators,
 * incidents and alert reports. The static helpers at the top wrap those entry points, so the tests
 * read as player actions. Net, Comp and Sewage fetch the state that spawned things share through
 * the map's pipe-net and hygiene components, anew on each call.
 */
using System.Linq;
using Example;
using RenlaLix;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace Tests
{
    public class SewageTests
    {
        /// <summary>
        /// Anchor cell for the layouts. At (15, 0, 15) it lies away from the map edge, which the
        /// remove-sewage designator refuses; the edge test shows a cell at (2, 0, 2) being turned
        /// away.
        /// </summary>
        static readonly IntVec3 A = new IntVec3(15, 0, 15);

        /// <summary>
        /// Offsets on the ground plane with y kept at 0, so At(0, 1) is the cell north of A, where
        /// a north-facing outlet dumps.
        /// </summary>
        static IntVec3 At(int x, int z) => A + new IntVec3(x, 0, z);

        /// <summary>
        /// Returns the plumbing net whose piped things include this thing. First throws when no net
        /// holds it, so an unconnected building fails the test at this call.
        /// </summary>
        static PlumbingNet Net(Thing t) => RenlaLix.DubUtils.PipeNet(t.Map).PipeNets.First(n => n.PipedThings.Contains(t));

        /// <summary>
        /// The cast means this only works for things that carry comps, and GetComp gives null when
        /// the comp is absent.
        /// </summary>
        static T Comp<T>(Thing t) where T : ThingComp => ((ThingWithComps)t).GetComp<T>();

        /// <summary>
        /// The sewage grid lives on the map's hygiene component, and the tests both read it and add
        /// to it directly.
        /// </summary>
        static GridLayer Sewage(Map map) => RenlaLix.DubUtils.Hygiene(map).SewageGrid;

        // The host polls every alert class; a culprit is returned when the alert points at one.
        static Thing Alert<T>() where T : Alert, new()
        {
            // A new alert instance is made for each call, so no state from an earlier report
            // carries over. Only the first culprit is returned.
            AlertReport r = new T().GetReport();
            return r.active ? r.culprits.First().Thing : null;
        }

        // Gives the colonist the work giver's job, as the host's work scan does, and ticks the job through.
        static Job Work(string giver, Pawn pawn, int ticks)
        {
            // Calls the scanner's TryGiveJob directly, so a null result means the giver refused
            // this pawn. The job is started only when one was given, but the ticks run either way.
            Job job = ((WorkGiver_Scanner)DefDatabase<WorkGiverDef>.GetNamed(giver).Worker).TryGiveJob(pawn);
            if (job != null) pawn.jobs.StartJob(job);
            Start.Tick(ticks);
            return job;
        }

        // A colonist whose bladder runs low asks the program's needs think tree for a job, as the host does.
        static Job Relieve(Pawn pawn)
        {
            // The tests use a bladder level of 0.1 to make the needs tree issue a relief job. The
            // default argument passes empty job-issue parameters.
            pawn.needs.TryGetNeed<Need_Bladder>().CurLevel = 0.1f;
            return DefDatabase<ThinkTreeDef>.GetNamed("DBHNeeds").thinkRoot.TryIssueJobPackage(pawn, default).job;
        }

        // The command the player clicks among the thing's gizmos.
        static T Gizmo<T>(Thing t, string key) where T : Command =>
            t.GetGizmos().OfType<T>().Single(g => g.defaultLabel == key.Translate());

        /// <summary>
        /// Sums stack counts, so sludge split over several stacks totals the same as one stack.
        /// </summary>
        static int Count(Map map, ThingDef def) => map.listerThings.ThingsOfDef(def).Sum(t => t.stackCount);

        static IncidentWorker Incident(string defName) => DefDatabase<IncidentDef>.GetNamed(defName).Worker;

        /// <summary>
        /// Only the target map is set on the parameters, and the result is whether the incident
        /// worker ran.
        /// </summary>
        static bool Fire(string incident, Map map) => Incident(incident).TryExecute(new IncidentParms { target = map });

        /// <summary>
        /// Builds the designator from the hygiene category's special designator list. This also
        /// checks that the type is registered there, because Single throws otherwise.
        /// </summary>
        static Designator_RemoveSewage RemoveSewage() => (Designator_RemoveSewage)System.Activator.CreateInstance(
            DefDatabase<DesignationCategoryDef>.GetNamed("DBHHygiene").specialDesignatorClasses.Single(t => t == typeof(Designator_RemoveSewage)));

        [Fact]
        public void H7_ToiletUseFillsTankUntilBlockedAndAlertFires()
        {
            // The toilet at A gets water through a pipe from a filled tower to the north, and
            // drains east through one sewage pipe into the septic tank.
            Map map = Host.NewMap();
            Thing toilet = Host.Spawn("DBH_Toilet", map, A);
            Host.Spawn("DBH_WaterPipe", map, At(0, 1));
            Comp<CompWaterStorage>(Host.Spawn("DBH_WaterTower", map, At(0, 2))).FillTank();
            Host.Spawn("DBH_SewagePipe", map, At(1, 0));
            Thing tank = Host.Spawn("DBH_SepticTank", map, At(2, 0));
            Pawn pawn = Host.Colonist(map, At(0, -3));
            Start.Tick(1);
            var comp = Comp<CompSepticTank>(tank);
            // Toilet, sewage pipe and tank make one net of three piped things; the water pipe and
            // the tower are not among them.
            Assert.Equal(3, Net(tank).PipedThings.Count);
            Job job = Relieve(pawn);
            Assert.Same(toilet, job.targetA.Thing);
            Host.Run(pawn, job);
            // One use adds 10 units to the tank, compared to one decimal place.
            Assert.Equal(10f, comp.sewageBuffer, 1);
            Assert.Null(Alert<Alert_BlockedSewer>());
            // Setting the buffer to capacity and ticking once makes the tank Blocked. That raises
            // the alert on the tank and sends the pawn to relieve itself outside instead.
            comp.sewageBuffer = comp.Props.capacity;
            Start.Tick(1);
            Assert.True(comp.Blocked);
            Assert.Same(tank, Alert<Alert_BlockedSewer>());
            Assert.Equal("DBHPoopOutside", Relieve(pawn).def.defName);
        }

        [Fact]
        public void H7_SavedSewageCellLoadsBackAsSaved()
        {
            Map map = Host.NewMap();
            // Writes the hygiene component to an in-memory element and loads it into a new
            // component for the same map, so the 300 can only come from the saved data.
            Sewage(map).SetAt(A, 300);
            Scribe.saver.InitSaving(null, "map");
            RenlaLix.DubUtils.Hygiene(map).ExposeData();
            var saved = Scribe.saver.FinalizeSaving();
            var back = new MapComponent_Hygiene(map);
            Scribe.loader.InitLoadingFromElement(saved);
            back.ExposeData();
            Scribe.loader.FinalizeLoading();
            Assert.Equal(300f, back.SewageGrid.ValueAtFloat(A));
        }

        [Fact]
        public void H8_ColonistEmptiesSepticTank()
        {
            Map map = Host.NewMap();
            Thing tank = Host.Spawn("DBH_SepticTank", map, A);
            var comp = Comp<CompSepticTank>(tank);
            comp.sewageBuffer = 6000;
            // The toggle allows draining. A job interrupted after 30 ticks leaves the buffer above
            // 5999 and makes no sludge, so nothing is paid out before the job completes.
            Gizmo<Command_Toggle>(tank, "DoNotDrainTank").ProcessInput(null);
            Pawn pawn = Host.Colonist(map, At(3, 0));
            Work("DBHEmptySewage", pawn, 30);
            pawn.jobs.EndCurrentJob(JobCondition.InterruptForced);
            Assert.True(comp.sewageBuffer > 5999f);
            Assert.Equal(0, Count(map, DubDef.FecalSludge));
            // With the buffer reset to 6000 and 100 ticks to run, the job succeeds, the buffer
            // ends at 0 and the map holds 5999 sludge.
            comp.sewageBuffer = 6000;
            Job job = Work("DBHEmptySewage", pawn, 100);
            Assert.Equal("DBHEmptySepticTank", job.def.defName);
            Assert.Equal(JobCondition.Succeeded, pawn.jobs.lastJobEndCondition);
            Assert.Equal(0f, comp.sewageBuffer);
            Assert.Equal(5999, Count(map, DubDef.FecalSludge));

            // The latrine keeps its own sewage field, and one relief puts 10 in it. The same giver
            // then picks the latrine job: it drops nothing when cut short after 30 ticks and adds
            // 10 sludge when it succeeds.
            var latrine = (Building_Latrine)Host.Spawn("DBH_Latrine", map, At(0, 3));
            Host.Run(pawn, Relieve(pawn));
            Assert.Equal(10f, latrine.sewage);
            Work("DBHEmptySewage", pawn, 30);
            pawn.jobs.EndCurrentJob(JobCondition.InterruptForced);
            Assert.Equal(10f, latrine.sewage);
            Assert.Equal(5999, Count(map, DubDef.FecalSludge));
            Assert.Equal("DBHEmptyLatrine", Work("DBHEmptySewage", pawn, 100).def.defName);
            Assert.Equal(0f, latrine.sewage);
            Assert.Equal(5999 + 10, Count(map, DubDef.FecalSludge));
        }

        [Fact]
        public void H9_DesignatedSewageCellIsCleared()
        {
            // 40 units at A let the designator accept the cell. The colonist's job then clears the
            // cell to 0 and removes the designation.
            Map map = Host.NewMap();
            Sewage(map).AddAt(A, 40);
            Designator_RemoveSewage des = RemoveSewage();
            Assert.True(des.CanDesignateCell(A).Accepted);
            des.DesignateSingleCell(A);
            Pawn pawn = Host.Colonist(map, At(3, 0));
            Assert.NotNull(Work("DBHRemoveSewage", pawn, 300));
            Assert.Equal(0f, Sewage(map).ValueAtFloat(A));
            Assert.Null(map.designationManager.DesignationAt(A, DubDef.RemoveSewageDes));
        }

        [Fact]
        public void H10_BlockedToiletIsPlungedBackToWork()
        {
            // The toilet counts as working once water reaches it. After DoBreakdown and PostDraw
            // it stops working until the fix-blockage job clears both the comp flag and the
            // manager's blocked list.
            Map map = Host.NewMap();
            var toilet = (Building_AssignableFixture)Host.Spawn("DBH_Toilet", map, A);
            Host.Spawn("DBH_WaterPipe", map, At(0, 1));
            Comp<CompWaterStorage>(Host.Spawn("DBH_WaterTower", map, At(0, 2))).FillTank();
            Start.Tick(1);
            Assert.True(toilet.Working().Accepted);
            var blockage = Comp<CompBlockage>(toilet);
            blockage.DoBreakdown();
            blockage.PostDraw();
            Assert.False(toilet.Working().Accepted);
            Pawn pawn = Host.Colonist(map, At(3, 0));
            Assert.NotNull(Work("DBHFixBlockage", pawn, 300));
            Assert.False(blockage.blocked);
            Assert.Empty(RenlaLix.DubUtils.Hygiene(map).blockageManager.blockedThings);
            Assert.True(toilet.Working().Accepted);
        }

        [Fact]
        public void H11_WaterAlertsFire()
        {
            // Covers three alerts in turn: a contaminated tower, a well with no pump, and a
            // primitive well beside sewage. The test waits 1500 ticks before it expects the last
            // alert to report.
            Map map = Host.NewMap();
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Start.Tick(1);
            Assert.Null(Alert<Alert_ContaminatedTower>());
            Comp<CompWaterStorage>(tower).WaterQuality = ContaminationLevel.Contaminated;
            Assert.Same(tower, Alert<Alert_ContaminatedTower>());

            Thing well = Host.Spawn("DBH_WaterWell", map, At(-4, -4));
            Start.Tick(1);
            Assert.Same(well, Alert<Alert_MissingPump>());

            Thing primitive = Host.Spawn("PrimitiveWell", map, At(4, 4));
            Sewage(map).AddAt(At(4, 5), 60);
            Start.Tick(1500);
            Assert.Same(primitive, Alert<Alert_ContamLevels>());
        }

        [Fact]
        public void H12_IncidentsContaminateTowerAndSpillSewage()
        {
            // Both incidents need a filled tower and a sewer net, so these exist before firing.
            // The spill destroys the pipe and leaves one filth within two cells of it, and each
            // incident adds one letter.
            Map map = Host.NewMap();
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Comp<CompWaterStorage>(tower).FillTank();
            Host.Spawn("DBH_SepticTank", map, At(4, 4));
            Thing pipe = Host.Spawn("DBH_SewagePipe", map, At(4, 3));
            Start.Tick(1);
            int letters = Find.LetterStack.letters.Count;
            Assert.True(Fire("DBHTowerContamination", map));
            Assert.Equal(ContaminationLevel.Contaminated, Comp<CompWaterStorage>(tower).WaterQuality);
            Assert.True(Fire("DBHSewageSpill", map));
            Assert.True(pipe.Destroyed);
            Thing filth = map.listerThings.ThingsOfDef(DubDef.FilthFaeces).Single();
            Assert.True((filth.Position - pipe.Position).LengthHorizontal <= 2);
            Assert.Equal(letters + 2, Find.LetterStack.letters.Count);
        }

        [Fact]
        public void SewageGoesToHighestPriorityFreeHandlerAndSpillsOnDestroy()
        {
            // Treatment plant, septic tank and outlet are joined by one pipe. The net lists its
            // sewers by priority 2, 1, 0, and pushed sewage goes to the first one not blocked.
            Map map = Host.NewMap();
            Thing plant = Host.Spawn("DBH_SewageTreatment", map, At(-3, 0));
            Thing tank = Host.Spawn("DBH_SepticTank", map, A);
            Thing outlet = Host.Spawn("DBH_SewageOutlet", map, At(0, -2));
            Host.Spawn("DBH_SewagePipe", map, At(0, -1));
            Start.Tick(1);
            PlumbingNet net = Net(tank);
            Assert.Same(net, Net(plant));
            Assert.Same(net, Net(outlet));
            Assert.Equal(new[] { 2, 1, 0 }, net.Sewers.Select(s => s.Props.priority));
            var plantComp = Comp<CompSewageTreatment>(plant);
            var tankComp = Comp<CompSepticTank>(tank);
            net.PushSewage(100);
            // PostDraw is called on the plant before its buffer is read. All 100 pushed units land
            // there and none reach the tank.
            plantComp.PostDraw();
            Assert.Equal(100f, plantComp.sewageBuffer, 3);
            Assert.Equal(0f, tankComp.sewageBuffer);
            // With the plant blocked, the next 100 goes to the tank. No alert fires because the
            // tank can still take sewage.
            plantComp.Blocked = true;
            net.PushSewage(100);
            Assert.Null(Alert<Alert_BlockedSewer>());
            Assert.Equal(100f, tankComp.sewageBuffer, 3);
            // Over 40 ticks the tank loses 40 × 1500 / 60000 = 1 unit, leaving 99.
            Start.Tick(40);
            Assert.Equal(100f - 40 * 1500f / 60000f, tankComp.sewageBuffer, 3);

            // Destroying the tank spills its whole remaining buffer onto its cell. Destroying the
            // plant spills only a 25th of its buffer, so a buffer of 100 would leave 4.
            float left = tankComp.sewageBuffer;
            tank.Destroy();
            Assert.Equal(left, Sewage(map).ValueAtFloat(A), 3);
            plant.Destroy();
            Assert.Equal(plantComp.sewageBuffer / 25f, Sewage(map).ValueAtFloat(plant.Position), 3);
        }

        [Fact]
        public void OutletDumpsWholeUnitsInFrontUntilTheCellsAreFull()
        {
            Map map = Host.NewMap();
            // A lone outlet given 7.4 units sends the whole units, here 7, to the cell north of it
            // after 60 ticks and keeps 0.4 buffered.
            Thing outlet = Host.Spawn("DBH_SewageOutlet", map, A);
            Start.Tick(1);
            var comp = Comp<CompSewageOutlet>(outlet);
            Net(outlet).PushSewage(7.4f);
            Start.Tick(60);
            Assert.Equal(0.4f, comp.sewageBuffer, 3);
            Assert.Equal(7f, Sewage(map).ValueAtFloat(At(0, 1)), 3);
            Assert.False(comp.Blocked);
            // Once 1000 has been added to every dump cell in front, a buffer of 5 cannot be
            // placed. The outlet turns Blocked, keeps all 5 and raises the alert.
            foreach (IntVec3 c in CompSewageOutlet.GetDumpCellRect(A, Rot4.North)) Sewage(map).AddAt(c, 1000);
            comp.sewageBuffer = 5;
            Start.Tick(60);
            Assert.True(comp.Blocked);
            Assert.Equal(5f, comp.sewageBuffer);
            Assert.Same(outlet, Alert<Alert_BlockedSewer>());
        }

        [Fact]
        public void EmptyingNeedsDrainAllowedAndAboveThresholdAndRoundsLatrineUp()
        {
            Map map = Host.NewMap();
            Thing tank = Host.Spawn("DBH_SepticTank", map, A);
            var comp = Comp<CompSepticTank>(tank);
            Pawn pawn = Host.Colonist(map, At(3, 0));
            // Draining is off until toggled, so no job is given even with 6000 buffered.
            comp.sewageBuffer = 6000;
            Assert.Null(Work("DBHEmptySewage", pawn, 1));
            Gizmo<Command_Toggle>(tank, "DoNotDrainTank").ProcessInput(null);
            Assert.True(comp.AllowDrain);
            Thing other = Host.Spawn("DBH_SepticTank", map, At(-3, 0));
            var slider = Gizmo<Command_SetTargetDrainLevel>(tank, "DrainSepticTank");
            // InheritInteractionsFrom joins the other tank's slider, so confirming 70 in the
            // dialog sets both tanks to 0.7.
            slider.InheritInteractionsFrom(Gizmo<Command_SetTargetDrainLevel>(other, "DrainSepticTank"));
            slider.ProcessInput(null);
            Find.WindowStack.windows.OfType<Dialog_Slider>().Last().confirmAction(70);
            Assert.Equal(0.7f, comp.PcntToEmpty);
            Assert.Equal(0.7f, Comp<CompSepticTank>(other).PcntToEmpty);
            Assert.Null(Work("DBHEmptySewage", pawn, 1));
            // Reading EmptyNow raises a threshold of 0.05 to 0.1. With 1500 buffered that is
            // enough to empty, while 900 is not.
            comp.PcntToEmpty = 0.05f;
            comp.sewageBuffer = 1500;
            Assert.True(comp.EmptyNow);
            Assert.Equal(0.1f, comp.PcntToEmpty);
            // The job starts with zero ticks and the buffer is emptied underneath it. After 100
            // ticks the job ends Incompletable and no sludge is made.
            Assert.NotNull(Work("DBHEmptySewage", pawn, 0));
            comp.sewageBuffer = 0;
            Start.Tick(100);
            Assert.Equal(JobCondition.Incompletable, pawn.jobs.lastJobEndCondition);
            Assert.Equal(0, Count(map, DubDef.FecalSludge));
            comp.sewageBuffer = 900;
            Assert.False(comp.EmptyNow);

            // Latrine sewage of 2.1 yields 3 sludge, rounded up. With the latrine empty and the
            // tank below its threshold, no further job is given.
            var latrine = (Building_Latrine)Host.Spawn("DBH_Latrine", map, At(0, 3));
            latrine.sewage = 2.1f;
            Job job = Work("DBHEmptySewage", pawn, 100);
            Assert.Equal("DBHEmptyLatrine", job.def.defName);
            Assert.Equal(0f, latrine.sewage);
            Assert.Equal(3, Count(map, DubDef.FecalSludge));
            Assert.Null(Work("DBHEmptySewage", pawn, 1));
        }

        [Fact]
        public void RemoveSewageRefusesEdgeCleanWalledAndMarkedCells()
        {
            Map map = Host.NewMap();
            Designator_RemoveSewage des = RemoveSewage();
            // Rejections in turn: a cell two from the map edge (with the edge reason), a cell with
            // only 0.9 sewage, a cell already designated, a cell off the map at x = -1, and a
            // walled cell even with 40 sewage.
            IntVec3 edge = new IntVec3(2, 0, 2);
            Sewage(map).AddAt(edge, 40);
            Assert.Equal("TooCloseToMapEdge".Translate(), des.CanDesignateCell(edge).Reason);
            Sewage(map).AddAt(A, 0.9f);
            Assert.False(des.CanDesignateCell(A).Accepted);
            Sewage(map).AddAt(A, 40);
            des.DesignateSingleCell(A);
            Assert.False(des.CanDesignateCell(A).Accepted);
            Assert.False(des.CanDesignateCell(new IntVec3(-1, 0, 5)).Accepted);
            Host.Spawn("Wall", map, At(0, 2));
            Sewage(map).AddAt(At(0, 2), 40);
            Assert.False(des.CanDesignateCell(At(0, 2)).Accepted);
        }

        [Fact]
        public void BlockageIsRegisteredCheckedRandomlyAndForgottenOnDespawn()
        {
            // Spawning registers the toilet's comp with the blockage manager. Before any blockage,
            // the fix job is refused.
            Map map = Host.NewMap();
            Thing toilet = Host.Spawn("DBH_Toilet", map, A);
            BlockageManager manager = RenlaLix.DubUtils.Hygiene(map).blockageManager;
            var comp = Comp<CompBlockage>(toilet);
            Assert.Contains(comp, manager.blockableComps);
            Pawn pawn = Host.Colonist(map, At(3, 0));
            Assert.Null(Work("DBHFixBlockage", pawn, 1));
            MapComponent_Hygiene hygiene = RenlaLix.DubUtils.Hygiene(map);
            // The host's map-component tick at each 1000th tick, without running the rest of the map between them.
            Rand.PushState(7);
            for (int i = 0; i < 3000 && !comp.blocked; i++)
            {
                // Jumps to the next multiple of 1000: from tick 1 by 999 to 1000, then from 1000
                // to 2000. At most 3000 checks are tried.
                Find.TickManager.ticksGameInt += 1000 - Find.TickManager.TicksGame % 1000;
                hygiene.MapComponentTick();
            }
            Rand.PopState();
            Assert.True(comp.blocked);
            Assert.Contains(toilet, manager.blockedThings);
            // DeSpawn has to drop the toilet from both of the manager's lists.
            toilet.DeSpawn();
            Assert.Empty(manager.blockableComps);
            Assert.Empty(manager.blockedThings);
        }

        [Fact]
        public void PumpAlertsTemperatureAndFalloutAlertsFire()
        {
            Map map = Host.NewMap();
            // A lone pump is reported as missing both a tower and a well. Adding them silences
            // those two alerts and the well's missing-pump alert.
            Thing pump = Host.Spawn("DBH_WaterPump", map, A);
            Start.Tick(1);
            Assert.Same(pump, Alert<Alert_MissingTower>());
            Assert.Same(pump, Alert<Alert_MissingWell>());
            Thing well = Host.Spawn("DBH_WaterWell", map, At(1, 0));
            Host.Spawn("DBH_WaterTower", map, At(-2, 0));
            Start.Tick(1);
            Assert.Null(Alert<Alert_MissingTower>());
            Assert.Null(Alert<Alert_MissingWell>());
            Assert.Null(Alert<Alert_MissingPump>());

            // The water-temperature alert names only player-owned tanks, and it goes quiet once
            // HeaterTemp is set to 1.
            Thing tank = Host.Spawn("HotWaterTank", map, At(0, 1));
            Start.Tick(1);
            Assert.Same(tank, Alert<Alert_WaterTemp>());
            tank.SetFaction(null);
            Assert.Null(Alert<Alert_WaterTemp>());
            tank.SetFaction(Faction.OfPlayer);
            Comp<ElveRia.CompHeatStore>(tank).HeaterTemp = 1f;
            Assert.Null(Alert<Alert_WaterTemp>());

            Assert.False(new Alert_ToxicFallout().GetReport().active);
            // A permanent toxic fallout turns its alert on. After startTick is moved back 120000
            // and 1500 ticks run, the alert is off and the well reads full pollution.
            GameCondition fallout = GameConditionMaker.MakeConditionPermanent(GameConditionDef.Named("ToxicFallout"));
            map.GameConditionManager.RegisterCondition(fallout);
            Assert.True(new Alert_ToxicFallout().GetReport().active);
            fallout.startTick -= 120000;
            Start.Tick(1500);
            Assert.False(new Alert_ToxicFallout().GetReport().active);
            Assert.Equal(1f, Comp<CompWaterInlet>(well).PollutionPct, 3);
            Assert.Same(well, Alert<Alert_ContamLevels>());
        }

        [Fact]
        public void WellPollutionCountsSewageAndEachPollutingThingTypeOnce()
        {
            Map map = Host.NewMap();
            Thing well = Host.Spawn("PrimitiveWell", map, A);
            // Two sludge cells, one faeces filth and two sewage cells surround a primitive well.
            // The expected pollution is 40 / 50 = 0.8, the log names fecal sludge, and at this
            // level the contamination alert stays quiet.
            foreach (IntVec3 c in new[] { At(1, 0), At(2, 0) }) GenSpawn.Spawn(ThingMaker.MakeThing(DubDef.FecalSludge), c, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(DubDef.FilthFaeces), At(0, 2), map);
            Sewage(map).AddAt(At(0, -1), 5);
            Sewage(map).AddAt(At(0, -9), 50);
            Start.Tick(1500);
            var comp = Comp<CompBaseWell>(well);
            Assert.Equal(40f / 50f, comp.PollutionPct, 3);
            Assert.Contains("Fecal sludge", comp.PolutionLog, System.StringComparison.OrdinalIgnoreCase);
            Assert.Null(Alert<Alert_ContamLevels>());
        }

        [Fact]
        public void IncidentsNeedAnUncontaminatedFullTowerOrASewerNet()
        {
            Map map = Host.NewMap();
            var parms = new IncidentParms { target = map };
            // Neither incident can fire with an empty tower and a lone pipe, and a lone pipe
            // raises no blocked alert. The tower incident also refuses a tank that is already
            // Contaminated and accepts one that is Untreated.
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Host.Spawn("DBH_SewagePipe", map, At(4, 0));
            Start.Tick(1);
            Assert.False(Incident("DBHTowerContamination").CanFireNow(parms));
            Assert.False(Incident("DBHSewageSpill").CanFireNow(parms));
            Assert.Null(Alert<Alert_BlockedSewer>());
            var storage = Comp<CompWaterStorage>(tower);
            storage.FillTank();
            storage.WaterQuality = ContaminationLevel.Contaminated;
            Assert.False(Incident("DBHTowerContamination").CanFireNow(parms));
            storage.WaterQuality = ContaminationLevel.Untreated;
            Assert.True(Incident("DBHTowerContamination").CanFireNow(parms));
        }
    }
}
