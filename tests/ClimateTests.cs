/*
 * Tests plumbing, heating, cooling and water networks on fresh Host maps. Helpers find the
 * PlumbingNet of a given pipe type that holds a thing, lay rows of pipes, build walled and roofed
 * rooms, read or set room temperature, and pick gizmos by label. Each test spawns buildings and
 * ticks the game with Start.Tick so nets rebuild and comps run. The asserts then cover net
 * membership and capacity, power draw, stored water and heat, placement results and overlay
 * meshes. Global settings such as god mode and CoolingEfficiency are changed only inside try
 * blocks and restored in finally.
 */
using System.Linq;
using ElveRia;
using Example;
using RenlaLix;
using RimWorld;
using Verse;
using Xunit;

namespace Tests
{
    public class ClimateTests
    {
        /// <summary>
        /// Tests lay things out from A, so A + E * n is n cells east of (10,10).
        /// </summary>
        static readonly IntVec3 A = new IntVec3(10, 0, 10);
        static readonly IntVec3 E = IntVec3.East;

        /// <summary>
        /// Looks for the net whose NetType equals the cast pipe type and whose PipedThings holds t.
        /// First throws when there is none, so a thing missing from its net fails the test.
        /// </summary>
        static PlumbingNet Net(Thing t, RenlaLix.PipeType mode) =>
            ElveRia.DubUtils.PipeNet(t.Map).PipeNets.First(n => n.NetType == (int)mode && n.PipedThings.Contains(t));

        static T Comp<T>(Thing t) where T : ThingComp => ((ThingWithComps)t).GetComp<T>();

        static T Powered<T>(T t) where T : Thing { Comp<CompPowerTrader>(t).PowerOn = true; return t; }

        // A row of pipes of this def from a, n cells east.
        static void Row(string def, Map map, IntVec3 a, int n) { for (int i = 0; i < n; i++) Host.Spawn(def, map, a + E * i); }

        // Walls round the rect and a roof inside.
        static void Room(Map map, int x0, int z0, int x1, int z1)
        {
            // Unlike the room helper in the atmosphere tests, this one walls every edge cell and
            // sets no air.
            var outer = CellRect.FromLimits(x0, z0, x1, z1);
            foreach (IntVec3 c in outer.EdgeCells) Host.Spawn("Wall", map, c);
            foreach (IntVec3 c in outer.ContractedBy(1)) map.roofGrid.SetRoof(c, RoofDefOf.RoofConstructed);
        }

        /// <summary>
        /// With a value, it sets the temperature of t's room before reading; without one it only
        /// reads t's ambient temperature.
        /// </summary>
        static float Temp(Thing t, float? set = null)
        {
            if (set is float v) t.GetRoom().Temperature = v;
            return t.AmbientTemperature;
        }

        /// <summary>
        /// Returns the first Command whose defaultLabel matches exactly, and throws if none does.
        /// </summary>
        static Command Gizmo(Thing t, string label) => t.GetGizmos().OfType<Command>().First(g => g.defaultLabel == label);

        /// <summary>
        /// The room's inner cells run 5..9. Ducts at x 8..11 on z 7 carry the vent at (7,7) out
        /// through the wall to the outdoor unit at (12,7). From 35° the room falls to 20..30 in 500
        /// ticks at 100 W per power mode: mode 2 draws 200 W. Two presses of LowerPower from 2 end
        /// at 1, not 0. At 21° the unit drops to low-power mode at 20 W.
        /// </summary>
        [Fact]
        public void E2_OutdoorUnitCoolsRoomThroughVentAndDucts()
        {
            Map map = Host.NewMap();
            Room(map, 4, 4, 10, 10);
            Thing vent = Host.Spawn("DBH_AirconVent", map, new IntVec3(7, 0, 7));
            Row("DBH_AirPipe", map, new IntVec3(8, 0, 7), 4);
            Thing unit = Powered(Host.Spawn("DBH_AirconOutdoor", map, new IntVec3(12, 0, 7)));
            Temp(vent, 35f);
            Start.Tick(500);
            PlumbingNet net = Net(unit, RenlaLix.PipeType.Air);
            Assert.Same(net, Net(vent, RenlaLix.PipeType.Air));
            Assert.Equal(1f, net.CoolingCap);
            Assert.InRange(Temp(vent), 20f, 30f);
            var power = Comp<CompPowerTrader>(unit);
            Assert.Equal(-100f, power.PowerOutput);
            Gizmo(unit, "RaisePower").ProcessInput(null);
            Start.Tick(1);
            Assert.Equal(2, Comp<CompAirconBaseUnit>(unit).PowerMode);
            Assert.Equal(-200f, power.PowerOutput);
            Gizmo(unit, "LowerPower").ProcessInput(null);
            Gizmo(unit, "LowerPower").ProcessInput(null);
            Assert.Equal(1, Comp<CompAirconBaseUnit>(unit).PowerMode);
            string text = unit.GetInspectString();
            Assert.Contains("ConnectedCoolingCapacity", text);
            Assert.Contains("CoolingMode", text);
            Temp(vent, 21f);
            Start.Tick(500);
            Assert.True(Comp<CompAirconBaseUnit>(unit).LowPowerMode);
            Assert.Equal(-20f, power.PowerOutput);
        }

        /// <summary>
        /// A powered fan brings a 35° room down to 25..31 in 1000 ticks at 50 W. At 20° it leaves
        /// the room at 20 and draws only 15 W.
        /// </summary>
        [Fact]
        public void E3_CeilingFanCoolsWarmRoom()
        {
            Map map = Host.NewMap();
            Room(map, 4, 4, 10, 10);
            Thing fan = Powered(Host.Spawn("DBH_CeilingFan", map, new IntVec3(6, 0, 6)));
            Temp(fan, 35f);
            Start.Tick(1000);
            Assert.InRange(Temp(fan), 25f, 31f);
            Assert.Equal(-50f, Comp<CompPowerTrader>(fan).PowerOutput);
            Temp(fan, 20f);
            Start.Tick(250);
            Assert.Equal(20f, Temp(fan), 1);
            Assert.Equal(-15f, Comp<CompPowerTrader>(fan).PowerOutput);
        }

        /// <summary>
        /// The valve sits between two water pipes. A single flick gizmo press splits or rejoins
        /// their nets at once, with no tick needed. While closed, the inspect text says ValveClosed
        /// and the graphic path ends in _Off. Reopening restores the def's own graphic.
        /// </summary>
        [Fact]
        public void E4_ValveClosesAndOpensPipeNet()
        {
            Map map = Host.NewMap();
            Thing a = Host.Spawn("DBH_WaterPipe", map, A);
            Thing valve = Host.Spawn("DBH_WaterValve", map, A + E);
            Thing b = Host.Spawn("DBH_WaterPipe", map, A + E * 2);
            Start.Tick(1);
            Assert.Same(Net(a, RenlaLix.PipeType.Water), Net(b, RenlaLix.PipeType.Water));
            Command flick = Gizmo(valve, "CommandDesignateTogglePowerLabel");
            flick.ProcessInput(null);
            Assert.NotSame(Net(a, RenlaLix.PipeType.Water), Net(b, RenlaLix.PipeType.Water));
            Assert.Contains("ValveClosed", valve.GetInspectString());
            Assert.EndsWith("_Off", valve.Graphic.path);
            flick.ProcessInput(null);
            Assert.Same(Net(a, RenlaLix.PipeType.Water), Net(b, RenlaLix.PipeType.Water));
            Assert.DoesNotContain("ValveClosed", valve.GetInspectString());
            Assert.Same(valve.def.graphic, valve.Graphic);
        }

        /// <summary>
        /// Runs the build designator's cell check for the def at the given rotation, so the def's
        /// placement rules decide Accepted and Reason.
        /// </summary>
        static AcceptanceReport Place(string def, Map map, IntVec3 c, Rot4 rot = default) =>
            new Designator_Build(DefDatabase<ThingDef>.GetNamed(def)) { placingRot = rot }.CanDesignateCell(c);

        /// <summary>
        /// Traced refusals: a water pipe on the existing water pipe at A, on the tower at A+3E, and
        /// on the valve blueprint at A+2E. An air pipe is accepted over both water things. A fan is
        /// refused on the existing fan and on the wall, but accepted at A+4N. A freezer there is
        /// refused facing North, toward the wall at A+5N, and accepted facing South.
        /// </summary>
        [Fact]
        public void E5_PlaceWorkersAcceptAndRefuse()
        {
            Map map = Host.NewMap();
            Host.Spawn("DBH_WaterPipe", map, A);
            Host.Spawn("DBH_WaterTower", map, A + E * 3);
            Host.Spawn("DBH_CeilingFan", map, A + IntVec3.North * 3);
            Host.Spawn("Wall", map, A + IntVec3.North * 5);
            Start.Tick(1);
            Assert.Equal("Pipe exists here", Place("DBH_WaterPipe", map, A).Reason);
            Assert.False(Place("DBH_WaterPipe", map, A + E * 3).Accepted);
            Assert.True(Place("DBH_WaterPipe", map, A + E).Accepted);
            Assert.True(Place("DBH_AirPipe", map, A).Accepted);
            GenConstruct.PlaceBlueprintForBuild(DefDatabase<ThingDef>.GetNamed("DBH_WaterValve"), A + E * 2, map, Rot4.North, Faction.OfPlayer, null);
            Assert.Equal("Building with same pipe type exists here", Place("DBH_WaterPipe", map, A + E * 2).Reason);
            Assert.True(Place("DBH_AirPipe", map, A + E * 2).Accepted);
            Assert.False(Place("DBH_CeilingFan", map, A + IntVec3.North * 3).Accepted);
            Assert.False(Place("DBH_CeilingFan", map, A + IntVec3.North * 5).Accepted);
            Assert.True(Place("DBH_CeilingFan", map, A + IntVec3.North * 4).Accepted);
            Assert.Equal("MustPlaceFreezerWithFreeSpaces", Place("DBH_Freezer", map, A + IntVec3.North * 4, Rot4.North).Reason);
            Assert.True(Place("DBH_Freezer", map, A + IntVec3.North * 4, Rot4.South).Accepted);
        }

        /// <summary>
        /// Both defs are checked to carry an injected heating pipe comp and a boiler or heat-store
        /// comp. After 1000 ticks, the reactor, pipes, radiator and tank share one heating net at
        /// capacity 1, and the tank's heater temperature is above 0.3.
        /// </summary>
        [Fact]
        public void E6_InjectedRadiatorBoilerAndTankHeatStoreWork()
        {
            Map map = Host.NewMap();
            ThingDef radiator = DefDatabase<ThingDef>.GetNamed("CoolingRadiator"), tankDef = DefDatabase<ThingDef>.GetNamed("HotWaterTank");
            Assert.Contains(radiator.comps, c => c is CompProperties_Pipe p && p.mode == RenlaLix.PipeType.Heating);
            Assert.Contains(radiator.comps, c => c.compClass == typeof(CompBoilerNuclear));
            Assert.Contains(tankDef.comps, c => c is CompProperties_Pipe p && p.mode == RenlaLix.PipeType.Heating);
            Assert.Contains(tankDef.comps, c => c.compClass == typeof(CompHeatStore));
            Thing reactor = Host.Spawn("CoolingRadiator", map, A);
            Row("DBH_HeatingPipe", map, A + E * 2, 2);
            Thing rad = Host.Spawn("DBH_Radiator", map, A + E * 4);
            Thing tank = Host.Spawn("HotWaterTank", map, A + E * 5);
            Start.Tick(1000);
            PlumbingNet net = Net(reactor, RenlaLix.PipeType.Heating);
            Assert.Same(net, Net(tank, RenlaLix.PipeType.Heating));
            Assert.Equal(1f, net.HeatingCap);
            Assert.True(Comp<CompHeatStore>(tank).HeaterTemp > 0.3f);
        }

        /// <summary>
        /// The tower, the three pipes at A+2E..A+4E and the well form one water net with 3 pipes,
        /// one tower and one well. Destroying the middle pipe splits it on the next tick, and a new
        /// pipe there rejoins it. A second pipe spawned on the same cell leaves only one pipe
        /// there, and it is the new one, which stays spawned.
        /// </summary>
        [Fact]
        public void H1_PipeNetsFormSplitAndRejoin()
        {
            Map map = Host.NewMap();
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Row("DBH_WaterPipe", map, A + E * 2, 3);
            Thing well = Host.Spawn("DBH_WaterWell", map, A + E * 5);
            Start.Tick(1);
            PlumbingNet net = Net(tower, RenlaLix.PipeType.Water);
            Assert.Same(net, Net(well, RenlaLix.PipeType.Water));
            Assert.Equal(3, net.Pipes.Count);
            Assert.Single(net.WaterTowers);
            Assert.Single(net.WaterWells);
            Thing middle = (A + E * 3).GetThingList(map).First(t => t.def.defName == "DBH_WaterPipe");
            middle.Destroy();
            Start.Tick(1);
            Assert.NotSame(Net(tower, RenlaLix.PipeType.Water), Net(well, RenlaLix.PipeType.Water));
            Host.Spawn("DBH_WaterPipe", map, A + E * 3);
            Start.Tick(1);
            Assert.Same(Net(tower, RenlaLix.PipeType.Water), Net(well, RenlaLix.PipeType.Water));
            Thing twin = Host.Spawn("DBH_WaterPipe", map, A + E * 3);
            Assert.Single((A + E * 3).GetThingList(map), t => t.def.defName == "DBH_WaterPipe");
            Assert.True(twin.Spawned);
        }

        /// <summary>
        /// In 600 ticks the pump fills the first tower to about 10. PullWater is all-or-nothing: 5
        /// succeeds and removes 5, while 1000 fails and removes nothing. PushWater(5) returns 0
        /// left over and restores the total. A filter raises quality from Untreated to Treated,
        /// sewage of 100 near the well pollutes it fully within 1500 ticks, and removing the filter
        /// then leaves Contaminated.
        /// </summary>
        [Fact]
        public void H2_WellPumpTowerSupplyAndQuality()
        {
            Map map = Host.NewMap();
            Thing well = Host.Spawn("DBH_WaterWell", map, A);
            Thing pump = Powered(Host.Spawn("DBH_WaterPump", map, A + E));
            Thing t1 = Host.Spawn("DBH_WaterTower", map, A + E * 2);
            Thing t2 = Host.Spawn("DBH_WaterTower", map, A + E * 4);
            Start.Tick(600);
            var s1 = Comp<CompWaterStorage>(t1);
            Assert.InRange(s1.WaterStorage, 9.9f, 10f);
            PlumbingNet net = Net(t1, RenlaLix.PipeType.Water);
            float before = net.WaterStorage;
            Assert.True(net.PullWater(5, out _));
            Assert.Equal(before - 5, net.WaterStorage, 3);
            Assert.False(net.PullWater(1000, out _));
            Assert.Equal(before - 5, net.WaterStorage, 3);
            Assert.Equal(0f, net.PushWater(5));
            Assert.Equal(before, net.WaterStorage, 3);
            Assert.Equal(ContaminationLevel.Untreated, s1.WaterQuality);
            Thing filter = Powered(Host.Spawn("DBH_WaterFilter", map, A + IntVec3.North));
            Start.Tick(10);
            Assert.Equal(ContaminationLevel.Treated, s1.WaterQuality);
            RenlaLix.DubUtils.Hygiene(map).SewageGrid.SetAt(A + IntVec3.South * 2, 100f);
            Start.Tick(1500);
            Assert.True(Comp<CompWaterInlet>(well).PollutionPct >= 1f);
            filter.Destroy();
            Start.Tick(10);
            Assert.Equal(ContaminationLevel.Contaminated, s1.WaterQuality);
        }

        /// <summary>
        /// Ducts at x 8..11 carry heat from the boiler at (12,7) to the radiator at (7,7). The
        /// thermostat sits at (7,6) and the hot water tank at (12,8). After 1000 ticks the net
        /// capacity is asserted as 250/350, the room is above 15°, and the tank's heat is 0.2..0.3.
        /// Drawing 0.05 of hot water lowers that heat by 0.05 times WaterHeatingRate. At 25° with a
        /// full tank, the boiler drops to capacity 0 and 20 W.
        /// </summary>
        [Fact]
        public void H3_BoilerHeatsRadiatorAndTankUntilThermostatSatisfied()
        {
            Map map = Host.NewMap();
            Room(map, 4, 4, 10, 10);
            Thing boiler = Powered(Host.Spawn("DBH_Boiler", map, new IntVec3(12, 0, 7)));
            Row("DBH_HeatingPipe", map, new IntVec3(8, 0, 7), 4);
            Thing rad = Host.Spawn("DBH_Radiator", map, new IntVec3(7, 0, 7));
            Host.Spawn("DBH_Thermostat", map, new IntVec3(7, 0, 6));
            Thing tank = Host.Spawn("HotWaterTank", map, new IntVec3(12, 0, 8));
            Temp(rad, 10f);
            Start.Tick(1000);
            PlumbingNet net = Net(boiler, RenlaLix.PipeType.Heating);
            Assert.Same(net, Net(tank, RenlaLix.PipeType.Heating));
            Assert.Equal(250f / 350f, net.HeatingCap, 3);
            Assert.True(Temp(rad) > 15f);
            var store = Comp<CompHeatStore>(tank);
            float heat = store.HeaterTemp;
            Assert.InRange(heat, 0.2f, 0.3f);
            Assert.True(Net(tank, RenlaLix.PipeType.Water).PullHotWater(0.05f));
            Assert.Equal(heat - 0.05f * RenlaLix.ModOption.WaterHeatingRate.Val, store.HeaterTemp, 4);
            Assert.Equal(-500f, Comp<CompPowerTrader>(boiler).PowerOutput);
            Temp(rad, 25f);
            store.HeaterTemp = 1f;
            Start.Tick(1);
            Assert.Equal(0f, Comp<CompBoiler>(boiler).Capacity);
            Assert.Equal(-20f, Comp<CompPowerTrader>(boiler).PowerOutput);
        }

        /// <summary>
        /// The tank starts full. After 600 ticks the trough holds 50 and the tower 950, so the
        /// trough's fuel is exactly the water taken from the 1000.
        /// </summary>
        [Fact]
        public void H4_TroughFillsFromTowerThroughPipe()
        {
            Map map = Host.NewMap();
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Comp<CompWaterStorage>(tower).FillTank();
            Host.Spawn("DBH_WaterPipe", map, A + E * 2);
            Thing trough = Host.Spawn("DBH_WaterTrough", map, A + E * 3);
            Start.Tick(600);
            Assert.Equal(50f, Comp<CompRefuelable>(trough).Fuel, 3);
            Assert.Equal(950f, Comp<CompWaterStorage>(tower).WaterStorage, 3);
        }

        /// <summary>
        /// Takes the layer of the given class name from section (0,0), which holds every cell these
        /// tests draw near A.
        /// </summary>
        static SectionLayer Layer(Map map, string type) => map.mapDrawer.sections[0, 0].layers.First(l => l.GetType().Name == type);

        /// <summary>
        /// Each pipe cell adds 4 vertices to its type's overlay: 3 air pipes give 12, and a single
        /// pipe of each other type gives 4. A second sewage pipe makes 8, and an adjacent toilet
        /// brings it to 12. The fertilizer layer stays disabled until a fertilizer area exists.
        /// </summary>
        [Fact]
        public void H5_PipeAndFertilizerOverlaysPrint()
        {
            Map map = Host.NewMap();
            Row("DBH_AirPipe", map, A, 3);
            Host.Spawn("DBH_SewagePipe", map, A + IntVec3.North);
            Host.Spawn("DBH_WaterPipe", map, A + IntVec3.North * 2);
            Host.Spawn("DBH_HeatingPipe", map, A + IntVec3.North * 3);
            map.mapDrawer.RegenerateEverythingNow();
            Assert.Equal(12, Layer(map, "SectionLayer_AirDuctOverlay").subMeshes.Sum(m => m.verts.Count));
            Assert.Equal(4, Layer(map, "SectionLayer_SewagePipeOverlay").subMeshes.Sum(m => m.verts.Count));
            Assert.Equal(4, Layer(map, "SectionLayer_WaterPipeOverlay").subMeshes.Sum(m => m.verts.Count));
            Assert.Equal(4, Layer(map, "SectionLayer_HeatingPipeOverlay").subMeshes.Sum(m => m.verts.Count));
            Host.Spawn("DBH_SewagePipe", map, A + IntVec3.North + E);
            map.mapDrawer.MapMeshDrawerUpdate_First();
            Assert.Equal(8, Layer(map, "SectionLayer_SewagePipeOverlay").subMeshes.Sum(m => m.verts.Count));
            Host.Spawn("DBH_Toilet", map, A + IntVec3.North + E * 2);
            map.mapDrawer.MapMeshDrawerUpdate_First();
            Assert.Equal(12, Layer(map, "SectionLayer_SewagePipeOverlay").subMeshes.Sum(m => m.verts.Count));
            Assert.True(Layer(map, "SectionLayer_FertilizerGrid").subMeshes.Single().disabled);
            // Drawing with the air pipe designator selected, and then the outdoor unit's selection
            // overlays, must run without error. The overlays also set MarkHeatingForDraw.
            Find.DesignatorManager.Select(new Designator_Build(DefDatabase<ThingDef>.GetNamed("DBH_AirPipe")));
            map.mapDrawer.DrawMapMesh();
            Find.DesignatorManager.Deselect();
            Thing unit = Host.Spawn("DBH_AirconOutdoor", map, A + E * 3);
            unit.DrawExtraSelectionOverlays();
            Assert.True(RenlaLix.DubUtils.Hygiene(map).MarkHeatingForDraw);
            map.mapDrawer.DrawMapMesh();

            map.terrainGrid.SetTerrain(A + IntVec3.South, DefDatabase<TerrainDef>.GetNamed("Soil"));
            var fert = new Designator_AreaPlaceFertilizer();
            // God mode is on only around the designator calls, and the finally block switches it
            // off and deselects even if an assert or call throws.
            DebugSettings.godMode = true;
            try
            {
                fert.ProcessInput(null);
                ((FloatMenu)Find.WindowStack.windows.Last()).options.First(x => x.Label == "AddFertilizerArea").Chosen();
                fert.DesignateMultiCell(new[] { A + IntVec3.South });
            }
            finally { DebugSettings.godMode = false; Find.DesignatorManager.Deselect(); }
            map.mapDrawer.MapMeshDrawerUpdate_First();
            LayerSubMesh mesh = Layer(map, "SectionLayer_FertilizerGrid").subMeshes.Single();
            Assert.False(mesh.disabled);
            // The cell is A+South = (10,9), so the index is (10 × 17 + 9) × 9 + 8 = 1619. Its
            // colour alpha must be 130 once the area is painted.
            Assert.Equal(130, mesh.colors[(A.x * 17 + A.z - 1) * 9 + 8].a);
        }

        /// <summary>
        /// The plumbing category's single special designator offers no "gas pipe" entry. After
        /// "water pipe" is chosen, dragging over three cells designates only the water pipe at A,
        /// as the one designation on the map. Afterwards A is refused because it is already marked,
        /// and the other cells because they hold no water pipe.
        /// </summary>
        [Fact]
        public void H6_RemovePlumbingMarksChosenPipes()
        {
            Map map = Host.NewMap();
            Thing pipe = Host.Spawn("DBH_WaterPipe", map, A);
            Host.Spawn("DBH_SewagePipe", map, A + E);
            var des = (Designator)System.Activator.CreateInstance(DefDatabase<DesignationCategoryDef>.GetNamed("DBHPlumbing").specialDesignatorClasses.Single());
            des.ProcessInput(null);
            var menu = (FloatMenu)Find.WindowStack.windows.Last();
            Assert.DoesNotContain(menu.options, x => x.Label == "gas pipe");
            menu.options.Single(x => x.Label == "water pipe").Chosen();
            Assert.Same(des, Find.DesignatorManager.SelectedDesignator);
            Assert.True(des.CanDesignateCell(A).Accepted);
            des.DesignateMultiCell(new[] { A, A + E, A + E * 2 });
            Assert.NotNull(map.designationManager.DesignationOn(pipe, DesignationDefOf.Deconstruct));
            Assert.Single(map.designationManager.allDesignations);
            Assert.False(des.CanDesignateCell(A).Accepted);
            Assert.False(des.CanDesignateCell(A + E).Accepted);
            Assert.False(des.CanDesignateCell(A + E * 2).Accepted);
            // GenSpawn of a bare MakeThing pipe sets no faction. That pipe is still accepted,
            // while a pipe already marked for uninstall is refused.
            Thing unowned = GenSpawn.Spawn(ThingMaker.MakeThing(pipe.def), A + IntVec3.North, map);
            Thing uninstall = Host.Spawn("DBH_WaterPipe", map, A + IntVec3.South);
            map.designationManager.AddDesignation(new Designation(uninstall, DesignationDefOf.Uninstall));
            Assert.True(des.CanDesignateCell(unowned.Position).Accepted);
            Assert.False(des.CanDesignateCell(uninstall.Position).Accepted);
            Find.DesignatorManager.Deselect();
        }

        /// <summary>
        /// Ducts at x 8..12 join the vent in the first room to the unit at (13,7) in the second.
        /// Indoor capacity 300 against the unit's output gives CoolingCap 1/3. Ten RaisePower
        /// presses from mode 1 stop at 8, not 11, for 800 W and full capacity. A breakdown drops
        /// capacity to 0.
        /// </summary>
        [Fact]
        public void AirconRatioModesBreakdownOverrideAndEfficiency()
        {
            Map map = Host.NewMap();
            // The original setting is saved so the finally block can restore it whatever happens
            // in between.
            bool setting = ElveRiaMod.Settings.CoolingEfficiency;
            Room(map, 4, 4, 10, 10);
            Room(map, 12, 4, 16, 10);
            Thing vent = Host.Spawn("DBH_AirconVent", map, new IntVec3(7, 0, 7));
            Host.Spawn("DBH_Freezer", map, new IntVec3(7, 0, 8), Rot4.South);
            Row("DBH_AirPipe", map, new IntVec3(8, 0, 7), 5);
            Thing unit = Powered(Host.Spawn("DBH_AirconOutdoor", map, new IntVec3(13, 0, 7)));
            var ac = Comp<CompAirconBaseUnit>(unit);
            Temp(vent, 21f);
            Temp(unit, 21f);
            Start.Tick(250);
            PlumbingNet net = Net(vent, RenlaLix.PipeType.Air);
            Assert.Equal(300f, net.IndoorUnitCapacitySum);
            Assert.Equal(1f / 3f, net.CoolingCap, 4);
            Assert.True(ac.LowPowerMode);
            Gizmo(unit, "OverrideThermostat").ProcessInput(null);
            for (int i = 0; i < 10; i++) Gizmo(unit, "RaisePower").ProcessInput(null);
            Start.Tick(250);
            Assert.False(ac.LowPowerMode);
            Assert.Equal(8, ac.PowerMode);
            Assert.Equal(1f, net.CoolingCap);
            Assert.Equal(-800f, Comp<CompPowerTrader>(unit).PowerOutput);
            Comp<CompBreakdownable>(unit).DoBreakdown();
            Start.Tick(1);
            Assert.Equal(0f, net.CoolingCap);
            Comp<CompBreakdownable>(unit).Notify_Repaired();
            try
            {
                ElveRiaMod.Settings.CoolingEfficiency = true;
                Temp(unit, 95f);
                Start.Tick(250);
                // With efficiency enabled at 95°, the formula gives 1 − (95 − 30) / 130 = 0.5,
                // checked to one decimal place.
                Assert.Equal(1f - (Temp(unit) - 30f) / 130f, ac.efficiency, 1);
                Assert.Contains("CoolingEfficiencyBad", unit.GetInspectString());
                ElveRiaMod.Settings.CoolingEfficiency = false;
                Temp(unit, 21f);
                // With the setting off, efficiency is no longer updated and keeps its last value
                // through 250 ticks, despite the cooler room.
                float eff = ac.efficiency;
                Start.Tick(250);
                Assert.Equal(eff, ac.efficiency);
            }
            finally { ElveRiaMod.Settings.CoolingEfficiency = setting; }
        }

        /// <summary>
        /// Three towers at 998, 995 and 995 take a push of 9 with nothing left over: 2 fills the
        /// first, and the other 7 splits 3.5 each. A push of 10 then returns all 10 and leaves 2997
        /// stored. A pull of 0 fails. One contaminated tower marks the whole net, and draining all
        /// 2997 reports Contaminated.
        /// </summary>
        [Fact]
        public void WaterNetPushPullAndHotWaterRules()
        {
            Map map = Host.NewMap();
            var towers = new[] { A, A + E * 2, A + E * 4 }.Select(c => Comp<CompWaterStorage>(Host.Spawn("DBH_WaterTower", map, c))).ToArray();
            Thing warm = Host.Spawn("HotWaterTank", map, A + E * 6);
            Thing cold = Host.Spawn("HotWaterTank", map, A + E * 7);
            Start.Tick(1);
            PlumbingNet net = Net(warm, RenlaLix.PipeType.Water);
            Assert.Equal(3, net.WaterTowers.Count);
            Assert.False(net.PullWater(0f, out _));
            towers[0].WaterStorage = 998; towers[1].WaterStorage = 995; towers[2].WaterStorage = 995;
            Assert.Equal(0f, net.PushWater(9f));
            Assert.Equal(new[] { 1000f, 998.5f, 998.5f }, towers.Select(t => t.WaterStorage));
            Assert.Equal(10f, net.PushWater(10f));
            Assert.Equal(2997f, net.WaterStorage);
            towers[1].WaterQuality = ContaminationLevel.Contaminated;
            Assert.True(net.IsNetContaminated());
            Assert.True(net.PullWater(2997f, out ContaminationLevel level));
            Assert.Equal(ContaminationLevel.Contaminated, level);
            Assert.Equal(0f, net.WaterStorage);
            Assert.False(net.PullWater(1f, out _));
            // Hot water comes only from the tank with heat. Taking 0.2 lowers it by 0.2 times the
            // rate, and the cold tank stays at 0. A request of 5 still succeeds and empties the
            // warm tank to 0, after which 0.1 fails.
            float rate = RenlaLix.ModOption.WaterHeatingRate.Val;
            Comp<CompHeatStore>(warm).HeaterTemp = 0.5f;
            Assert.True(net.PullHotWater(0.2f));
            Assert.Equal(0.5f - 0.2f * rate, Comp<CompHeatStore>(warm).HeaterTemp, 4);
            Assert.Equal(0f, Comp<CompHeatStore>(cold).HeaterTemp);
            Assert.True(net.PullHotWater(5f));
            Assert.Equal(0f, Comp<CompHeatStore>(warm).HeaterTemp);
            Assert.False(net.PullHotWater(0.1f));
        }

        /// <summary>
        /// The boiler, radiator and thermostat form one heating net. Capacity is 0 until the
        /// thermostat target is raised to 30, which gives the net capacity 1. The "Power Mode: 1"
        /// gizmo then gives capacity 500 at 1000 W. Switching the boiler off with its flick comp
        /// drops the radiator's net to 0.
        /// </summary>
        [Fact]
        public void BoilerModesFlickAndThermostatRules()
        {
            Map map = Host.NewMap();
            Thing boiler = Powered(Host.Spawn("DBH_Boiler", map, A));
            Thing rad = Host.Spawn("DBH_Radiator", map, A + E);
            Thing thermo = Host.Spawn("DBH_Thermostat", map, A + E * 2);
            Start.Tick(1);
            PlumbingNet net = Net(boiler, RenlaLix.PipeType.Heating);
            var comp = Comp<CompBoiler>(boiler);
            Assert.Equal(0f, comp.Capacity);
            Assert.Equal(0f, net.HeatingCap);
            Comp<CompThermostat>(thermo).targetTemperature = 30f;
            Start.Tick(1);
            Assert.Equal(1f, net.HeatingCap);
            Gizmo(boiler, "Power Mode: 1").ProcessInput(null);
            Start.Tick(1);
            Assert.Equal(500f, comp.Capacity);
            Assert.Equal(-1000f, Comp<CompPowerTrader>(boiler).PowerOutput);
            Comp<CompFlickable>(boiler).SwitchIsOn = false;
            Start.Tick(1);
            Assert.Equal(0f, Net(rad, RenlaLix.PipeType.Heating).HeatingCap);
        }

        /// <summary>
        /// A trough set to a target of 12 stops at 12, taking exactly 12 from the full tower (1000
        /// to 988). A trough placed apart from the tower gets no water.
        /// </summary>
        [Fact]
        public void FelchStopsAtTargetAndOnEmptyNet()
        {
            Map map = Host.NewMap();
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Comp<CompWaterStorage>(tower).FillTank();
            Thing trough = Host.Spawn("DBH_WaterTrough", map, A + E * 2);
            Thing dry = Host.Spawn("DBH_WaterTrough", map, A + IntVec3.North * 5);
            Comp<CompRefuelable>(trough).TargetFuelLevel = 12f;
            Start.Tick(600);
            Assert.Equal(12f, Comp<CompRefuelable>(trough).Fuel, 3);
            Assert.Equal(988f, Comp<CompWaterStorage>(tower).WaterStorage, 3);
            Assert.Equal(0f, Comp<CompRefuelable>(dry).Fuel);
        }
    }
}
