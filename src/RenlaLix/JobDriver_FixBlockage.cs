/*
 * Drives a pawn to a blocked building, plays the unblocking effect and plunging sound over a
 * 250-tick wait, and then tells the building's CompBlockage it has been repaired.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace RenlaLix;

internal class JobDriver_FixBlockage : JobDriver
{
    private const TargetIndex BuildingInd = TargetIndex.A;

    private const int TicksDuration = 1000;

    private Building Building => (Building)job.GetTarget(TargetIndex.A).Thing;

    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(Building, job, 1, -1, null);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        // This fail condition covers the whole job, so forbidding or despawning the building stops
        // it at any toil.
        this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch)
            .FailOnDespawnedOrNull(TargetIndex.A);
        var done = Toils_General.Wait(250);
        done.FailOnDespawnedOrNull(TargetIndex.A);
        done.FailOnCannotTouch(TargetIndex.A, PathEndMode.Touch);
        done.WithEffect(DubDef.Unblocking, TargetIndex.A);

        done.WithProgressBarToilDelay(TargetIndex.A);
        done.PlaySustainerOrSound(() => DubDef.plunging);
        yield return done;

        // The repair notice runs only after the full wait; an interrupted job leaves the blockage
        // in place.
        yield return new Toil
        {
            initAction = delegate { Building.GetComp<CompBlockage>().Notify_Repaired(); }
        };
    }
}
