/*
 * Refuses placement when any cell of the footprint is impassable or already holds a ceiling fan,
 * giving the same occupied-space message in both cases.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ElveRia;

public class PlaceWorker_NotUnderEdiface : PlaceWorker
{
    public override AcceptanceReport AllowsPlacing(BuildableDef def, IntVec3 center, Rot4 rot, Map map,
        Thing thingToIgnore = null, Thing thing = null)
    {
        // The footprint follows the def's size and rotation, so every cell of a multi-cell
        // building is checked.
        var cr = GenAdj.OccupiedRect(center, rot, def.Size);
        foreach (var intVec in cr)
        {
            if (intVec.Impassable(map))
            {
                return new AcceptanceReport("SpaceAlreadyOccupied".Translate());
            }

            if (map.thingGrid.ThingsListAt(intVec).Any(x => x is Building_CeilingFan))
            {
                return new AcceptanceReport("SpaceAlreadyOccupied".Translate());
            }
        }

        return true;
    }
}
