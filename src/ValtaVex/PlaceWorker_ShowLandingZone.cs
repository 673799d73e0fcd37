/*
 * While placing, outlines the landing-zone cells that MarsShipUtil.calcCells returns for the cell
 * under the cursor.
 */
using UnityEngine;
using Verse;
using System.Linq;
using RimWorld;

namespace ValtaVex
{
	class PlaceWorker_ShowLandingZone : PlaceWorker
	{
		public override void DrawGhost(ThingDef def, IntVec3 center, Rot4 rot, Color ghostCol, Thing thing = null)
		{
			GenDraw.DrawFieldEdges(MarsShipUtil.calcCells(center).ToList());
		}
	}
}
