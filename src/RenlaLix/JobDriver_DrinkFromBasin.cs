/*
 * Makes a pawn drink at the fixture in target A until thirst reaches 0.99 or 500 ticks pass, then
 * judges contamination from the water drunk. Piped fixtures other than troughs draw from their
 * pipe net each tick, and the job ends if a draw fails. The greatest contamination level seen is
 * kept in waterQuality, and a wash bucket's own level overrides it at the end.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;

namespace RenlaLix
{
    class JobDriver_DrinkFromBasin : JobDriver
    {
        /// <summary>
        /// Greatest ContaminationLevel seen this job; saved, with Treated as the default when it is
        /// absent from a save.
        /// </summary>
        public ContaminationLevel waterQuality;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref this.waterQuality, "waterQuality", ContaminationLevel.Treated);
        }

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            // errorOnFailed is not passed on; this reservation always reports errors.
            return this.pawn.Reserve(this.job.targetA, this.job, 1, -1, null, true);
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            // Fail conditions on a toil apply only while that toil is current, so these two empty
            // toils test the target once, as the job begins.
            yield return new Toil().FailOnDestroyedNullOrForbidden(TargetIndex.A);
            yield return new Toil().FailOn(delegate ()
            {
                LocalTargetInfo targ = this.pawn.CurJob.GetTarget(TargetIndex.A);
                Building_AssignableFixture bucket = targ.Thing as Building_AssignableFixture;
                if (bucket != null)
                {
                    if (!bucket.Working(0f).Accepted)
                    {
                        return true;
                    }
                }
                return false;
            });
            yield return Toils_Reserve.Reserve(TargetIndex.A);
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell);
            Toil toil = new Toil();
            // Delay mode ends the toil after 500 ticks even if thirst is still below 0.99. The end
            // condition can finish it sooner, and a pawn with no thirst need makes the job
            // incompletable.
            toil.defaultDuration = 500;
            toil.defaultCompleteMode = ToilCompleteMode.Delay;
            toil.FailOnDestroyedNullOrForbidden(TargetIndex.A);
            toil.AddEndCondition(delegate ()
            {
                Need_Thirst thirst = pawn.needs.TryGetNeed<Need_Thirst>();
                if (thirst == null)
                {
                    return JobCondition.Incompletable;
                }
                if (thirst.CurLevel < 0.99f)
                {
                    return JobCondition.Ongoing;
                }
                return JobCondition.Succeeded;
            });
            toil.tickAction = delegate ()
            {
                // Treated is assumed unless a non-trough pipe pull sets the level. Each tick pulls
                // 0.04, so a full 500-tick drink draws 20 from the net.
                ContaminationLevel quality = ContaminationLevel.Treated;
                CompPipe PipeComp = job.targetA.Thing.TryGetComp<CompPipe>();
                if (PipeComp != null && !(job.targetA.Thing is Building_WaterTrough))
                {
                    if (!PipeComp.pipeNet.PullWater(0.04f, out quality))
                    {
                        this.EndJobWith(JobCondition.Incompletable);
                    }
                }
                if (quality > this.waterQuality)
                {
                    this.waterQuality = quality;
                }
                this.pawn.needs?.TryGetNeed<Need_Thirst>()?.Drink();
            };
            // Runs however the toil ends, so even an interrupted drink uses the bucket and checks
            // contamination.
            toil.AddFinishAction(delegate ()
            {
                Building_washbucket wash = this.job.targetA.Thing as Building_washbucket;
                if (wash != null)
                {
                    wash.UseBucket();
                    this.waterQuality = wash.ContamLevel();
                }
                SanitationUtil.ContaminationCheckDrinking(this.pawn, this.waterQuality);
            });
            yield return toil;
            yield break;
        }
    }
}
