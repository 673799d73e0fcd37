/*
 * Empties a latrine into fecal sludge. The pawn walks to the latrine and works for 60 ticks. Then
 * a sludge stack sized to the stored sewage is placed near the pawn, and the latrine's sewage is
 * reset to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Verse;
using Verse.AI;

namespace RenlaLix;

internal class JobDriver_emptyLatrine : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job, 1, -1, null);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        // A toil with no work, carrying only a fail check on the target, so a missing or forbidden
        // latrine stops the job before reserving.
        yield return new Toil().FailOnDestroyedNullOrForbidden(TargetIndex.A);
        yield return Toils_Reserve.Reserve(TargetIndex.A, 1);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        var toil = new Toil();
        toil.defaultDuration = 60;
        toil.defaultCompleteMode = ToilCompleteMode.Delay;
        toil.FailOnDestroyedNullOrForbidden(TargetIndex.A);
        toil.AddFinishAction(delegate
        {
            // A job ended early, interrupted or failed, yields no sludge.
            if (ended)
            {
                return;
            }
            var tank = pawn.CurJob.GetTarget(TargetIndex.A).Thing as Building_Latrine;
            var thing = ThingMaker.MakeThing(DubDef.FecalSludge);
            // The stack is rounded up, so 4.2 sewage gives 5 sludge and any positive amount gives
            // at least 1.
            thing.stackCount = Mathf.CeilToInt(tank.sewage);
            GenPlace.TryPlaceThing(thing, pawn.Position, pawn.Map, ThingPlaceMode.Near);
            // Resetting sewage after placing keeps the same sewage from being turned into sludge
            // twice.
            tank.sewage = 0;
        });
        yield return toil;
    }
}
