/*
 * Job that shows the fleeing overlay on the pawn, sends it onto the target cell, and then holds it
 * there for 1200 ticks.
 */
using System.Collections.Generic;
using RimWorld;
using Verse.AI;

namespace ValtaVex;

internal class JobDriver_FindSafeAir : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        // This toil has no complete mode set, so it finishes right after showing the overlay.
        yield return new Toil
        {
            initAction = delegate
            {
                MoteMaker.MakeColonistActionOverlay(pawn, ThingDefOf.Mote_ColonistFleeing);
            }
        };
        yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.OnCell);
        // A 1200-tick delay is 20 seconds of game time at normal speed.
        yield return new Toil
        {
            defaultCompleteMode = ToilCompleteMode.Delay,
            defaultDuration = 1200
        };
    }
}
