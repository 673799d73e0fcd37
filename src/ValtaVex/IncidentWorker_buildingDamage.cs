/*
 * Incident that applies 25 Deterioration damage to one random colonist-owned building on the map.
 */
using RimWorld;
using Verse;

namespace ValtaVex;

/// <summary>
/// Fails only when no colonist building can be picked.
/// </summary>
public class IncidentWorker_buildingDamage : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;
        var comp = map.GetComponent<MapComponent_Air>();
        var building = map.listerBuildings.allBuildingsColonist.RandomElement();
        if (building is null)
        {
            return false;
        }

        building.TakeDamage(new DamageInfo(DamageDefOf.Deterioration, 25));

        return true;
    }
}
