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
        static readonly IntVec3 A = new IntVec3(10, 0, 10);

        static PlumbingNet Net(Thing t, PipeType mode) =>
            RenlaLix.DubUtils.PipeNet(t.Map).PipeNets.First(n => n.NetType == (int)mode && n.PipedThings.Contains(t));

        static T Comp<T>(Thing t) where T : ThingComp => ((ThingWithComps)t).GetComp<T>();

        static bool Alert<T>(out Thing culprit) where T : Alert, new()
        {
            AlertReport r = new T().GetReport();
            culprit = r.culprits?.FirstOrDefault().Thing;
            return r.active;
        }

        // Gives the colonist the work giver's job, as the host's work scan does, and ticks the job through.
        static Job Work(string giver, Pawn pawn, int ticks)
        {
            Job job = ((WorkGiver_Scanner)DefDatabase<WorkGiverDef>.GetNamed(giver).Worker).TryGiveJob(pawn);
            if (job != null) pawn.jobs.StartJob(job);
            Start.Tick(ticks);
            return job;
        }

        static int Count(Map map, ThingDef def) => map.listerThings.ThingsOfDef(def).Sum(t => t.stackCount);

        static bool Fire(string incident, Map map) =>
            DefDatabase<IncidentDef>.GetNamed(incident).Worker.TryExecute(new IncidentParms { target = map });

        [Fact]
        public void H7_SewageFillsTankUntilBlockedAndAlertFires()
        {
            Map map = Host.NewMap();
            Thing tank = Host.Spawn("DBH_SepticTank", map, A);
            Host.Spawn("DBH_SewagePipe", map, A + IntVec3.East);
            Start.Tick(1);
            PlumbingNet net = Net(tank, PipeType.Sewage);
            var comp = Comp<CompSepticTank>(tank);
            Assert.Equal(2, net.PipedThings.Count);
            Assert.True(net.PushSewage(100));
            Assert.Equal(100f, comp.sewageBuffer, 3);
            Assert.False(Alert<Alert_BlockedSewer>(out _));
            net.PushSewage(comp.Props.capacity);
            Start.Tick(1);
            Assert.True(comp.Blocked);
            Assert.False(net.PushSewage(10));
            Assert.True(Alert<Alert_BlockedSewer>(out Thing culprit));
            Assert.Same(tank, culprit);
        }

        [Fact]
        public void H8_ColonistEmptiesSepticTankAndLatrine()
        {
            Map map = Host.NewMap();
            Thing tank = Host.Spawn("DBH_SepticTank", map, A);
            var comp = Comp<CompSepticTank>(tank);
            comp.sewageBuffer = 6000;
            comp.AllowDrain = true;
            Pawn pawn = Host.Colonist(map, A + new IntVec3(3, 0, 0));
            Job job = Work("DBHEmptySewage", pawn, 100);
            Assert.Equal("DBHEmptySepticTank", job.def.defName);
            Assert.Equal(0f, comp.sewageBuffer);
            Assert.Equal(5999, Count(map, DubDef.FecalSludge));

            var latrine = (Building_Latrine)Host.Spawn("DBH_Latrine", map, A + new IntVec3(0, 0, 5));
            latrine.sewage = 2.1f;
            Job job2 = Work("DBHEmptySewage", pawn, 100);
            Assert.Equal("DBHEmptyLatrine", job2.def.defName);
            Assert.Equal(0f, latrine.sewage);
            Assert.Equal(5999 + 3, Count(map, DubDef.FecalSludge));
        }

        [Fact]
        public void H9_DesignatedSewageCellIsCleared()
        {
            Map map = Host.NewMap();
            MapComponent_Hygiene hygiene = RenlaLix.DubUtils.Hygiene(map);
            hygiene.SewageGrid.AddAt(A, 40);
            var des = new Designator_RemoveSewage();
            Assert.True(des.CanDesignateCell(A).Accepted);
            des.DesignateSingleCell(A);
            Pawn pawn = Host.Colonist(map, A + new IntVec3(3, 0, 0));
            Job job = Work("DBHRemoveSewage", pawn, 300);
            Assert.NotNull(job);
            Assert.Equal(0f, hygiene.SewageGrid.ValueAtFloat(A));
            Assert.Null(map.designationManager.DesignationAt(A, DubDef.RemoveSewageDes));
        }

        [Fact]
        public void H10_BlockedToiletIsPlungedBackToWork()
        {
            Map map = Host.NewMap();
            var toilet = (Building_AssignableFixture)Host.Spawn("DBH_Toilet", map, A);
            Thing tower = Host.Spawn("DBH_WaterTower", map, A + new IntVec3(0, 0, 2));
            Host.Spawn("DBH_WaterPipe", map, A + new IntVec3(0, 0, 1));
            Comp<CompWaterStorage>(tower).FillTank();
            Start.Tick(1);
            Assert.True(toilet.Working().Accepted);
            var blockage = Comp<CompBlockage>(toilet);
            blockage.DoBreakdown();
            Assert.False(toilet.Working().Accepted);
            Pawn pawn = Host.Colonist(map, A + new IntVec3(3, 0, 0));
            Job job = Work("DBHFixBlockage", pawn, 300);
            Assert.NotNull(job);
            Assert.False(blockage.blocked);
            Assert.Empty(RenlaLix.DubUtils.Hygiene(map).blockageManager.blockedThings);
            Assert.True(toilet.Working().Accepted);
        }

        [Fact]
        public void H11_WaterAlertsFire()
        {
            Map map = Host.NewMap();
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Start.Tick(1);
            Assert.False(Alert<Alert_ContaminatedTower>(out _));
            Comp<CompWaterStorage>(tower).WaterQuality = ContaminationLevel.Contaminated;
            Assert.True(Alert<Alert_ContaminatedTower>(out Thing culprit));
            Assert.Same(tower, culprit);

            Thing well = Host.Spawn("DBH_WaterWell", map, new IntVec3(20, 0, 20));
            Start.Tick(1);
            Assert.True(Alert<Alert_MissingPump>(out culprit));
            Assert.Same(well, culprit);
        }

        [Fact]
        public void H11_PollutedWellAlertFires()
        {
            Map map = Host.NewMap();
            Thing well = Host.Spawn("PrimitiveWell", map, A);
            RenlaLix.DubUtils.Hygiene(map).SewageGrid.AddAt(A + IntVec3.North, 60);
            Start.Tick(1500);
            Assert.True(Comp<CompBaseWell>(well).PollutionPct >= 1f);
            Assert.True(Alert<Alert_ContamLevels>(out Thing culprit));
            Assert.Same(well, culprit);
        }

        [Fact]
        public void H12_IncidentsContaminateTowerAndSpillSewage()
        {
            Map map = Host.NewMap();
            Thing tower = Host.Spawn("DBH_WaterTower", map, A);
            Comp<CompWaterStorage>(tower).FillTank();
            Host.Spawn("DBH_SepticTank", map, new IntVec3(20, 0, 20));
            Thing pipe = Host.Spawn("DBH_SewagePipe", map, new IntVec3(20, 0, 19));
            Start.Tick(1);
            Assert.True(Fire("DBHTowerContamination", map));
            Assert.Equal(ContaminationLevel.Contaminated, Comp<CompWaterStorage>(tower).WaterQuality);
            Assert.True(Fire("DBHSewageSpill", map));
            Assert.True(pipe.Destroyed);
            Filth filth = map.listerThings.ThingsOfDef(DubDef.FilthFaeces).OfType<Filth>().Single();
            Assert.True((filth.Position - pipe.Position).LengthHorizontal <= 3);
            Assert.Equal(2, Find.LetterStack.letters.Count);
        }
    }
}
