using System.Linq;
using RimWorld;
using ValtaVex;
using Verse;
using Xunit;

namespace Tests
{
    public class FleetTests
    {
        [Fact]
        public void V5_ColonyMissionLandsPodsAndLander()
        {
            Map map = Host.NewMap();
            var fleet = Find.World.GetComponent<WorldComp_Fleet>();
            System.Console.WriteLine(string.Join(",", fleet.Ships.Select(s => s.missionState + ":" + s.timer)));
            System.Console.WriteLine(string.Join(",", map.listerThings.AllThings.Select(t => t.def.defName).Distinct()));
            Example.Start.Tick(4000);
            System.Console.WriteLine(string.Join(",", fleet.Ships.Select(s => s.missionState + ":" + s.timer)));
            System.Console.WriteLine(string.Join(",", map.listerThings.AllThings.Select(t => t.def.defName).Distinct()));
            System.Console.WriteLine(string.Join("\n", Log.errors.Concat(Log.messages).Distinct().Take(30)));
        }
    }
}
