/*
 * Job in which a pawn walks to the interaction cell of a Fleet_ShipBuilding and waits 100 ticks.
 * The pawn then leaves the map into the ship's cargo container.
 */
using RimWorld;
using System.Collections.Generic;
using Verse.AI;

namespace ValtaVex;

public class JobDriver_EnterShip : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDespawnedOrNull(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell);
        // During the wait, the job fails if the pawn can no longer touch the interaction cell.
        var waitToil = Toils_General.Wait(100).FailOnCannotTouch(TargetIndex.A, PathEndMode.InteractionCell).WithProgressBarToilDelay(TargetIndex.A);
        yield return waitToil;
        yield return new Toil
        {
            initAction = delegate
            {
                var thatPawn = pawn;
                var ship_target = (Fleet_ShipBuilding)thatPawn.CurJob.targetA.Thing;
                // The pawn is despawned first, because a spawned thing cannot be added to a
                // container.
                thatPawn.DeSpawn();
                ship_target.cargo.innerContainer.TryAdd(thatPawn);
            },
            defaultCompleteMode = ToilCompleteMode.Instant
        };
    }
}
