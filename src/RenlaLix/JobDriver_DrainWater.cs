/*
 * Drives a pawn to a designated water store, waits there for 300 ticks, then removes the drain
 * designation and drains the store's CompWaterStorage.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace RenlaLix;

internal class JobDriver_DrainWater : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        // The walk fails as soon as the drain designation is removed from the target.
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell)
            .FailOnThingMissingDesignation(TargetIndex.A, DubDef.drainOutDes).FailOnDespawnedOrNull(TargetIndex.A);
        yield return Toils_General.Wait(300).WithProgressBarToilDelay(TargetIndex.A).FailOnDespawnedOrNull(TargetIndex.A)
            .FailOnCannotTouch(TargetIndex.A, PathEndMode.InteractionCell);
        var done = new Toil();
        done.initAction = delegate
        {
            // The designation is deleted before draining, so a finished store is not picked for
            // another drain job.
            Map.designationManager.DesignationOn(job.targetA.Thing, DubDef.drainOutDes)?.Delete();
            TargetThingA.TryGetComp<CompWaterStorage>().drain();
        };
        yield return done;
    }
}
