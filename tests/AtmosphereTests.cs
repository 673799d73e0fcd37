using System.Linq;
using RimWorld;
using ValtaVex;
using Verse;
using Verse.AI;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class AtmosphereTests
    {
        readonly ITestOutputHelper o;
        public AtmosphereTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            Map map = Host.NewMap();
            var air = map.GetComponent<MapComponent_Air>();
            o.WriteLine("size " + map.Size + " things " + string.Join(",", map.listerThings.AllThings.Select(t => t.def.defName + "@" + t.Position)));
            o.WriteLine("air 15,15 " + air.checkCell(new IntVec3(15, 0, 15), 0) + " roofed " + map.AllCells.Count(c => c.Roofed(map)));
            Pawn p = Host.Colonist(map, new IntVec3(15, 0, 15));
            o.WriteLine("needs " + string.Join(",", p.needs.AllNeeds.Select(n => n.def.defName + "=" + n.CurLevel)));
            o.WriteLine("apparel " + string.Join(",", p.apparel.WornApparel.Select(a => a.def.defName)));
            o.WriteLine("timetable " + (p.timetable == null ? "null" : p.timetable.CurrentAssignment?.defName));
            o.WriteLine("job " + p.CurJobDef + " faction " + p.Faction + " drafted " + p.Drafted);
            o.WriteLine("terrain " + map.terrainGrid.TerrainAt(new IntVec3(15,0,15)));
            var tree = DefDatabase<ThinkTreeDef>.GetNamed("ValtaVexEVA");
            o.WriteLine("tree " + string.Join(",", tree.thinkRoot.subNodes.Select(n => n.GetType().Name)));
            o.WriteLine("errors " + string.Join("\n", Log.errors.Take(10)));
        }
    }
}
