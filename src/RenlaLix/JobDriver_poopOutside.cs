/*
 * Sends a pawn to a target cell to relieve itself with no reservation. The pawn walks there, then
 * waits in a toil whose tick empties the bladder. On finishing, it leaves faeces or urine, adds
 * sewage to the hygiene grid and applies contamination. Non-animals also get an open-defecation
 * memory.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

internal class JobDriver_poopOutside : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return true;
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.OnCell);
        var toil = new Toil
        {
            defaultDuration = 600,
            defaultCompleteMode = ToilCompleteMode.Delay
        };
        // Reports success once the bladder level reaches 1.0, while the 600-tick delay still caps
        // the wait. Whichever comes first ends the toil.
        toil.AddEndCondition(delegate
        {
            if (pawn.needs.TryGetNeed<Need_Bladder>().CurLevel < 1.0f)
            {
                return JobCondition.Ongoing;
            }

            return JobCondition.Succeeded;
        });
        toil.initAction = delegate
        {
            PrivacyUtil.ToiletPrivacyLOS(pawn, 7);
        };
        toil.tickAction = delegate
        {
            pawn.needs?.TryGetNeed<Need_Bladder>()?.dump();
        };
        // Finish actions run however the toil ends, so an interrupted visit still leaves filth,
        // sewage and the memory.
        toil.AddFinishAction(delegate
        {
            PrivacyUtil.ToiletPrivacyLOS(pawn, 7);
            if (Rand.Chance(.5f))
            {
                FilthMaker.TryMakeFilth(job.targetA.Cell, Map, DubDef.FilthFaeces);
            }
            else
            {
                FilthMaker.TryMakeFilth(job.targetA.Cell, Map, DubDef.FilthUrine);
            }

            // Adds a fixed 10 at the target cell on every visit.
            Map.GetComponent<MapComponent_Hygiene>().SewageGrid.AddAt(job.targetA.Cell, 10);
            SanitationUtil.ContaminationFromCellForPawn(pawn, pawn.Position);
            if (!pawn.RaceProps.Animal)
            {
                pawn.needs?.mood?.thoughts?.memories?.TryGainMemory(DubDef.openDefecation);
            }
        });
        yield return toil;
    }
}
