/*
 * Gives a basin job whose count is how many DBH_WaterBottle items the map lacks below StockTarget.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class WorkGiver_StockpileWaterBottles : WorkGiver_Scanner
{
    public const int StockTarget = 10;

    public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial);

    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        // Counts whole stacks across the map: 7 bottles give missing 3 and job.count 3, while 10
        // or more give no job.
        int missing = StockTarget - pawn.Map.listerThings.ThingsOfDef(DubDef.DBH_WaterBottle).Sum(x => x.stackCount);
        if (missing <= 0 || !(t is Building_AssignableFixture f) || f.fixture != FixtureType.Basin || !f.Working(0f).Accepted || t.IsForbidden(pawn) || !pawn.CanReserve(t, 1, -1, null, forced))
        {
            return null;
        }
        Job job = JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("DBHStockpileWaterBottles"), t);
        job.count = missing;
        return job;
    }
}
