/*
 * Offers a removal job for each cell designated with RemoveSewageDes that the pawn may use and
 * reserve; JobDriver_RemoveSewage then clears the cell.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_RemoveSewage : WorkGiver_Scanner
{
    public override IEnumerable<IntVec3> PotentialWorkCellsGlobal(Pawn pawn)
    {
        return pawn.Map.designationManager.SpawnedDesignationsOfDef(DubDef.RemoveSewageDes).Select(d => d.target.Cell);
    }

    public override Job JobOnCell(Pawn pawn, IntVec3 c, bool forced = false)
    {
        // Reserves the cell itself, one pawn at a time.
        return !c.IsForbidden(pawn) && pawn.CanReserve(c, 1, -1, null, forced) ? JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHRemoveSewage"), c) : null;
    }
}
