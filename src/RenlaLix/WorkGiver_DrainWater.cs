/*
 * Offers a drain job for each thing with a drainOutDes designation, as long as it isn't forbidden
 * and can be reserved.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_DrainWater : WorkGiver_Scanner
{
    public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
    {
        // Candidates come only from designations, so a thing without one never gets this job.
        return pawn.Map.designationManager.SpawnedDesignationsOfDef(DubDef.drainOutDes).Select(d => d.target.Thing);
    }

    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        return !t.IsForbidden(pawn) && pawn.CanReserve(t, 1, -1, null, forced) ? JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHDrainWater"), t) : null;
    }
}
