/*
 * A powered building that draws gas index 7 from the air grid under each of its cells into
 * h2oBuffer every 60 ticks and passes it on to its water pipe network. The buffer uses a 0..1000
 * scale and is converted to at most h2oPerMeter/1000 units. DistributeWater takes part of that
 * amount, and the rest is converted back into the buffer. Power draw is full while the buffer
 * holds anything and 45% of base consumption otherwise.
 */
using System.Linq;
using RenlaLix;
using RimWorld;
using Verse;

namespace ValtaVex;

public class Building_WRS : Building
{
    public static float h2oPerMeter = 55f;
    public MapComponent_Air airComp;
    public float h2oBuffer;
    public CompPowerTrader poowa;
    public RenlaLix.CompPipe waterpipe;

    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        poowa = GetComp<CompPowerTrader>();
        airComp = Map.GetComponent<MapComponent_Air>();
        waterpipe = GetComps<RenlaLix.CompPipe>().FirstOrDefault(p => p.mode == RenlaLix.PipeType.Water);
    }


    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref h2oBuffer, "h2oBuffer");
    }

    public override string GetInspectString()
    {
        return base.GetInspectString() + $"\nBuffer: {h2oBuffer}";
    }

    public override void Tick()
    {
        base.Tick();
        // Nothing is pulled or distributed while unpowered or broken down, and the saved buffer is
        // kept.
        if (this.IsHashIntervalTick(60) && poowa.PowerOn && !this.IsBrokenDown())
        {
            foreach (var c1 in this.OccupiedRect().Cells)
                SiphonWokers.PullGasFromCell(airComp, 7, ref h2oBuffer, 1000f, c1, 10f);

            if (h2oBuffer > 0f)
            {
                poowa.PowerOutput = -poowa.Props.basePowerConsumption;
                // With a buffer of 500, output is 27.5/1000 = 0.0275. Whatever DistributeWater
                // leaves over goes back into the buffer through the inverse conversion.
                var output = GenMath.LerpDoubleClamped(0f, 1000f, 0f, h2oPerMeter, h2oBuffer) / 1000;
                SiphonWokers.DistributeWater(ref output, waterpipe);
                h2oBuffer = GenMath.LerpDoubleClamped(0f, h2oPerMeter, 0f, 1000f, output * 1000);
            }
            else
            {
                poowa.PowerOutput = -poowa.Props.basePowerConsumption * 0.45f;
            }
        }
    }
}
