/*
 * Pairs a fridge that has space with the nearest reservable food item, as targets A and B of a
 * load job.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_LoadFridge : WorkGiver_Scanner
{
    public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial);

    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        if (!(t is Building_Fridge { HasSpace: true }) || t.IsForbidden(pawn) || !pawn.CanReserve(t, 1, -1, null, forced))
        {
            return null;
        }
        // Nearest means the smallest squared straight-line distance from the pawn, not the
        // shortest path; only items that give nutrition count.
        Thing food = pawn.Map.listerThings.ThingsInGroup(ThingRequestGroup.FoodSourceNotPlantOrTree)
            .Where(x => x.def.category == ThingCategory.Item && x.def.IsNutritionGivingIngestible && !x.IsForbidden(pawn) && pawn.CanReserve(x, 1, -1, null, forced))
            .OrderBy(x => x.Position.DistanceToSquared(pawn.Position)).FirstOrDefault();
        return food == null ? null : JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHLoadFridge"), t, food);
    }
}
