/*
 * Incident that blows out one closed airlock whose pressure difference is above 0.5. The explosion
 * radius scales with that difference, the door is destroyed, and a threat letter is sent at the
 * door's cell.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ValtaVex;

public class IncidentWorker_Blowout : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;
        var comp = map.GetComponent<MapComponent_Air>();
        var door = map.listerBuildings.AllBuildingsColonistOfDef(ThingDef.Named("Airlock")).OfType<Building_Door>().Where(x => comp.checkPressureDifference(x) > 0.5f && !x.Open).RandomElement();

        if (door is null)
        {
            return false;
        }

        // For example, a pressure difference of 0.8 gives an explosion radius of 6 × 0.8 = 4.8.
        var boomint = 6 * comp.checkPressureDifference(door);
        GenExplosion.DoExplosion(door.Position, map, boomint, DamageDefOf.Bomb, null);
        door.Destroy(DestroyMode.KillFinalize);

        Find.LetterStack.ReceiveLetter("Decompression".Translate(), "DecompressionDesc".Translate(), LetterDefOf.ThreatSmall, new TargetInfo(door.Position, map));

        return true;
    }
}
