/*
 * Puts the pawn on a treadmill in target A and keeps it exercising until fitness is full, or for
 * as long as the timetable shows the Fitness block. A job-wide fail condition watches power,
 * switch and breakdown, and the pawn walks onto the treadmill's own cell before entering one
 * never-completing toil. Each tick that toil runs the treadmill and trains the fitness need at
 * heavy level, and every 250 ticks it lets a more urgent job take over. A pre-tick action faces
 * the pawn along the treadmill and pulses its lean, and the finish action resets both offsets.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    internal class JobDriver_Workout : JobDriver
    {
        /// <summary>
        /// Unity real-time seconds, set when the exercise toil starts and used only for the lean
        /// pulse; it is not saved.
        /// </summary>
        public float starttime;

        public Building_Treadmill treadmill => (Building_Treadmill)job.targetA;

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return pawn.Reserve(job.targetA, job, 1, -1, null);
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            this.EndOnDespawnedOrNull(TargetIndex.A);
            this.FailOn(() =>
            {
                var machine = treadmill;
                var powerTrader = machine.GetComp<CompPowerTrader>();
                CompFlickable flickTrader;
                flickTrader = machine.GetComp<CompFlickable>();
                // Fails, at any point of the job, when a flick switch exists and is off, the power
                // is off or the machine is broken; a treadmill without CompPowerTrader would throw
                // here.
                if (flickTrader != null && !flickTrader.SwitchIsOn || !powerTrader.PowerOn || machine.IsBrokenDown())
                {
                    return true;
                }
                return false;
            });
            yield return Toils_Reserve.Reserve(TargetIndex.A, 1, -1, null);
            // Passing a cell sends the pawn onto the treadmill's Position itself rather than
            // beside it.
            yield return Toils_Goto.GotoThing(TargetIndex.A, base.TargetA.Thing.Position);
            Toil toil = new Toil();
            toil.handlingFacing = true;
            toil.defaultCompleteMode = ToilCompleteMode.Never;
            toil.PlaySustainerOrSound(SoundDef.Named("treadmill"));
            toil.FailOnDestroyedNullOrForbidden(TargetIndex.A);
            toil.initAction = delegate ()
            {
                this.starttime = Time.time;
            };
            toil.AddPreTickAction(delegate ()
            {
                this.pawn.Rotation = base.TargetA.Thing.Rotation;
                this.pawn.drawer.leaner.shootSourceOffset = (base.TargetA.Thing.Rotation.FacingCell == IntVec3.South) ? IntVec3.South : (IntVec3.North + base.TargetA.Thing.Rotation.FacingCell);
                // The pulse clock starts one second after the toil began, so it is negative during
                // the first second.
                float time = Time.time - (this.starttime + 1f);
                this.pawn.drawer.leaner.leanOffsetCurPct = Pulser.PulseBrightness(3f, 0.05f, time);
            });
            toil.tickAction = delegate ()
            {
                this.treadmill.Running();
                pawn.needs.TryGetNeed<Need_Fitness>().workout(ActivityLevel.Heavy);
                // The tick hash staggers the override check per pawn, so it runs once every 250
                // ticks for each pawn.
                if (pawn.IsHashIntervalTick(250))
                {
                    pawn.jobs.CheckForJobOverride();
                }
            };
            toil.AddFinishAction(delegate ()
            {
                this.pawn.drawer.leaner.leanOffsetCurPct = 0f;
                this.pawn.drawer.leaner.shootSourceOffset = IntVec3.Zero;
            });
            // Example: at fitness 0.7 outside the Fitness block the workout continues, at 1.0 it
            // succeeds, and inside the block it continues at any level.
            toil.AddEndCondition(() => (((((pawn.timetable != null) ? pawn.timetable.CurrentAssignment : TimeAssignmentDefOf.Anything) == DubDef.Fitness) || pawn.needs.TryGetNeed<Need_Fitness>().CurLevel < 1f) ? JobCondition.Ongoing : JobCondition.Succeeded));
            yield return toil;
            yield break;
        }
    }

}
