/*
 * Walks a pawn to a bedpan and runs a 600-tick cleaning toil with effect, progress bar and sound.
 * When the toil finishes, the bedpan is destroyed and the pawn's messes-cleaned record goes up.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace RenlaLix;

internal class JobDriver_cleanBedpan : JobDriver
{
    private const TargetIndex FilthInd = TargetIndex.A;

    private Thing BedPan => job.GetTarget(TargetIndex.A).Thing;

    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job, 1, -1, null);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch)
            .FailOnDespawnedOrNull(TargetIndex.A);
        var cleanPad = new Toil();
        cleanPad.defaultDuration = 600;
        // The finish action runs whenever the toil ends; the ended check keeps an ended job from
        // destroying the bedpan.
        cleanPad.AddFinishAction(delegate
        {
            if (ended)
            {
                return;
            }
            BedPan.Destroy();
            // The record is counted only when Destroy actually left the bedpan destroyed.
            if (BedPan.Destroyed)
            {
                cleanPad.actor.records.Increment(RecordDefOf.MessesCleaned);
            }
        });

        cleanPad.defaultCompleteMode = ToilCompleteMode.Delay;
        cleanPad.FailOnDespawnedOrNull(TargetIndex.A);
        cleanPad.WithEffect(EffecterDefOf.Clean, TargetIndex.A);
        cleanPad.WithProgressBarToilDelay(TargetIndex.A);
        cleanPad.PlaySustainerOrSound(() => SoundDefOf.Interact_CleanFilth);
        yield return cleanPad;
    }
}
