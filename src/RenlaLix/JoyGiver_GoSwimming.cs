/*
 * Offers a swimming joy job, also during gatherings, at a fillable building when weather, water
 * temperature and the building's state allow it, and returns null otherwise.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JoyGiver_GoSwimming : JoyGiver_InteractBuilding
{
    public override bool CanDoDuringGathering => true;

    public override Job TryGivePlayJob(Pawn pawn, Thing t)
    {
        // An outdoor spot, or a room touching the map edge, is acceptable only if the pawn can
        // enjoy being outside right now.
        if (t.Position.UsesOutdoorTemperature(t.Map) || t.GetRoom().TouchesMapEdge)
        {
            if (!JoyUtility.EnjoyableOutsideNow(pawn))
            {
                return null;
            }
        }

        // Rain above 0.01 blocks swimming whenever any cell of the building's footprint is
        // unroofed, even in an otherwise indoor room.
        if (t.Map.weatherManager.curWeather.rainRate > 0.01f && t.OccupiedRect().Any(x => !x.Roofed(t.Map)))
        {
            return null;
        }

        // A non-fillable thing, an unsuitable temperature, a building that reports not working, or
        // a forbidden building each give null.
        if (t is Building_FillableThing building_FillableThing && building_FillableThing.GoodTemp())
        {
            if (building_FillableThing.Working().Accepted)
            {
                if (!building_FillableThing.IsForbidden(pawn))
                {
                    return JobMaker.MakeJob(def.jobDef, t);
                }
            }
        }

        return null;
    }
}
