/*
 * Sends a pawn to a designated cell, waits 200 ticks with a progress bar, then clears the cell's
 * sewage and its removal designation.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobDriver_RemoveSewage : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.Touch);
        yield return Toils_General.Wait(200).WithProgressBarToilDelay(TargetIndex.A);
        yield return new Toil
        {
            initAction = delegate
            {
                // Sets the sewage to zero outright, whatever amount the cell held; the designation
                // is deleted only if one is still present.
                DubUtils.Hygiene(Map).SewageGrid.SetAt(job.targetA.Cell, 0f);
                Map.designationManager.DesignationAt(job.targetA.Cell, DubDef.RemoveSewageDes)?.Delete();
            }
        };
    }
}
