/*
 * Supplies its configured capacity only while on, powered if it has a power comp, and not broken
 * down; otherwise it supplies zero.
 */
using RimWorld;
using Verse;

namespace RenlaLix
{
    public class CompWaterPumpingStation : ThingComp
    {
        public CompProperties_WaterPumpingStation Props => (CompProperties_WaterPumpingStation)props;

        public bool WorkingNow => parent.WantsToBeOn() && (parent.GetComp<CompPowerTrader>()?.PowerOn ?? true) && !parent.IsBrokenDown();

        public float Capacity => WorkingNow ? Props.Capacity : 0f;
    }
}
