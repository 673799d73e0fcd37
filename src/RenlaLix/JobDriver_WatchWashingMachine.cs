/*
 * Lets a pawn watch a washing machine for joy, ending the job as incompletable on any tick when
 * target A's power is off.
 */
using RimWorld;
using Verse;

namespace RenlaLix
{
	public class JobDriver_WatchWashingMachine : JobDriver_WatchBuilding
    {
        public override void WatchTickAction()
        {
            if (!TargetA.Thing.TryGetComp<CompPowerTrader>().PowerOn)
            {
				this.EndJobWith(JobCondition.Incompletable);
				return;
			}
            base.WatchTickAction();
        }

    }
}
