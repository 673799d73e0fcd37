/*
 * Refuses a sewage pipe where the first building in the cell already has a sewage CompPipe, so a
 * cell holds one sewage pipe while other pipe kinds can share it.
 */
using System.Linq;
using Verse;
using RimWorld;
using UnityEngine;

namespace ValtaVex
{
	public class PlaceWorker_SewagePipe : PlaceWorker
	{
		public override AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map, Thing thingToIgnore = null, Thing thing = null)
		{
			var building = loc.GetFirstBuilding(map);
            if (building != null)
            {
                if (building.GetComps<CompPipe>().Any(p => p.mode == PipeType.Sewage)) return false;
            }
			return true;
		}
	}
}
