/*
 * Walks the pawn to a suit station and fills the EVA suit it wears with oxygen and helium from the
 * station's gas grid. The station is target A; it is reserved before the toils run and again by a
 * toil, while the suit is looked up from worn apparel on every access. A job-wide fail condition
 * stops the job whenever the station loses power, is switched off or breaks down. The filling toil
 * lasts at most 1000 ticks and pulls gas each tick through SiphonWokers.PullGas.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;
using System.Linq;

namespace ValtaVex
{
    class JobDriver_RefuelSuit : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return this.pawn.Reserve(this.job.targetA, this.job, 1, -1, null, true);
        }
        public Apparel_EVAsuit suit
        {
            get
            {
                // First worn EVA suit, or null; read again on every access, so removing the suit
                // mid-job makes it null.
                return pawn.apparel.WornApparel.OfType<Apparel_EVAsuit>().FirstOrDefault();
            }
        }

        public Building_suitStation station
        {
            get
            {
                // Null when target A is not a Building_suitStation.
                return this.pawn.CurJob.GetTarget(TargetIndex.A).Thing as Building_suitStation;
            }
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            // An empty instant toil that checks once, at the start, that the station is not
            // destroyed, null or forbidden; the condition belongs to this toil only.
            yield return new Toil().FailOnDestroyedNullOrForbidden(TargetIndex.A);

            this.FailOn(() => {
                LocalTargetInfo target = pawn.CurJob.GetTarget(TargetIndex.A);

                // Targets that are not ThingWithComps never trigger this fail condition.
                if(target.Thing is ThingWithComps)
                {
                    ThingWithComps machine = target.Thing as ThingWithComps;
                    CompBreakdownable breakcomp = machine.GetComp<CompBreakdownable>();
                    CompPowerTrader powerTrader = machine.GetComp<CompPowerTrader>();
                    CompFlickable flickTrader;
                    flickTrader = machine.GetComp<CompFlickable>();
                    // Fails, at any point of the job, when a flick switch exists and is off, the
                    // power is off or the station is broken; a station without CompPowerTrader or
                    // CompBreakdownable would throw here.
                    if (flickTrader != null && !flickTrader.SwitchIsOn || !powerTrader.PowerOn || breakcomp.BrokenDown)
                    {
                        return true;
                    }
                }
                return false;
            });

            yield return Toils_Reserve.Reserve(TargetIndex.A, 1, -1, null);

            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);

            Toil Fillao2 = new Toil();
            Fillao2.defaultDuration = 1000;
            Fillao2.defaultCompleteMode = ToilCompleteMode.Delay;
            // Ends with success once oxygen passes 50%; without a suit or a station the job is
            // incompletable.
            Fillao2.AddEndCondition(() =>
            {

                // Example: a suit at 0.4 oxygen with a station keeps filling; at 0.51 the toil
                // succeeds, even if pressure is still below 1000.
                if((this.suit != null && !(this.suit.getPercentO2 > 0.5f)))
                {
                    return station != null ? JobCondition.Ongoing : JobCondition.Incompletable;
                }
                return this.suit == null ? JobCondition.Incompletable : JobCondition.Succeeded;
            });
            Fillao2.tickAction = () =>
            {
                // Oxygen comes from inlet 0 up to MaxO2 at a rate of 100, helium from inlet 2 up
                // to a fixed pressure of 1000 at a rate of 50; both can run in the same tick.
                if ( this.suit.o2 < this.suit.MaxO2)
                {
                    SiphonWokers.PullGas(this.station.gaspipe, 0 /*inlet o2*/, ref this.suit.o2, this.suit.MaxO2, this.station.gasGridID, Map, 100); // add o2
                }
                if (this.suit.pressure < 1000)
                {
                    SiphonWokers.PullGas(this.station.gaspipe, 2 /*inlet helium*/, ref this.suit.pressure, 1000, this.station.gasGridID, Map, 50); // add helium
                }
            };

            yield return Fillao2;
            yield break;
        }
    }
}
