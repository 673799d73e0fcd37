/*
 * Refuses a gas pipe where the first building in the cell already has a gas CompPipe, so a cell
 * holds one gas pipe while other pipe kinds can share it.
 */
using System.Linq;
using Verse;
using RimWorld;
using UnityEngine;

namespace ValtaVex
{
	public class PlaceWorker_GasPipe : PlaceWorker
	{
		public override AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map, Thing thingToIgnore = null, Thing thing = null)
		{
			var building = loc.GetFirstBuilding(map);
            if (building != null)
            {
                if (building.GetComps<CompPipe>().Any(p => p.mode == PipeType.Gas)) return false;
            }
			return true;

		}
	}
}
