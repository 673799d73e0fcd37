/*
 * Cools its room toward targetTemperature, which is saved with the building. Pipe and power comps
 * are looked up once at spawn, taking the first pipe of any mode. WorkingNow combines the
 * on-switch, power and breakdown state, and Capacity reports Props.Capacity only while working.
 * FullPower keeps its value between interval ticks.
 */
using System.Linq;
using RenlaLix;
using RimWorld;
using Verse;

namespace ElveRia;

public class CompAirconIndoorUnit : ThingComp
{
    public float targetTemperature = 21f;

    public bool FullPower;

    public CompPipe PipeComp;

    public CompPowerTrader powerComp;

    public CompProperties_CompAirconUnit Props => (CompProperties_CompAirconUnit)props;

    public bool WorkingNow => parent.WantsToBeOn() && (powerComp == null || powerComp.PowerOn) && !parent.IsBrokenDown();

    public float Capacity => WorkingNow ? Props.Capacity : 0f;

    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        base.PostSpawnSetup(respawningAfterLoad);
        PipeComp = parent.GetComps<CompPipe>().FirstOrDefault();
        powerComp = parent.GetComp<CompPowerTrader>();
    }

    /// <summary>
    /// Every CoolingRate ticks: wants full power while its room is above the target, and then
    /// cools the room by energyPerSecond scaled by the net's cooling capacity.
    /// </summary>
    public override void CompTick()
    {
        base.CompTick();
        if (!parent.IsHashIntervalTick(Props.CoolingRate))
        {
            return;
        }
        FullPower = WorkingNow && parent.AmbientTemperature > targetTemperature;
        var net = PipeComp?.pipeNet;
        if (FullPower && net != null)
        {
            // For example, energyPerSecond 10, CoolingCap 0.5 and CoolingRate 120 give 10 × 0.5 ×
            // 120 / 60 = 10 energy for the interval.
            var change = GenTemperature.ControlTemperatureTempChange(parent.Position, parent.Map, Props.energyPerSecond * net.CoolingCap * Props.CoolingRate / 60f, targetTemperature);
            if (change != 0f)
            {
                // The change is applied to the whole room's temperature, not only to the unit's
                // cell.
                parent.GetRoom().Temperature += change;
            }
        }
    }

    public override void PostExposeData()
    {
        base.PostExposeData();
        Scribe_Values.Look(ref targetTemperature, "targetTemperature", 21f);
    }
}
