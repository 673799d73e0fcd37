/*
 * Makes a pawn walk to cell A and drink there without reserving it, for up to 1000 ticks or until
 * thirst is completely full, then checks contamination using the level of that cell.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;
using RenlaLix;

namespace RenlaLix
{
	class JobDriver_DrinkFromGround : JobDriver
	{
		public override bool TryMakePreToilReservations(bool errorOnFailed)
		{
			return true;
		}

		public override IEnumerable<Toil> MakeNewToils()
		{
            yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.Touch);
            Toil toil = new Toil();
            toil.defaultDuration = 1000;
            toil.defaultCompleteMode = ToilCompleteMode.Delay;
            toil.WithEffect(DubDef.WashingEffect, TargetIndex.A);
            toil.AddEndCondition(delegate ()
            {
                Need_Thirst thirst = pawn.needs?.TryGetNeed<Need_Thirst>();
                if (thirst == null)
                {
                    return JobCondition.Incompletable;
                }
                // The threshold is exactly 1, so a need that never reaches full runs the whole
                // 1000 ticks.
                if (thirst.CurLevel < 1f)
                {
                    return JobCondition.Ongoing;
                }
                return JobCondition.Succeeded;
            });
            toil.tickAction = delegate ()
            {
                this.pawn.needs?.TryGetNeed<Need_Thirst>()?.Drink();
            };
            // Runs on any ending of the toil, reading the cell from the current job at that
            // moment.
            toil.AddFinishAction(delegate ()
            {
                ContaminationLevel level = SanitationUtil.CheckContaminationCell(this.pawn.CurJob.GetTarget(TargetIndex.A).Cell, this.pawn.Map);

                SanitationUtil.ContaminationCheckDrinking(this.pawn, level);
            });
            yield return toil;
            yield break;
		}
	}
}
