/*
 * Pairs a composter that has room for more material with a fecal sludge item the pawn may reserve,
 * as targets A and B of one job.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_LoadComposter : WorkGiver_Scanner
{
    public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial);

    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        if (!(t is Building_Composter { SpaceLeftForCompostingMaterial: > 0 }) || t.IsForbidden(pawn) || !pawn.CanReserve(t, 1, -1, null, forced))
        {
            return null;
        }
        // Takes the first acceptable sludge in lister order, not the nearest; if none is found, no
        // job is given.
        Thing sludge = pawn.Map.listerThings.ThingsOfDef(DubDef.FecalSludge).FirstOrDefault(x => !x.IsForbidden(pawn) && pawn.CanReserve(x, 1, -1, null, forced));
        return sludge == null ? null : JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHLoadComposter"), t, sludge);
    }
}
