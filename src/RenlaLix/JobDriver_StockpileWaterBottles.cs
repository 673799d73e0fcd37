/*
 * Makes a pawn draw water at fixture A in repeated 60-tick rounds, placing one filled bottle on
 * the ground near itself after each round until job.count bottles are made. The Jump toil sends
 * control back to the collecting toil. That toil's finish action runs at the end of each round and
 * creates the bottle, while DoX counts the rounds and is kept across saves. Each bottle takes the
 * greatest contamination level seen since the job began.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;

namespace RenlaLix
{
    class JobDriver_StockpileWaterBottles : JobDriver
	{
        public ContaminationLevel waterQuality;
        /// <summary>
        /// Bottles made so far. The job succeeds only when this equals job.count exactly; for
        /// example, a count of 3 ends after the third bottle.
        /// </summary>
        public int DoX = 0;


        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref this.waterQuality, "waterQuality", ContaminationLevel.Treated);
            Scribe_Values.Look(ref this.DoX, "DoX", 0);
        }

        public override bool TryMakePreToilReservations(bool errorOnFailed)
		{
            return this.pawn.Reserve(this.job.targetA, this.job, 1, -1, null, true);
		}

		public override IEnumerable<Toil> MakeNewToils()
		{
            // Toil-level fail conditions hold only while their toil is current, so these two empty
            // toils check the target once at the start, not on every loop.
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
            Toil watercollect = new Toil();
            watercollect.defaultDuration = 60;
            watercollect.defaultCompleteMode = ToilCompleteMode.Delay;
            watercollect.PlaySustainerOrSound(DubDef.shower_Ambience);
            watercollect.FailOnDestroyedNullOrForbidden(TargetIndex.A);
            watercollect.tickAction = delegate ()
            {
                // Starts at Untreated, so a target with no pipe comp yields that level. A piped
                // one pulls 0.04 a tick, which is 2.4 per full 60-tick round.
                ContaminationLevel quality = ContaminationLevel.Untreated;
                CompPipe PipeComp = job.targetA.Thing.TryGetComp<CompPipe>();
                if (PipeComp != null)
                {
                    if (!PipeComp.pipeNet.PullWater(0.04f, out quality))
                    {
                        this.EndJobWith(JobCondition.Incompletable);
                    }
                }
                Building_washbucket bucket = this.TargetThingA as Building_washbucket;
                if (bucket != null)
                {
                    if (!bucket.Working(0f).Accepted)
                    {
                        this.EndJobWith(JobCondition.Incompletable);
                    }
                }
                // waterQuality is never reset between rounds, so a greater level seen while making
                // the first bottle also marks every later bottle.
                if (quality > this.waterQuality)
                {
                    this.waterQuality = quality;
                }
            };
            watercollect.AddFinishAction(delegate ()
            {
                // A job ended early, by a failed pull or otherwise, fills no bottle.
                if (ended)
                {
                    return;
                }
                this.DoX++;
                (this.job.targetA.Thing as Building_washbucket)?.UseBucket();
                Thing thing = ThingMaker.MakeThing(ThingDef.Named("DBH_WaterBottle"));
                thing.TryGetComp<CompContamination>().level = this.waterQuality;
                GenPlace.TryPlaceThing(thing, this.pawn.Position, this.Map, ThingPlaceMode.Near);
                if (DoX == job.count)
                {
                    this.EndJobWith(JobCondition.Succeeded);
                }
            });
            yield return watercollect;
            // Loops back to the collecting toil; only reaching job.count or a failure ends the
            // job.
            yield return Toils_Jump.Jump(watercollect);
            yield break;
        }
    }
}
