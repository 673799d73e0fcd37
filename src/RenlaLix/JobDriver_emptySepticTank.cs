/*
 * Empties a septic tank into fecal sludge. The pawn walks to the tank and works for 60 ticks. Then
 * the tank comp's sewage buffer becomes a sludge stack placed near the pawn and is set to zero.
 * The job stops as incompletable whenever the buffer is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Verse;
using Verse.AI;

namespace RenlaLix;

internal class JobDriver_emptySepticTank : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job, 1, -1, null);
    }

    public ThingWithComps tank => job.targetA.Thing as ThingWithComps;

    /// <summary>
    /// Looked up on each access and used for every buffer read and write in this job.
    /// </summary>
    public CompSepticTank comp => tank.GetComp<CompSepticTank>();

    public override IEnumerable<Toil> MakeNewToils()
    {
        yield return new Toil().FailOnDestroyedNullOrForbidden(TargetIndex.A);
        yield return Toils_Reserve.Reserve(TargetIndex.A, 1);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        var toil = new Toil();
        toil.defaultDuration = 60;
        toil.defaultCompleteMode = ToilCompleteMode.Delay;

        toil.FailOnDestroyedNullOrForbidden(TargetIndex.A);
        // Applies to the whole job, so a tank emptied by someone else mid-job ends it as
        // Incompletable.
        AddEndCondition(delegate
            { return comp.sewageBuffer > 0 ? JobCondition.Ongoing : JobCondition.Incompletable; });
        toil.AddFinishAction(delegate
        {
            // A job ended early, interrupted or failed, yields no sludge.
            if (ended)
            {
                return;
            }
            // Checks again at finish time, since the buffer may have been emptied after the end
            // condition last ran.
            if (comp.sewageBuffer <= 0)
            {
                EndJobWith(JobCondition.Incompletable);
                return;
            }

            // Rounds up, so a buffer of 7.01 yields 8 sludge.
            var ammount = Mathf.CeilToInt(comp.sewageBuffer);
            var thing = ThingMaker.MakeThing(DubDef.FecalSludge);
            thing.stackCount = ammount;

            GenPlace.TryPlaceThing(thing, pawn.Position, pawn.Map, ThingPlaceMode.Near);
            comp.sewageBuffer = 0;
        });
        yield return toil;
    }
}
