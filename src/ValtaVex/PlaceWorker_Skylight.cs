/*
 * Allows a skylight only on a roofed cell that is not impassable, which rules out open ground and
 * walls.
 */
using Verse;
using UnityEngine;

namespace ValtaVex
{
	public class PlaceWorker_Skylight : PlaceWorker
	{
		public override AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map, Thing thingToIgnore = null, Thing thing = null)
		{
            if (!map.roofGrid.Roofed(loc))
                return false;

            if (GenGrid.Impassable(loc, map))
				return false;

			return true;
		}
	}
}
