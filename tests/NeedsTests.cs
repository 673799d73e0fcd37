using System.Linq;
using Example;
using RenlaLix;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace Tests
{
    public class NeedsTests
    {
        static Pawn Thirsty(Map map, IntVec3 cell, float level)
        {
            Pawn p = Host.Colonist(map, cell);
            p.needs.TryGetNeed<Need_Thirst>().CurLevel = level;
            return p;
        }

        static T Node<T>(ThinkNode n) where T : ThinkNode => n as T ?? n.subNodes.Select(Node<T>).FirstOrDefault(x => x != null);

        [Fact]
        public void H13_ThirstyPawnDrinksFromBasin()
        {
            Map map = Host.NewMap();
            ThinkNode tree = DefDatabase<ThinkTreeDef>.GetNamed("DBHNeeds").thinkRoot;
            Pawn p = Thirsty(map, new IntVec3(5, 0, 5), 0f);
            Thing bottle = Host.Spawn("DBH_WaterBottle", map, new IntVec3(7, 0, 5));
            Job job = tree.TryIssueJobPackage(p, default).job;
            Assert.Equal(JobDefOf.Ingest, job.def);
            Assert.Same(bottle, job.targetA.Thing);
            bottle.Destroy();

            map.terrainGrid.SetTerrain(new IntVec3(9, 0, 5), DefDatabase<TerrainDef>.GetNamed("WaterShallow"));
            job = tree.TryIssueJobPackage(p, default).job;
            Assert.Equal(DubDef.DBHDrinkFromGround, job.def);
            p.jobs.StartJob(job);
            Start.Tick(1000);
            Assert.Equal(1f, p.needs.TryGetNeed<Need_Thirst>().CurLevel, 2);

            Pawn q = Thirsty(map, new IntVec3(20, 0, 20), 0.2f);
            Thing tower = Host.Spawn("DBH_WaterTower", map, new IntVec3(22, 0, 20));
            Thing basin = Host.Spawn("DBH_Basin", map, new IntVec3(21, 0, 20));
            var storage = tower.TryGetComp<CompWaterStorage>();
            storage.WaterStorage = 100f;
            Start.Tick(1);
            job = new JobGiver_DrinkWater().TryGiveJob(q);
            Assert.Equal(DubDef.DBHDrinkFromBasin, job.def);
            q.jobs.StartJob(job);
            Start.Tick(500);
            Assert.True(storage.WaterStorage < 100f);
            Assert.True(q.needs.TryGetNeed<Need_Thirst>().CurLevel > 0.9f);
        }
    }
}
