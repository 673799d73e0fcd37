/*
 * Reports a filter as working while it is on, powered if it has a power comp, and not broken down.
 */
using RimWorld;
using Verse;

namespace RenlaLix
{
    public class CompWaterFiltration : ThingComp
    {
        public bool WorkingNow => parent.WantsToBeOn() && (parent.GetComp<CompPowerTrader>()?.PowerOn ?? true) && !parent.IsBrokenDown();
    }
}
