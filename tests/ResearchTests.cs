using System.Linq;
using Example;
using Rimatomics;
using RimWorld;
using TelneRio;
using Verse;
using Verse.AI;
using Xunit;
using Xunit.Abstractions;
using RDef = Rimatomics.DubDef;

namespace Tests
{
    public class ResearchTests
    {
        readonly ITestOutputHelper o;
        public ResearchTests(ITestOutputHelper o) { this.o = o; }

        static WorkGiver_Scanner Giver(string defName) => (WorkGiver_Scanner)DefDatabase<WorkGiverDef>.GetNamed(defName).Worker;

        static Building Powered(string defName, Map map, IntVec3 cell, bool on = true)
        {
            var b = (Building)Host.Spawn(defName, map, cell);
            b.GetComp<CompPowerTrader>().PowerOn = on;
            return b;
        }

        [Fact]
        public void R1_BenchResearchRaisesStepProgressAndSkill()
        {
            Map map = Host.NewMap();
            var bench = (Building_RimatomicsResearchBench)Powered("RimatomicsResearchBench", map, new IntVec3(5, 0, 20));
            Pawn pawn = Host.Colonist(map, new IntVec3(5, 0, 5));
            var research = Find.World.GetComponent<RimatomicsResearch>();
            research.currentProj = DefDatabase<RimatomicResearchDef>.GetNamed("ReactorPhysics");
            ResearchStepDef theory = research.currentProj.CurrentStep;
            Assert.Null(Giver("RimatomicsCrafting").TryGiveJob(pawn));
            Job job = Giver("RimatomicsResearch").TryGiveJob(pawn);
            Assert.Same(RDef.RimatomicsResearch, job.def);
            pawn.jobs.StartJob(job);
            float xp = pawn.skills.GetSkill(SkillDefOf.Intellectual).xpSinceLastLevel;
            Start.Tick(1000);
            o.WriteLine($"pct {research.GetProgressPct(theory)} xp {pawn.skills.GetSkill(SkillDefOf.Intellectual).xpSinceLastLevel - xp} pos {pawn.Position} {bench.InteractionCell}");
            Assert.Same(job, pawn.CurJob);
            Assert.InRange(research.GetProgressPct(theory), 0.07f, 0.09f);
            Assert.True(pawn.skills.GetSkill(SkillDefOf.Intellectual).xpSinceLastLevel > xp + 100f);
            research.progress[theory] = 100f;
            Start.Tick(1);
            Assert.Null(pawn.CurJob);
            Assert.Equal(JobCondition.Incompletable, pawn.jobs.lastJobEndCondition);
            Assert.Same(RDef.RimatomicsResearch, Giver("RimatomicsCrafting").TryGiveJob(pawn)?.def);
        }

        [Fact]
        public void R2_SupervisedFacilityCountsDownAndGivesThought()
        {
            Map map = Host.NewMap();
            Building fac = Powered("RimatomicsResearchFacility", map, new IntVec3(20, 0, 20));
            var comp = fac.GetComp<CompResearchFacility>();
            comp.Fails = 0f;
            Pawn pawn = Host.Colonist(map, new IntVec3(5, 0, 5));
            Job job = Giver("SuperviseResearchFacility").TryGiveJob(pawn);
            Assert.Same(RDef.GenericResearch, job.def);
            pawn.jobs.StartJob(job);
            Start.Tick(100);
            float rec = pawn.records.GetValue(RecordDefOf.ResearchPointsResearched);
            o.WriteLine($"rec {rec} prog {comp.Progress} pos {pawn.Position}");
            Assert.True(rec > 0.5f);
            Assert.Equal(15000f - rec, comp.Progress, 1f);
            comp.Progress = 0.001f;
            Start.Tick(1);
            Assert.Contains(pawn.needs.mood.thoughts.memories.memories, m => m.def.defName is "ResearchCompleted" or "ResearchBreakthrough");
            Assert.InRange(comp.Progress, 10000f, 20000f);
        }

        [Fact]
        public void R3_InspectorTabOpensRimatomicsMainTab()
        {
            Map map = Host.NewMap();
            Thing bench = Host.Spawn("RimatomicsResearchBench", map, new IntVec3(5, 0, 20));
            var tab = (ITab)System.Activator.CreateInstance(bench.def.inspectorTabs.Single());
            tab.OnOpen();
            Assert.Same(RDef.Rimatomics, Find.MainTabsRoot.OpenTab);
            Assert.Contains(Find.WindowStack.Windows, w => w is MainTabWindow_Rimatomics);
        }
    }
}
