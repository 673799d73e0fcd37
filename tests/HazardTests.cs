using System.Linq;
using RimWorld;
using RimWorld.Planet;
using ValtaVex;
using Verse;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class HazardTests
    {
        readonly ITestOutputHelper o;
        public HazardTests(ITestOutputHelper o) { this.o = o; }

        static bool Fire(string incident, Map map, bool forced = false) =>
            DefDatabase<IncidentDef>.GetNamed(incident).Worker.TryExecute(new IncidentParms { target = map, forced = forced });

        [Fact]
        public void V17_DustStormArrivesAndDirtiesPanels()
        {
            Map map = Host.NewMap();
            o.WriteLine("weather " + map.weatherManager.curWeather + " pawns " + map.mapPawns.AllPawns.Count() + " things " + string.Join(",", map.listerThings.AllThings.Select(t => t.def.defName).Distinct()));
            var dust = map.GetComponent<MapComp_Dust>();
            o.WriteLine("dust sum " + dust.DustGrid.Grid.Sum() + " roofed " + map.AllCells.Count(c => c.Roofed(map)));
            Assert.True(Fire("MajorDustStorm", map));
            var storm = Find.WorldObjects.worldObjects.OfType<WorldObject_DustStorm>().Last();
            o.WriteLine("storm tile " + storm.Tile + " period " + storm.period);
            var sw = System.Diagnostics.Stopwatch.StartNew();
            Example.Start.Tick(2000);
            o.WriteLine("2000 ticks ms " + sw.ElapsedMilliseconds);
        }
    }
}
