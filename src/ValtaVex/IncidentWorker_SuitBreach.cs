/*
 * Incident that breaches the EVA suit of a random pawn standing where outdoor temperature applies.
 * It lowers the suit's oxygen and pressure by random amounts, then sends the def's standard
 * letter.
 */
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex;

public class IncidentWorker_SuitBreach : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var map = (Map)parms.target;
        var pawn = map.mapPawns.AllPawns.Where(p => p.Position.UsesOutdoorTemperature(map)).RandomElement();
        if (pawn is null)
        {
            return false;
        }

        // Only the first worn Apparel_EVAsuit is affected. A pawn without apparel or without a
        // suit makes the incident fail.
        var suit = pawn.apparel?.WornApparel.OfType<Apparel_EVAsuit>().FirstOrDefault();
        if (suit is null)
        {
            return false;
        }

        // Both values are clamped at zero. For example, 500 oxygen minus a 1200 draw leaves 0, not
        // -700.
        suit.o2 = Mathf.Max(suit.o2 - Rand.Range(100, 2000), 0f);
        suit.pressure = Mathf.Max(suit.pressure - Rand.Range(100, 1000), 0f);

        SendStandardLetter(parms, pawn);

        return true;
    }
}
