/*
 * Tests the life-support simulation on fresh test maps made by Host.NewMap. Helpers build walled,
 * roofed rooms with a chosen gas level in every cell of the map's AirComp grid, spawn gas tanks
 * with gas already in them, dress pawns in EVA suits, and pull job givers out of the ValtaVexEVA
 * think tree. Each test spawns buildings and colonists, advances the game with the statically
 * imported Tick, and then asserts on jobs, needs, thoughts, hediffs, gas levels, power draw,
 * graphics and UI state.
 */
using System.Linq;
using RimWorld;
using ValtaVex;
using Verse;
using Verse.AI;
using Xunit;
using static Example.Start;

namespace Tests
{
    public class AtmosphereTests
    {
        // Walls round the rect (cells already holding an edifice are kept), a roof inside, and air (0..1000) inside.
        static CellRect Room(Map map, int x0, int z0, int x1, int z1, float air = 0f)
        {
            var outer = CellRect.FromLimits(x0, z0, x1, z1);
            // Walls go only where no edifice stands yet, so an airlock spawned on the boundary
            // before the room is built survives as the door between two rooms that share that
            // wall, as at (8,5).
            foreach (IntVec3 c in outer.EdgeCells.Where(c => c.GetEdifice(map) == null)) Host.Spawn("Wall", map, c);
            // The returned rect is one cell in from the walls: Room(map, 2, 2, 8, 8) gives x and z
            // from 3 to 7, 25 cells.
            CellRect inner = outer.ContractedBy(1);
            // Each inner cell is roofed and gets its air through SetAir with the default gas, so
            // gas 0 and gas 2 both receive the same value.
            foreach (IntVec3 c in inner) { map.roofGrid.SetRoof(c, RoofDefOf.RoofConstructed); SetAir(map, c, air); }
            return inner;
        }

        // Gas g at the cell; for O2 (0) the N2 (2) goes with it.
        static void SetAir(Map map, IntVec3 c, float v, int g = 0)
        {
            // CG is indexed by gas and then by flat cell index, so the cell is converted through
            // the map's CellIndices first.
            int i = map.cellIndices.CellToIndex(c);
            map.AirComp().CG[g, i] = v;
            // Only gas 0 drags gas 2 along with it. Any other index is written alone, which lets
            // the scrubber test set gases 1 and 7 without disturbing 0 and 2.
            if (g == 0) map.AirComp().CG[2, i] = v;
        }

        /// <summary>
        /// Averages checkCell over every cell of the room that holds c, giving one room-wide
        /// figure. The asserts compare the result with fractions such as 0.3 rather than with the
        /// 0..1000 amounts that SetAir stores.
        /// </summary>
        static float RoomAir(Map map, IntVec3 c, int g) => c.GetRoom(map).Cells.Average(x => map.AirComp().checkCell(x, g));
        /// <summary>
        /// The cast to ThingWithComps throws for a plain Thing. GetComp gives null when the comp is
        /// absent, so a later member access on that null throws.
        /// </summary>
        static T Comp<T>(Thing t) where T : ThingComp => ((ThingWithComps)t).GetComp<T>();
        /// <summary>
        /// Turns the building on through its CompPowerTrader without any power grid, and returns
        /// the same instance so the call can wrap a spawn.
        /// </summary>
        static T Powered<T>(T t) where T : Thing { Comp<CompPowerTrader>(t).PowerOn = true; return t; }
        /// <summary>
        /// Takes the first direct child of type T under the ValtaVexEVA think root. First throws
        /// when there is no such child, so a missing giver fails the test at once.
        /// </summary>
        static T Giver<T>() => DefDatabase<ThinkTreeDef>.GetNamed("ValtaVexEVA").thinkRoot.subNodes.OfType<T>().First();
        /// <summary>
        /// Returns the StageIndex of the thought worker's current state for the pawn. The tests
        /// compare it with stage numbers and with -1.
        /// </summary>
        static int Stage(string thought, Pawn p) => DefDatabase<ThoughtDef>.GetNamed(thought).Worker.CurrentState(p).StageIndex;
        static IntVec3 C(int x, int z) => new IntVec3(x, 0, z);

        /// <summary>
        /// Pushes o2 into gas 0 and n2 into gas 2 of the tank's CompStorageTank. With the defaults
        /// the tank starts empty.
        /// </summary>
        static Thing Tank(Map map, IntVec3 c, float o2 = 0f, float n2 = 0f)
        {
            Thing t = Host.Spawn("GasTank", map, c);
            Comp<CompStorageTank>(t).push(0, o2);
            Comp<CompStorageTank>(t).push(2, n2);
            return t;
        }

        static Apparel_EVAsuit Suit(Pawn p)
        {
            var suit = (Apparel_EVAsuit)ThingMaker.MakeThing(DubDef.Apparel_EVAsuit);
            // With a null pawn the suit is only made, not worn, so a test can place it in a suit
            // station instead.
            p?.apparel.Wear(suit);
            return suit;
        }

        /// <summary>
        /// Every one of the 24 hours gets the same assignment, so the result does not depend on the
        /// hour the ticks reach.
        /// </summary>
        static void Schedule(Pawn p, TimeAssignmentDef a) { for (int h = 0; h < 24; h++) p.timetable.SetAssignment(h, a); }

        /// <summary>
        /// The left room (inner cells 3..7) is airless and the right room (inner cells 9..13) holds
        /// 1000. The airlock at (8,5) sits in their shared wall, so (9,5) is the first cell with
        /// air past the door. The unsuited colonist walks there, while the drafted one stays in
        /// vacuum and builds up O2 effects.
        /// </summary>
        [Fact]
        public void V11_UnsuitedColonistInVacuumSeeksSafeAir()
        {
            Map map = Host.NewMap();
            // The airlock is spawned before both rooms, so Room leaves it in place instead of
            // walling over (8,5).
            var door = (Building_Airlock)Host.Spawn("Airlock", map, C(8, 5), Rot4.East);
            Room(map, 2, 2, 8, 8);
            Room(map, 8, 2, 14, 8, 1000f);
            Pawn p = Host.Colonist(map, C(5, 5));
            Pawn stay = Host.Colonist(map, C(4, 4));
            // While drafted, this pawn is not given FindSafeAir; the assert that follows expects
            // it to be on Wait instead.
            stay.Drafted = true;
            Tick(150);
            Assert.Equal("FindSafeAir", p.CurJobDef?.defName);
            Assert.Equal(C(9, 5), p.CurJob.targetA.Cell);
            Assert.Equal(C(9, 5), p.Position);
            Assert.Equal("Wait", stay.CurJobDef.defName);
            var need = stay.needs.TryGetNeed<Need_O2>();
            Assert.Equal(-1, Stage("LowO2", stay));
            // After 1200 more ticks the O2 need is expected between 0.7 and 0.8, LowO2 at stage 0,
            // all three hediffs present, and Decompression above 0.9.
            Tick(150 * 8);
            Assert.InRange(need.CurLevel, 0.7f, 0.8f);
            Assert.Equal(0, Stage("LowO2", stay));
            Assert.All(new[] { DubDef.o2saturation, DubDef.co2Saturation, DubDef.Decompression }, d => Assert.True(stay.health.hediffSet.HasHediff(d)));
            Assert.True(stay.health.hediffSet.GetFirstHediffOfDef(DubDef.Decompression).Severity > 0.9f);
            var air = map.AirComp();
            // Gas 0 in the safe cell sits just under full: some air has crossed through the
            // airlock, but the level stays above 0.9.
            Assert.InRange(air.checkCell(p.Position, 0), 0.9f, 0.999f);
            // Gases 1 and 7 were never set in this room, so values above zero can only have
            // appeared during the ticks.
            Assert.True(air.checkCell(p.Position, 1) > 0f && air.checkCell(p.Position, 7) > 0f);
            Assert.InRange(air.checkPressureDifference(door), 0.95f, 1f);
        }

        /// <summary>
        /// Draws the hab readout twice under a Repaint event, with the mouse at x 5 and then at x
        /// -5. Only the x 5 pass draws an "Unsafe" label. After each pass the GUI colour, font and
        /// text anchor must be back at white, Small and UpperLeft.
        /// </summary>
        [Fact]
        public void V11_HabReadoutShowsTheCellsAirAndRestoresTheUi()
        {
            Map map = Host.NewMap();
            foreach (float x in new[] { 5f, -5f })
            {
                // Event.current is replaced so that MapComponentOnGUI sees a Repaint event at the
                // chosen mouse position.
                UnityEngine.Event.current = new UnityEngine.Event { type = UnityEngine.EventType.Repaint, mousePosition = new UnityEngine.Vector2(x, 5f) };
                // Cleared before each pass, so only labels drawn by this call are checked.
                Widgets.drawn.Clear();
                map.AirComp().MapComponentOnGUI();
                Assert.Equal(x > 0f, Widgets.drawn.Any(d => d.label == "Unsafe"));
                Assert.Equal(UnityEngine.Color.white, UnityEngine.GUI.color);
                Assert.Equal(GameFont.Small, Text.Font);
                Assert.Equal(UnityEngine.TextAnchor.UpperLeft, Text.Anchor);
            }
        }

        [Fact]
        public void V12_LifeSupportMachinesMoveGas()
        {
            Map map = Host.NewMap();
            CellRect hab = Room(map, 2, 2, 8, 8);
            // Each gas starts at 20000 in the tank. The pipes at (4,3), (5,3) and (5,4) carry it
            // to the outlet at (5,5) inside the room.
            Thing tank = Tank(map, C(3, 3), 20000f, 20000f);
            foreach (IntVec3 c in new[] { C(4, 3), C(5, 3), C(5, 4) }) Host.Spawn("gasPipe", map, c);
            Powered(Host.Spawn("airOutlet", map, C(5, 5)));
            Tick(600);
            Assert.True(RoomAir(map, C(6, 6), 0) > 0.3f && RoomAir(map, C(6, 6), 2) > 0.3f);
            // The tank must have lost more than 5000 of gas 0 into the room.
            Assert.True(Comp<CompStorageTank>(tank).Gas(0) < 15000f);

            // Second stage: a scrubber and a WRS go into the room, and a water pipe outside the
            // wall links the WRS at (7,3) to a tower at (9,3).
            Powered(Host.Spawn("CO2Scrubber", map, C(7, 7)));
            Powered(Host.Spawn("WRS", map, C(7, 3)));
            Host.Spawn("DBH_WaterPipe", map, C(8, 3));
            var recovered = Comp<RenlaLix.CompWaterStorage>(Host.Spawn("DBH_WaterTower", map, C(9, 3)));
            // Gives every inner cell 300 of gas 1 and 500 of gas 7. Gases 0 and 2 stay as they are
            // because the index is not 0.
            foreach (IntVec3 c in hab) { SetAir(map, c, 300f, 1); SetAir(map, c, 500f, 7); }
            Tick(300);
            // After 300 ticks gas 1 has fallen from 0.3 to between 0.2 and 0.29, gas 7 has dropped
            // just below 0.5, and the tower holds some recovered water.
            Assert.InRange(RoomAir(map, C(6, 6), 1), 0.2f, 0.29f);
            Assert.InRange(RoomAir(map, C(6, 6), 7), 0.49f, 0.499f);
            Assert.True(recovered.WaterStorage > 0f);

            // A second, airless room shares the wall at x = 8, and the vent is then spawned into
            // that wall at (8,5) to join the two rooms.
            Room(map, 8, 2, 12, 8);
            Host.Spawn("AirVent", map, C(8, 5), Rot4.East);
            Tick(120);
            Assert.True(RoomAir(map, C(10, 5), 0) > 0.02f);

            // A separate setup at x 20 and beyond, clear of the rooms: an empty tank, a pipe and a
            // powered wind trap.
            Thing co2 = Host.Spawn("GasTank", map, C(20, 3));
            Host.Spawn("gasPipe", map, C(21, 3));
            Powered(Host.Spawn("WindTrap", map, C(22, 3)));
            ((Command_Action)Comp<CompStorageTank>(co2).CompGetGizmosExtra().First()).action();
            Find.WindowStack.Windows.OfType<FloatMenu>().Last().options.First(x => x.Label == "CO2").action();
            Tick(120);
            // Only compound key 1 remains, and after 120 ticks it holds gas drawn in through the
            // wind trap.
            Assert.Equal(new[] { 1 }, Comp<CompStorageTank>(co2).compound.Keys);
            Assert.True(Comp<CompStorageTank>(co2).Gas(1) > 0f);

            Thing o2 = Tank(map, C(20, 6));
            var water = Comp<RenlaLix.CompWaterStorage>(Host.Spawn("DBH_WaterTower", map, C(21, 7)));
            water.WaterStorage = 10f;
            var ogs = Powered((Building_OGS)Host.Spawn("OGS", map, C(21, 6)));
            Tick(120);
            // In 120 ticks the OGS turns 2 units of water (10 down to 8) into 10 of gas 0 in the
            // tank, with nothing left in its own buffer.
            Assert.Equal(8f, water.WaterStorage);
            Assert.Equal(0f, ogs.h2oBuffer);
            Assert.Equal(10f, Comp<CompStorageTank>(o2).Gas(0));
        }

        /// <summary>
        /// With the tower already full, the WRS has nowhere to send water, so its 500 buffer must
        /// not drop after 60 ticks.
        /// </summary>
        [Fact]
        public void V12_WrsKeepsItsBufferWhenTheTankIsFull()
        {
            Map map = Host.NewMap();
            var wrs = Powered((Building_WRS)Host.Spawn("WRS", map, C(7, 3)));
            Host.Spawn("DBH_WaterPipe", map, C(8, 3));
            Comp<RenlaLix.CompWaterStorage>(Host.Spawn("DBH_WaterTower", map, C(9, 3))).FillTank();
            wrs.h2oBuffer = 500f;
            Tick(60);
            Assert.True(wrs.h2oBuffer >= 500f);
        }

        /// <summary>
        /// Tank a (5000 of gas 0) and tank b (empty) sit on one gas grid through pipes at (4,3) and
        /// (6,3) and a valve at (5,3), with an outlet beside b. Closing the valve splits the grid,
        /// swaps in the off graphic and inspect text, and freezes a's level. Opening it again
        /// rejoins the grid.
        /// </summary>
        [Fact]
        public void V13_ValveSplitsGasNetwork()
        {
            Map map = Host.NewMap();
            Thing a = Tank(map, C(3, 3), 5000f);
            foreach (IntVec3 c in new[] { C(4, 3), C(6, 3) }) Host.Spawn("gasPipe", map, c);
            var valve = (Building_ValveGas)Host.Spawn("gasValve", map, C(5, 3));
            Thing b = Tank(map, C(7, 3));
            Host.Spawn("airOutlet", map, C(8, 3));
            Assert.Equal(Comp<CompPipe>(a).GridID, Comp<CompPipe>(b).GridID);
            Tick(60);
            float left = Comp<CompStorageTank>(a).Gas(0);
            Assert.True(left < 5000f);
            Comp<CompFlickable>(valve).DoFlick();
            Assert.NotEqual(Comp<CompPipe>(a).GridID, Comp<CompPipe>(b).GridID);
            Assert.Same(Building_ValveGas.GraphicOff, valve.Graphic);
            Assert.Contains("Valve: Closed", valve.GetInspectString());
            Tick(120);
            // Once the valve is closed, a is cut off from the outlet, so its gas stays exactly at
            // the level read before the flick.
            Assert.Equal(left, Comp<CompStorageTank>(a).Gas(0));
            Comp<CompFlickable>(valve).DoFlick();
            Assert.Equal(Comp<CompPipe>(a).GridID, Comp<CompPipe>(b).GridID);

            ThingDef pipe = DefDatabase<ThingDef>.GetNamed("gasPipe");
            // A gas pipe blueprint is refused on (4,3), which already holds one, and accepted on
            // the empty cell (4,4).
            Assert.False(GenConstruct.CanPlaceBlueprintAt(pipe, C(4, 3), Rot4.North, map).Accepted);
            Assert.True(GenConstruct.CanPlaceBlueprintAt(pipe, C(4, 4), Rot4.North, map).Accepted);
            Thing water = Host.Spawn("waterPipe", map, C(10, 3));
            // Spawning a water valve on a water pipe's cell destroys that pipe.
            Host.Spawn("waterValve", map, C(10, 3));
            Assert.True(water.Destroyed);
        }

        /// <summary>
        /// The first gizmo's float menu lists exactly the entries of liquid.Molecule, in order.
        /// Choosing LOX sets compound key 1. The reloaded copy is spawned in the despawned
        /// original's place and must still hold key 1.
        /// </summary>
        [Fact]
        public void V13_LiquidTankSwitchesLiquidAndKeepsItThroughALoad()
        {
            Map map = Host.NewMap();
            Thing tank = Host.Spawn("LiquidTank", map, C(3, 3));
            ((Command_Action)Comp<CompLiquidTank>(tank).CompGetGizmosExtra().First()).action();
            FloatMenu menu = Find.WindowStack.Windows.OfType<FloatMenu>().Last();
            Assert.Equal(liquid.Molecule, menu.options.Select(x => x.Label));
            menu.options.First(x => x.Label == "LOX").action();
            Assert.Equal(new[] { 1 }, Comp<CompLiquidTank>(tank).compound.Keys);
            Thing back = Host.Reload(tank);
            tank.DeSpawn();
            GenSpawn.Spawn(back, tank.Position, map, tank.Rotation, WipeMode.Vanish, true);
            Assert.Equal(new[] { 1 }, Comp<CompLiquidTank>(back).compound.Keys);
        }

        /// <summary>
        /// A powered station with a full tank beside it adds 100 of o2 to a stored suit in 60 ticks
        /// (1000 to 1100), charges its battery, and draws 100 W. A colonist on an all-EVA schedule
        /// gets startEVA, and after 700 ticks wears only that suit, leaving the station empty with
        /// its empty graphic.
        /// </summary>
        [Fact]
        public void V14_ColonistSuitsUpAtStationInEvaTime()
        {
            Map map = Host.NewMap();
            var station = Powered((Building_suitStation)Host.Spawn("SuitStation", map, C(5, 5)));
            Tank(map, C(5, 6), 20000f, 20000f);
            Apparel_EVAsuit suit = Suit(null);
            station.GetDirectlyHeldThings().TryAdd(suit);
            suit.o2 = 1000f;
            suit.Battery.StoredEnergy = 0f;
            Tick(60);
            Assert.Equal(1100f, suit.o2);
            Assert.True(suit.Battery.StoredEnergy > 0f);
            Assert.Equal(-100f, Comp<CompPowerTrader>(station).PowerOutput);

            Pawn p = Host.Colonist(map, C(8, 8));
            Schedule(p, DubDef.EVA);
            Job start = Giver<JobGiver_ChangeEvaSuit>().TryIssueJobPackage(p, default).job;
            Assert.Equal("startEVA", start.def.defName);
            p.jobs.StartJob(start);
            Tick(700);
            Assert.Same(suit, p.apparel.WornApparel.Single());
            Assert.Null(station.EVAsuit);
            Assert.Same(GraphicsCache.suitChargeEmpty, station.Graphic);

            // Refuelling from 500 o2 targets the station and ends as Succeeded within 40 ticks.
            suit.o2 = 500f;
            Job refuel = Giver<JobGiver_RefuelSuit>().TryGiveJob(p);
            Assert.Same(station, refuel.targetA.Thing);
            p.jobs.StartJob(refuel);
            Tick(40);
            Assert.NotSame(refuel, p.CurJob);
            Assert.Equal(JobCondition.Succeeded, p.jobs.lastJobEndCondition);
            Assert.InRange(suit.getPercentO2, 0.5f, 0.6f);

            // While the suit is worn, the bladder is refilled to 1 within 150 ticks. MAG reads
            // 0.25, ambient temperature stays 18 with -60 outdoors, blood filth marks the suit,
            // and the pawn's gizmos include both the start and end EVA commands.
            var bladder = p.needs.TryGetNeed<RenlaLix.Need_Bladder>();
            bladder.CurLevel = 0.3f;
            Tick(150);
            Assert.Equal(1f, bladder.CurLevel);
            Assert.Equal(0.25f, suit.MAG);
            map.mapTemperature.outdoorTemp = -60f;
            Assert.Equal(18f, p.AmbientTemperature);
            p.health.DropBloodFilth();
            Assert.True(suit.Bloody);
            var labels = p.GetGizmos().OfType<Command>().Select(g => g.defaultLabel).ToList();
            Assert.Contains("start EVA", labels);
            Assert.Contains("end EVA", labels);

            // Leaving EVA time makes the giver return endEVA, and after 700 ticks the suit is back
            // in the station.
            Schedule(p, TimeAssignmentDefOf.Anything);
            Job end = Giver<JobGiver_ChangeEvaSuit>().TryGiveJob(p);
            Assert.Equal("endEVA", end.def.defName);
            p.jobs.StartJob(end);
            Tick(700);
            Assert.False(p.SuitedUp());
            Assert.Same(suit, station.EVAsuit);

            // Once the suit's nutrients are emptied, another colonist's work job targets the
            // station as targetB. Hauling the ration refills nutrients to 1 and uses up the pack.
            suit.nutrients = 0f;
            Thing ration = Host.Spawn("RationPack", map, C(12, 12));
            Pawn w = Host.Colonist(map, C(13, 13));
            Job load = new JobGiver_Work().TryIssueJobPackage(w, default).job;
            Assert.Same(station, load.targetB.Thing);
            w.jobs.StartJob(load);
            Tick(200);
            Assert.Equal(1f, suit.nutrients);
            Assert.True(ration.Destroyed);
        }

        /// <summary>
        /// The big room (inner 3..7) and the one-cell chamber at (9,5) both hold air. The inner
        /// airlock at (8,5) joins them, and the outer one at (10,5) opens onto the unroofed map.
        /// The unsuited p may use only the inner lock, while the suited s may pass the outer one.
        /// Opening the outer lock puts the inner one into Changing and refuses p's manual open.
        /// </summary>
        [Fact]
        public void V15_AirlockLetsOnlySuitedPawnsIntoVacuum()
        {
            Map map = Host.NewMap();
            var inner = Powered((Building_Airlock)Host.Spawn("Airlock", map, C(8, 5), Rot4.East));
            var outer = Powered((Building_Airlock)Host.Spawn("Airlock", map, C(10, 5), Rot4.East));
            Room(map, 2, 2, 8, 8, 1000f);
            Room(map, 8, 4, 10, 6, 1000f);
            Pawn p = Host.Colonist(map, C(7, 5));
            Pawn s = Host.Colonist(map, C(9, 5));
            Suit(s);
            Tick(2);
            Assert.True(inner.SafeForPawn(p) && inner.PawnCanOpen(p));
            Assert.False(outer.SafeForPawn(p) || outer.PawnCanOpen(p));
            Assert.True(outer.IsForbiddenToPass(p));
            Assert.True(outer.SafeForPawn(s) && outer.PawnCanOpen(s));
            Assert.False(outer.IsForbiddenToPass(s));
            Assert.True(outer.IsOutsideAirlock);
            Assert.Equal(Building_Airlock.AirlockStatus.Safe, inner.airlockStatus);
            // Powered, the airlock opens in 40 ticks; the next test expects 120 when unpowered.
            Assert.Equal(40, inner.TicksToOpenNow);

            outer.DoorOpen();
            Tick(1);
            Assert.Equal(Building_Airlock.AirlockStatus.Changing, inner.airlockStatus);
            Assert.Equal(Building_Airlock.AirlockStatus.Unsafe, outer.airlockStatus);
            inner.StartManualOpenBy(p);
            Assert.False(inner.Open);
        }

        /// <summary>
        /// The locks are unpowered here, so the inner one takes 120 ticks to open against 45 for a
        /// plain autodoor. A suited colonist standing in the outer lock opens it, and after 1002
        /// ticks the inner lock has spent more than 1000 ticks amber. It then blocks an undrafted
        /// suited pawn, but lets the same pawn through once drafted, and that manual open resets
        /// the amber count.
        /// </summary>
        [Fact]
        public void V15_LongAmberBlocksUndraftedAndFreesManualOpen()
        {
            Map map = Host.NewMap();
            var inner = (Building_Airlock)Host.Spawn("Airlock", map, C(8, 5), Rot4.East);
            var outer = (Building_Airlock)Host.Spawn("Airlock", map, C(10, 5), Rot4.East);
            var plain = (Building_Door)Host.Spawn("Autodoor", map, C(5, 8), Rot4.North);
            Room(map, 2, 2, 8, 8, 1000f);
            Room(map, 8, 4, 10, 6, 1000f);
            Pawn p = Host.Colonist(map, C(7, 5));
            Assert.Equal(120, inner.TicksToOpenNow);
            Assert.Equal(45, plain.TicksToOpenNow);
            Suit(Host.Colonist(map, outer.Position));
            outer.DoorOpen();
            Tick(1002);
            Assert.True(inner.TicksAmber > 1000);
            Assert.False(inner.SafeForPawn(p));
            Pawn q = Host.Colonist(map, C(6, 5));
            Suit(q);
            Assert.True(inner.BlocksPawn(q));
            Assert.False(inner.PawnCanOpen(q));
            q.Drafted = true;
            Assert.True(inner.PawnCanOpen(q));
            Assert.False(inner.BlocksPawn(q));
            inner.StartManualOpenBy(q);
            Assert.True(inner.Open);
            Tick(1);
            Assert.Equal(0, inner.TicksAmber);
        }

        /// <summary>
        /// The suited pawn stands outside the air-filled room. Two need intervals leave O2 at 1 and
        /// the suit at 5000 o2. Once the battery is empty, one interval uses 15 (5000 to 4985). The
        /// suited pawn may wander only outside the room, and a bare pawn only inside it.
        /// </summary>
        [Fact]
        public void V14_SuitedPawnBreathesSuitAirAndKeepsToVacuum()
        {
            Map map = Host.NewMap();
            Room(map, 2, 2, 8, 8, 1000f);
            var station = Powered((Building_suitStation)Host.Spawn("SuitStation", map, C(5, 5)));
            Pawn p = Host.Colonist(map, C(12, 12));
            Apparel_EVAsuit suit = Suit(p);
            var need = p.needs.TryGetNeed<Need_O2>();
            need.NeedInterval();
            need.NeedInterval();
            Assert.Null(p.CurJob);
            Assert.Equal(1f, need.CurLevel);
            Assert.Equal(5000f, suit.o2);
            suit.Battery.StoredEnergy = 0f;
            need.NeedInterval();
            Assert.Equal(4985f, suit.o2);
            Assert.False(RCellFinder.CanWanderToCell(C(4, 4), p, p.Position, null, 0, Danger.Deadly));
            Assert.True(RCellFinder.CanWanderToCell(C(13, 13), p, p.Position, null, 0, Danger.Deadly));

            // With the suit forced on and the battery empty, the change giver sends the pawn to
            // the station; with a full battery it gives no job.
            p.outfits.forcedHandler.SetForced(suit, true);
            Job end = Giver<JobGiver_ChangeEvaSuit>().TryGiveJob(p);
            Assert.Same(station, end.targetA.Thing);
            suit.Battery.StoredEnergy = suit.Battery.Props.storedEnergyMax;
            Assert.Null(Giver<JobGiver_ChangeEvaSuit>().TryGiveJob(p));
            // While suited, the pawn gets workout priority 0, and rest at 0.1 gives the EVA rest
            // giver priority 8.
            Assert.Equal(0f, Giver<JobGiver_Workout>().GetPriority(p));
            p.needs.rest.CurLevel = 0.1f;
            Assert.Equal(8f, Giver<JobGiver_GetRestEVASuit>().GetPriority(p));
            // A downed pawn with 100 o2 left has its job ended as InterruptForced within 150
            // ticks.
            p.health.downed = true;
            suit.o2 = 100f;
            Tick(150);
            Assert.Equal(JobCondition.InterruptForced, p.jobs.lastJobEndCondition);

            Pawn bare = Host.Colonist(map, C(3, 3));
            Assert.True(RCellFinder.CanWanderToCell(C(4, 4), bare, bare.Position, null, 0, Danger.Deadly));
            Assert.False(RCellFinder.CanWanderToCell(C(13, 13), bare, bare.Position, null, 0, Danger.Deadly));

            // Asking for CO2 on a tank that still holds 100 of gas 0 opens Dialog_SetGasWarning
            // instead, and the gas stays untouched.
            Thing tank = Tank(map, C(20, 3), 100f);
            ((Command_Action)Comp<CompStorageTank>(tank).CompGetGizmosExtra().First()).action();
            Find.WindowStack.Windows.OfType<FloatMenu>().Last().options.First(x => x.Label == "CO2").action();
            Assert.IsType<Dialog_SetGasWarning>(Find.WindowStack.Windows.Last());
            Assert.Equal(100f, Comp<CompStorageTank>(tank).Gas(0));
        }

        /// <summary>
        /// Each tank holds only 60 of gas 0, yet in 60 ticks the suit still rises by exactly 100
        /// (1000 to 1100). That is the same single amount as from one full tank, drawn from partly
        /// filled tanks.
        /// </summary>
        [Fact]
        public void V14_StationTakesOneFlowRateFromPartlyFilledTanks()
        {
            Map map = Host.NewMap();
            var station = Powered((Building_suitStation)Host.Spawn("SuitStation", map, C(5, 5)));
            Tank(map, C(5, 6), 60f, 20000f);
            Tank(map, C(4, 5), 60f, 20000f);
            Apparel_EVAsuit suit = Suit(null);
            station.GetDirectlyHeldThings().TryAdd(suit);
            suit.o2 = 1000f;
            Tick(60);
            Assert.Equal(1100f, suit.o2);
        }

        /// <summary>
        /// Taking the suit out of the pawn's apparel during refuelling ends the job as
        /// Incompletable on the next tick.
        /// </summary>
        [Fact]
        public void V14_RefuelEndsWhenTheSuitComesOff()
        {
            Map map = Host.NewMap();
            Powered(Host.Spawn("SuitStation", map, C(5, 5)));
            Tank(map, C(5, 6), 20000f, 20000f);
            Pawn p = Host.Colonist(map, C(8, 8));
            Apparel_EVAsuit suit = Suit(p);
            suit.o2 = 500f;
            p.jobs.StartJob(Giver<JobGiver_RefuelSuit>().TryGiveJob(p));
            p.apparel.GetDirectlyHeldThings().Remove(suit);
            Tick(1);
            Assert.Equal(JobCondition.Incompletable, p.jobs.lastJobEndCondition);
        }

        /// <summary>
        /// The station's "Make Hab Area" gizmo builds an area over its room, including (3,3). After
        /// new allowed areas are made until TryMakeNewAllowed fails, the same gizmo leaves HABarea
        /// null.
        /// </summary>
        [Fact]
        public void V14_StationMakesHabAreaOfItsRoomWhileAreasAreLeft()
        {
            Map map = Host.NewMap();
            Room(map, 2, 2, 8, 8, 1000f);
            var station = (Building_suitStation)Host.Spawn("SuitStation", map, C(5, 5));
            Command_Action make = station.GetGizmos().OfType<Command_Action>().First(g => g.defaultLabel == "Make Hab Area");
            make.action();
            Assert.Contains(C(3, 3), station.HABarea.ActiveCells);
            while (map.areaManager.TryMakeNewAllowed(out _)) { }
            station.HABarea = null;
            make.action();
            Assert.Null(station.HABarea);
        }

        /// <summary>
        /// A scrubber value of 250 survives Host.Reload. A suit worn by a factionless pawn keeps
        /// the same battery charge over 150 ticks.
        /// </summary>
        [Fact]
        public void V14_SuitKeepsItsScrubberThroughALoadAndSparesAFactionlessWearer()
        {
            Map map = Host.NewMap();
            Apparel_EVAsuit suit = Suit(null);
            suit.co2Scrubber = 250f;
            Assert.Equal(250f, Host.Reload(suit).co2Scrubber);
            Pawn wild = Host.Colonist(map, C(8, 8));
            wild.SetFaction(null);
            float charge = Suit(wild).Battery.StoredEnergy;
            Tick(150);
            Assert.Equal(charge, wild.apparel.WornApparel.OfType<Apparel_EVAsuit>().Single().Battery.StoredEnergy);
        }

        /// <summary>
        /// A powered treadmill draws a positive workout priority and is the job's target. After 100
        /// ticks the pawn stands on it working out, fitness is above 0.505, and the treadmill
        /// reports use. After the job ends, 150 ticks take off between 0.001 and 0.002 and free the
        /// machine.
        /// </summary>
        [Fact]
        public void V16_ColonistWorksOutOnTreadmill()
        {
            Map map = Host.NewMap();
            var mill = Powered((Building_Treadmill)Host.Spawn("Treadmill", map, C(5, 5)));
            Pawn p = Host.Colonist(map, C(8, 8));
            var fit = p.needs.TryGetNeed<Need_Fitness>();
            var giver = Giver<JobGiver_Workout>();
            Assert.True(giver.GetPriority(p) > 0f);
            Job job = giver.TryIssueJobPackage(p, default).job;
            Assert.Same(mill, job.targetA.Thing);
            p.jobs.StartJob(job);
            Tick(100);
            Assert.Equal("workout", p.CurJobDef.defName);
            Assert.Equal(mill.Position, p.Position);
            Assert.True(fit.CurLevel > 0.505f);
            Assert.True(mill.BeingUsed);
            p.jobs.EndCurrentJob(JobCondition.InterruptForced);
            float before = fit.CurLevel;
            Tick(150);
            Assert.InRange(before - fit.CurLevel, 0.001f, 0.002f);
            Assert.False(mill.BeingUsed);

            // Traced: fitness 0.1 gives stage 0, 0.2 gives 1, 0.5 gives -1, 0.8 gives 2 and 0.9
            // gives 3.
            int[] stages = new[] { 0.1f, 0.2f, 0.5f, 0.8f, 0.9f }.Select(l => { fit.CurLevel = l; return Stage("FitnessLevel", p); }).ToArray();
            Assert.Equal(new[] { 0, 1, -1, 2, 3 }, stages);
            Assert.Equal(0, Stage("Claustrophile", p));
            // Claustrophile reads stage 0 without a suit and -1 once the suit is worn.
            Suit(p);
            Assert.Equal(-1, Stage("Claustrophile", p));
            // Five freshly spawned colonists all start in the Normal BMI category.
            Assert.All(Enumerable.Range(0, 5).Select(i => Host.Colonist(map, C(10 + i, 2))), c => Assert.Equal(BMI.Normal, c.needs.TryGetNeed<Need_BodyMass>().CurCategory));
        }

        /// <summary>
        /// Body mass 0.1 and rest 0.1. The GetRest job puts the pawn in bed within 600 ticks, and
        /// its body type becomes Thin.
        /// </summary>
        [Fact]
        public void V16_TiredPawnSleepsInBedAndTakesItsBodyType()
        {
            Map map = Host.NewMap();
            Host.Spawn("Bed", map, C(4, 4));
            Pawn p = Host.Colonist(map, C(8, 8));
            p.needs.TryGetNeed<Need_BodyMass>().CurLevel = 0.1f;
            p.needs.rest.CurLevel = 0.1f;
            p.jobs.StartJob(new JobGiver_GetRest().TryGiveJob(p));
            Tick(600);
            Assert.True(p.InBed());
            Assert.Equal(BodyTypeDefOf.Thin, p.story.bodyType);
        }

        /// <summary>
        /// In an all-Fitness schedule, fitness 0.5 gives workout priority 9 and 0.95 gives 1.
        /// </summary>
        [Fact]
        public void V16_UnfitPawnWorksOutInItsFitnessBlock()
        {
            Map map = Host.NewMap();
            Pawn p = Host.Colonist(map, C(8, 8));
            Schedule(p, DubDef.Fitness);
            p.needs.TryGetNeed<Need_Fitness>().CurLevel = 0.5f;
            Assert.Equal(9f, Giver<JobGiver_Workout>().GetPriority(p));
            p.needs.TryGetNeed<Need_Fitness>().CurLevel = 0.95f;
            Assert.Equal(1f, Giver<JobGiver_Workout>().GetPriority(p));
        }
    }
}
