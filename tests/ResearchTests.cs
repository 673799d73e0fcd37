/*
 * Covers the Rimatomics research work givers and their job driver, checked against the project and
 * step progress held by the world's RimatomicsResearch component. It also covers the supervised
 * research facility's countdown and mishaps, the bench's inspector tab, and TelneRio skylights:
 * glow, placement, roof loss and the indoor-garden role. Helpers spawn buildings with power on or
 * off, wall and roof square rooms, and ask a build designator whether a cell is accepted. Both
 * imported namespaces define DubDef, so the Rimatomics one is aliased as RDef and the TelneRio one
 * is written out in full.
 */
using System.Linq;
using Example;
using Rimatomics;
using RimWorld;
using TelneRio;
using Verse;
using Verse.AI;
using Xunit;
using RDef = Rimatomics.DubDef;

namespace Tests
{
    public class ResearchTests
    {
        static WorkGiver_Scanner Giver(string defName) => (WorkGiver_Scanner)DefDatabase<WorkGiverDef>.GetNamed(defName).Worker;

        /// <summary>
        /// The def must have a CompPowerTrader, since its PowerOn flag is set straight after
        /// spawning.
        /// </summary>
        static Building Powered(string defName, Map map, IntVec3 cell, bool on = true)
        {
            var b = (Building)Host.Spawn(defName, map, cell);
            b.GetComp<CompPowerTrader>().PowerOn = on;
            return b;
        }

        static RimatomicResearchDef Physics => DefDatabase<RimatomicResearchDef>.GetNamed("ReactorPhysics");

        /// <summary>
        /// Reads only xpSinceLastLevel, so comparisons hold only while the pawn does not level up
        /// during the test.
        /// </summary>
        static float Xp(Pawn p, SkillDef s) => p.skills.GetSkill(s).xpSinceLastLevel;

        // Walls round an n x n interior with its low corner at lo; the interior is roofed.
        static Room Room(Map map, IntVec3 lo, int n)
        {
            // The rectangle starts one cell below and to the left of lo and is n + 2 wide, so any
            // cell outside lo to lo + n - 1 on either axis becomes wall. For example, lo (5, 5)
            // with n 8 walls x and z 4 and 13 around a roofed 5 to 12 interior.
            foreach (IntVec3 c in new CellRect(lo.x - 1, lo.z - 1, n + 2, n + 2).Cells)
                if (c.x < lo.x || c.z < lo.z || c.x >= lo.x + n || c.z >= lo.z + n) Host.Spawn("Wall", map, c);
                else map.roofGrid.SetRoof(c, RoofDefOf.RoofConstructed);
            return lo.GetRoom(map);
        }

        /// <summary>
        /// A fresh Designator_Build for the def. Reason on the report carries the refusal key that
        /// tests compare.
        /// </summary>
        static AcceptanceReport Place(string defName, IntVec3 c) => new Designator_Build(DefDatabase<ThingDef>.GetNamed(defName)).CanDesignateCell(c);

        [Fact]
        public void R1_BenchResearchRaisesStepProgressAndSkill()
        {
            Map map = Host.NewMap();
            Powered("RimatomicsResearchBench", map, new IntVec3(5, 0, 20));
            Pawn pawn = Host.Colonist(map, new IntVec3(5, 0, 5));
            var research = Find.World.GetComponent<RimatomicsResearch>();
            // With no current project, the research giver gives nothing.
            Assert.Null(Giver("RimatomicsResearch").TryGiveJob(pawn));
            RimatomicResearchDef proj = Physics;
            ResearchStepDef theory = proj.CurrentStep;
            // Clicks the row labelled with the project, its first step and 0%, which makes the
            // project current.
            Host.Click(RDef.Rimatomics.TabWindow.DoWindowContents, proj.label + ": " + theory.label + " 0%");
            Assert.Same(proj, research.currentProj);
            // Only the research giver hands out the theory step; the crafting giver gives nothing.
            Assert.Null(Giver("RimatomicsCrafting").TryGiveJob(pawn));
            Job job = Giver("RimatomicsResearch").TryGiveJob(pawn);
            Assert.Same(RDef.RimatomicsResearch, job.def);
            pawn.jobs.StartJob(job);
            float xp = Xp(pawn, SkillDefOf.Intellectual);
            // 1000 ticks bring the step to between 8 and 8.5 percent and about 110 intellectual
            // XP, within 1.
            Start.Tick(1000);
            Assert.Same(job, pawn.CurJob);
            Assert.InRange(research.GetProgressPct(theory), 0.08f, 0.085f);
            Assert.Equal(xp + 110f, Xp(pawn, SkillDefOf.Intellectual), 1f);
            // Setting the step to 100 ends the job as incompletable on the next tick. The crafting
            // giver then hands out the next step, still as a RimatomicsResearch job.
            research.progress[theory] = 100f;
            Start.Tick(1);
            Assert.Null(pawn.CurJob);
            Assert.Equal(JobCondition.Incompletable, pawn.jobs.lastJobEndCondition);
            Assert.Same(RDef.RimatomicsResearch, Giver("RimatomicsCrafting").TryGiveJob(pawn)?.def);
        }

        [Fact]
        public void R1_GiversAndDriverFollowPowerStepAndProject()
        {
            Map map = Host.NewMap();
            var bench = (Building_RimatomicsResearchBench)Powered("RimatomicsResearchBench", map, new IntVec3(5, 0, 20), false);
            var power = bench.GetComp<CompPowerTrader>();
            Pawn pawn = Host.Colonist(map, new IntVec3(5, 0, 5));
            var research = Find.World.GetComponent<RimatomicsResearch>();
            research.currentProj = Physics;
            var steps = research.currentProj.Steps;
            // No job while the bench has no power.
            Assert.Null(Giver("RimatomicsResearch").TryGiveJob(pawn));
            power.PowerOn = true;
            // Requiring a Wall as a research facility for the first step also blocks the giver.
            // The finally clears the requirement again.
            steps[0].requiredResearchFacilities = new System.Collections.Generic.List<ThingDef> { ThingDefOf.Wall };
            try { Assert.Null(Giver("RimatomicsResearch").TryGiveJob(pawn)); }
            finally { steps[0].requiredResearchFacilities = null; }

            // With step 0 done, the crafting giver works on step 1 and raises crafting XP. Cutting
            // the power ends the job as incompletable.
            research.progress[steps[0]] = 100f;
            float craft = Xp(pawn, SkillDefOf.Crafting);
            pawn.jobs.StartJob(Giver("RimatomicsCrafting").TryGiveJob(pawn));
            Start.Tick(100);
            Assert.True(research.GetProgressPct(steps[1]) > 0f);
            Assert.True(Xp(pawn, SkillDefOf.Crafting) > craft);
            power.PowerOn = false;
            Start.Tick(1);
            Assert.Null(pawn.CurJob);
            Assert.Equal(JobCondition.Incompletable, pawn.jobs.lastJobEndCondition);

            power.PowerOn = true;
            // Step 1 is done and step 2 is at 99.995. Two ticks of construction raise construction
            // XP and finish the project: currentProj becomes null and the job ends. Clicking the
            // project label afterwards does not make it current again.
            research.progress[steps[1]] = 100f;
            research.progress[steps[2]] = 99.995f;
            float build = Xp(pawn, SkillDefOf.Construction);
            pawn.jobs.StartJob(Giver("RimatomicsConstruction").TryGiveJob(pawn));
            Start.Tick(2);
            Assert.True(Xp(pawn, SkillDefOf.Construction) > build);
            Assert.Null(research.currentProj);
            Assert.Null(pawn.CurJob);
            Host.Click(RDef.Rimatomics.TabWindow.DoWindowContents, Physics.label);
            Assert.Null(research.currentProj);
        }

        [Fact]
        public void R2_SupervisedFacilityCountsDownAndGivesThought()
        {
            Map map = Host.NewMap();
            var comp = Powered("RimatomicsResearchFacility", map, new IntVec3(20, 0, 20)).GetComp<CompResearchFacility>();
            // Fails is 0 here; with Fails at 1, as in the next test, the job ends at once.
            comp.Fails = 0f;
            Pawn pawn = Host.Colonist(map, new IntVec3(5, 0, 5));
            Job job = Giver("SuperviseResearchFacility").TryGiveJob(pawn);
            Assert.Same(RDef.GenericResearch, job.def);
            pawn.jobs.StartJob(job);
            Start.Tick(100);
            // 100 ticks record about 0.825 research points, and Progress counts down from 15000 by
            // the same amount.
            float rec = pawn.records.GetValue(RecordDefOf.ResearchPointsResearched);
            Assert.Equal(0.825f, rec, 0.01f);
            Assert.Equal(15000f - rec, comp.Progress, 0.1f);
            // With Progress almost at 0, one tick completes it. The pawn gets a ResearchCompleted
            // or ResearchBreakthrough memory, Progress restarts between 10000 and 20000, and the
            // same job carries on.
            comp.Progress = 0.001f;
            Start.Tick(1);
            Assert.Contains(pawn.needs.mood.thoughts.memories.memories, m => m.def.defName is "ResearchCompleted" or "ResearchBreakthrough");
            Assert.InRange(comp.Progress, 10000f, 20000f);
            Assert.Same(job, pawn.CurJob);
        }

        [Fact]
        public void R2_FacilityRefusesUnsafeAndEndsOnMishap()
        {
            Map map = Host.NewMap();
            Building fac = Powered("RimatomicsResearchFacility", map, new IntVec3(20, 0, 20), false);
            var comp = fac.GetComp<CompResearchFacility>();
            Pawn a = Host.Colonist(map, new IntVec3(5, 0, 5)), b = Host.Colonist(map, new IntVec3(6, 0, 5)), c = Host.Colonist(map, new IntVec3(7, 0, 5));
            WorkGiver_Scanner giver = Giver("SuperviseResearchFacility");
            // Refused while unpowered, and again while broken down until Notify_Repaired.
            Assert.Null(giver.TryGiveJob(a));
            fac.GetComp<CompPowerTrader>().PowerOn = true;
            fac.GetComp<CompBreakdownable>().DoBreakdown();
            Assert.Null(giver.TryGiveJob(a));
            fac.GetComp<CompBreakdownable>().Notify_Repaired();

            // With Fails at 1, a's job (Intellectual 0) ends incompletable after one tick with no
            // points and Progress untouched. b (Intellectual 20) keeps working, and Progress falls
            // by the points b recorded.
            comp.Fails = 1f;
            a.skills.GetSkill(SkillDefOf.Intellectual).Level = 0;
            b.skills.GetSkill(SkillDefOf.Intellectual).Level = 20;
            a.jobs.StartJob(giver.TryGiveJob(a));
            Start.Tick(1);
            Assert.Null(a.CurJob);
            Assert.Equal(JobCondition.Incompletable, a.jobs.lastJobEndCondition);
            Assert.Equal(0f, a.records.GetValue(RecordDefOf.ResearchPointsResearched));
            Assert.Equal(15000f, comp.Progress);
            b.jobs.StartJob(giver.TryGiveJob(b));
            Start.Tick(1);
            Assert.NotNull(b.CurJob);
            Assert.Equal(15000f - b.records.GetValue(RecordDefOf.ResearchPointsResearched), comp.Progress, 0.01f);
            // A third colonist can still be given the supervise job while b works. Cutting the
            // power then ends b's job.
            Assert.NotNull(giver.TryGiveJob(c));
            fac.GetComp<CompPowerTrader>().PowerOn = false;
            Start.Tick(1);
            Assert.Null(b.CurJob);
        }

        [Fact]
        public void R3_InspectorTabOpensRimatomicsMainTab()
        {
            Map map = Host.NewMap();
            Thing bench = Host.Spawn("RimatomicsResearchBench", map, new IntVec3(5, 0, 20));
            // Creates the bench's single inspector tab type and opens it. That makes the
            // Rimatomics main tab the open tab, with its window on the stack.
            var tab = (ITab)System.Activator.CreateInstance(bench.def.inspectorTabs.Single());
            tab.OnOpen();
            Assert.Same(RDef.Rimatomics, Find.MainTabsRoot.OpenTab);
            Assert.Contains(Find.WindowStack.Windows, w => w is MainTabWindow_Rimatomics);
        }

        [Fact]
        public void T1_SkylightLightsTheRingBelowIt()
        {
            Map map = Host.NewMap();
            // An 8 by 8 roofed room from (5, 5) to (12, 12) is dark inside, though the sky glow is
            // above 0.
            Room(map, new IntVec3(5, 0, 5), 8);
            IntVec3 at = new IntVec3(8, 0, 8), far = at + IntVec3.East * 2;
            float sky = map.skyManager.CurSkyGlow;
            Assert.True(sky > 0f);
            Assert.Equal(0f, map.glowGrid.GameGlowAt(at + IntVec3.East));
            Host.Spawn("Skylight", map, at);
            // A skylight at (8, 8) gives the full sky glow to its own cell and the 8 around it,
            // but not to the cell two east.
            Assert.All(GenAdj.AdjacentCellsAndInside, d => Assert.Equal(sky, map.glowGrid.GameGlowAt(at + d)));
            Assert.Equal(0f, map.glowGrid.GameGlowAt(far));
            // Updating the map meshes fills the lighting overlay. Its skyCells flags are indexed
            // in the order of the section's CellRect.Cells, so IndexOf on that list finds a cell's
            // flag.
            map.mapDrawer.MapMeshDrawerUpdate_First();
            Section section = map.mapDrawer.sections[0, 0];
            var layer = (SectionLayer_LightingOverlay)section.GetLayer(typeof(SectionLayer_LightingOverlay));
            var cells = section.CellRect.Cells.ToList();
            Assert.True(layer.skyCells[cells.IndexOf(at + IntVec3.East)]);
            Assert.False(layer.skyCells[cells.IndexOf(far)]);
            // The lit neighbour cell is still roofed.
            Assert.True(map.roofGrid.Roofed(at + IntVec3.East));
        }

        [Fact]
        public void T2_SkylightsNeedARoofAndOnePerCell()
        {
            Map map = Host.NewMap();
            IntVec3 open = new IntVec3(10, 0, 10), roofed = new IntVec3(12, 0, 12);
            map.roofGrid.SetRoof(roofed, RoofDefOf.RoofConstructed);
            // Both skylight kinds are refused on an open cell and accepted under a constructed
            // roof. The open-cell refusal is NotUnderConstructedRoof.
            foreach (string def in new[] { "Skylight", "HabSkylight" })
            {
                Assert.False(Place(def, open).Accepted);
                Assert.True(Place(def, roofed).Accepted);
            }
            Assert.Equal("NotUnderConstructedRoof", Place("Skylight", open).Reason);
            // Once one skylight is designated on the roofed cell, a second is refused with
            // IdenticalThingExists.
            new Designator_Build(DefDatabase<ThingDef>.GetNamed("Skylight")).DesignateSingleCell(roofed);
            Assert.Equal("IdenticalThingExists", Place("Skylight", roofed).Reason);
        }

        [Fact]
        public void T2_PlaceWorkersRefuseWallsBlueprintsAndTwins()
        {
            Map map = Host.NewMap();
            IntVec3 wall = new IntVec3(10, 0, 10), bp = new IntVec3(12, 0, 12), twin = new IntVec3(14, 0, 14);
            foreach (IntVec3 c in new[] { wall, bp, twin }) map.roofGrid.SetRoof(c, RoofDefOf.RoofConstructed);
            Host.Spawn("Wall", map, wall);
            // On a wall cell both kinds are refused, Skylight with NotWithinRoomBounds.
            Assert.Equal("NotWithinRoomBounds", Place("Skylight", wall).Reason);
            Assert.False(Place("HabSkylight", wall).Accepted);
            ThingDef sky = DefDatabase<ThingDef>.GetNamed("Skylight");
            // A skylight blueprint blocks another with IdenticalBlueprintExists. A built
            // HabSkylight blocks a Skylight with IdenticalThingExists.
            GenConstruct.PlaceBlueprintForBuild(sky, bp, map, Rot4.North, Faction.OfPlayer, null);
            Assert.Equal("IdenticalBlueprintExists", Place("Skylight", bp).Reason);
            Thing hab = Host.Spawn("HabSkylight", map, twin);
            Assert.Equal("IdenticalThingExists", Place("Skylight", twin).Reason);
            // Passing the HabSkylight as the thing to ignore makes the first place worker accept
            // the cell.
            Assert.True(sky.PlaceWorkers[0].AllowsPlacing(sky, twin, Rot4.North, map, hab).Accepted);
            // SkylightOverWall is accepted at (20, 20), which has no roof.
            Assert.True(Place("SkylightOverWall", new IntVec3(20, 0, 20)).Accepted);
        }

        [Fact]
        public void T3_IndoorGardenRoomMeetsTheOutdoorsNeed()
        {
            Map map = Host.NewMap();
            Room room = Room(map, new IntVec3(5, 0, 5), 12);
            // Eight skylights at x 6, 9, 12 and 15 and z 6 and 9, from i % 4 * 3 and i / 4 * 3.
            // Twelve fully grown roses along z 14 make the 12 by 12 room an IndoorGarden. The
            // outdoors need then rises over 150 ticks.
            for (int i = 0; i < 8; i++) Host.Spawn("Skylight", map, new IntVec3(6 + i % 4 * 3, 0, 6 + i / 4 * 3));
            for (int x = 5; x < 17; x++) ((Plant)Host.Spawn("Rose", map, new IntVec3(x, 0, 14))).Growth = 1f;
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 15));
            Need need = pawn.needs.TryGetNeed<Need_Outdoors>();
            float before = need.CurLevel;
            Start.Tick(150);
            Assert.Same(TelneRio.DubDef.IndoorGarden, pawn.Position.GetRoom(map).Role);
            Assert.True(need.CurLevel > before);
        }

        [Fact]
        public void T3_GardenNeedsTenBeautyPlantsFiftySkylitCellsAndARoof()
        {
            Map map = Host.NewMap();
            Room room = Room(map, new IntVec3(5, 0, 5), 12);
            var lights = Enumerable.Range(0, 8).Select(i => Host.Spawn("Skylight", map, new IntVec3(6 + i % 4 * 3, 0, 6 + i / 4 * 3))).ToList();
            var roses = Enumerable.Range(5, 12).Select(x => Host.Spawn("Rose", map, new IntVec3(x, 0, 14))).ToList();
            RoomRoleWorker worker = TelneRio.DubDef.IndoorGarden.Worker;
            // The full setup scores 24.
            Assert.Equal(24f, worker.GetScore(room));
            // With three roses destroyed, leaving nine, the score is 0 in the room looked up again
            // from its cells, and the outdoors need falls over 150 ticks.
            foreach (Thing r in roses.Take(3)) r.Destroy();
            room = room.Cells.First().GetRoom(map);
            Assert.Equal(0f, worker.GetScore(room));
            Pawn pawn = Host.Colonist(map, new IntVec3(10, 0, 15));
            Need need = pawn.needs.TryGetNeed<Need_Outdoors>();
            float before = need.CurLevel;
            Start.Tick(150);
            Assert.True(need.CurLevel < before);
            // Three roses on z 16 bring the count back to twelve, but destroying three skylights
            // keeps the score at 0. Spawning them back at their old positions restores 24.
            foreach (IntVec3 x in Enumerable.Range(5, 3).Select(x => new IntVec3(x, 0, 16))) Host.Spawn("Rose", map, x);
            foreach (Thing l in lights.Take(3)) l.Destroy();
            Assert.Equal(0f, worker.GetScore(pawn.Position.GetRoom(map)));
            foreach (Thing l in lights.Take(3)) Host.Spawn("Skylight", map, l.Position);
            Assert.Equal(24f, worker.GetScore(pawn.Position.GetRoom(map)));
            // Taking the roof off every cell below z 13 drops the score to 0.
            foreach (IntVec3 c in room.Cells.Where(c => c.z < 13)) map.roofGrid.SetRoof(c, null);
            Assert.Equal(0f, worker.GetScore(pawn.Position.GetRoom(map)));
        }

        [Fact]
        public void T4_RemovingTheRoofPopsTheSkylight()
        {
            Map map = Host.NewMap();
            IntVec3 at = new IntVec3(10, 0, 10), other = new IntVec3(14, 0, 10);
            map.roofGrid.SetRoof(at, RoofDefOf.RoofConstructed);
            map.roofGrid.SetRoof(other, RoofDefOf.RoofConstructed);
            // Roof on the skylight's cell, on the cell north of it, and on the separate cell (14,
            // 10).
            map.roofGrid.SetRoof(at + IntVec3.North, RoofDefOf.RoofConstructed);
            // The rose shares the skylight's cell, and the cell north of it is lit.
            Thing light = Host.Spawn("Skylight", map, at), rose = Host.Spawn("Rose", map, at);
            Assert.True(map.glowGrid.GameGlowAt(at + IntVec3.North) > 0f);
            // Unroofing another cell leaves the skylight standing. Unroofing its own cell destroys
            // it, keeps the rose, and leaves no glow on the cell north.
            map.roofGrid.SetRoof(other, null);
            Assert.True(light.Spawned);
            map.roofGrid.SetRoof(at, null);
            Assert.True(light.Destroyed);
            Assert.True(rose.Spawned);
            Assert.Equal(0f, map.glowGrid.GameGlowAt(at + IntVec3.North));
        }
    }
}
