/*
 * A heat store that also pushes heat into its cell every HeatingRate ticks while the net has
 * heating capacity. For example, Energy 20, HeatingCap 1 and HeatingRate 60 push 20.
 */
using ElveRia;
using RimWorld;
using Verse;

namespace RenlaLix
{
    public class CompRadiator : CompHeatStore
    {
        public new CompProperties_Radiator Props => (CompProperties_Radiator)props;

        public override void CompTick()
        {
            base.CompTick();
            if (parent.IsHashIntervalTick(Props.HeatingRate) && PipeComp?.pipeNet is PlumbingNet net && net.HeatingCap > 0f)
            {
                parent.Position.PushHeat(parent.Map, Props.Energy * net.HeatingCap * Props.HeatingRate / 60f);
            }
        }
    }
}
