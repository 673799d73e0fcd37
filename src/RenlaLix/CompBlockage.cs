/*
 * Marks a plumbing thing as blocked at random and shows a pulsing overlay while it stays blocked.
 * The comp registers with the map's hygiene blockage manager on spawn and deregisters on despawn.
 * It reports each breakdown and repair to that manager. The blocked flag is saved, and a god-mode
 * gizmo can force a blockage.
 */
using Multiplayer.API;
using RimWorld;
using System;
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace RenlaLix
{
	public class CompProperties_Blockage : CompProperties
	{
		public CompProperties_Blockage()
		{
			this.compClass = typeof(CompBlockage);
		}
	}

	public class CompBlockage : ThingComp
	{
		public CompProperties_Blockage Props
        {
            get
            {
				return (CompProperties_Blockage)props;
            }
        }
        /// <summary>
        /// Base height for the overlay; each altInd step adds 0.046875.
        /// </summary>
        public float BaseAlt = AltitudeLayer.MetaOverlays.AltitudeFor();
        public bool blocked;
		public override void PostExposeData()
		{
			base.PostExposeData();
			Scribe_Values.Look(ref blocked, "blocked", false);
		}

		public override void PostDraw()
		{
			base.PostDraw();
			if (blocked)
			{
				// altInd 5 lifts the overlay to BaseAlt + 0.234375.
				RenderPulsingOverlay(this.parent, GraphicsCache.plumbingBreakdownMat, 5, MeshPool.plane08);
			}
		}

		public void RenderPulsingOverlay(Thing thing, Material mat, int altInd, Mesh mesh)
		{
			Vector3 drawPos = thing.TrueCenter();
			drawPos.y = BaseAlt + 0.046875f * altInd;
			this.RenderPulsingOverlay(thing, mat, drawPos, mesh);
		}

		private void RenderPulsingOverlay(Thing thing, Material mat, Vector3 drawPos, Mesh mesh)
		{
			// The sine runs on real time, so it keeps pulsing while the game is paused. The phase
			// offset from the thing's ID keeps nearby blockages out of step. The value is mapped
			// from −1..1 to 0..1.
			float num = ((float)Math.Sin((double)((Time.realtimeSinceStartup + 397f * (float)(thing.thingIDNumber % 571)) * 4f)) + 1f) * 0.5f;
			// Rescaled so the overlay never fades below 30% opacity: a raw 0 becomes 0.3 and a raw
			// 1 stays 1.
			num = 0.3f + num * 0.7f;
			Material material = FadedMaterialPool.FadedVersionOf(mat, num);
			Graphics.DrawMesh(mesh, drawPos, Quaternion.identity, material, 0);
		}

		public void CheckForBlockage()
		{
			// Mean time of 5 units of 60000 ticks, per check covering 1000 ticks, so the caller
			// must call this once every 1000 ticks for that rate to hold. An already blocked comp
			// is skipped.
			if (!this.blocked && Rand.MTBEventOccurs(5, 60000f, 1000f))
			{
				this.DoBreakdown();
			}
		}

		public void Notify_Repaired()
		{
			this.blocked = false;
			this.parent.Map.GetComponent<MapComponent_Hygiene>().blockageManager.Notify_Repaired(this.parent);
		}

		public void DoBreakdown()
		{
			this.blocked = true;
			this.parent.Map.GetComponent<MapComponent_Hygiene>().blockageManager.Notify_Blocked(this.parent);
		}

		/// <summary>
		/// Synced so that a god-mode blockage applies to every multiplayer client.
		/// </summary>
		[SyncMethod]
		public void bog()
        {
			DoBreakdown();
        }

		public override IEnumerable<Gizmo> CompGetGizmosExtra()
		{
			foreach (Gizmo gizmo in base.CompGetGizmosExtra())
			{
				yield return gizmo;
			}
			if (DebugSettings.godMode)
			{
				Command_Action command_Action = new Command_Action();
				command_Action.defaultLabel = "block";
				command_Action.defaultDesc = "";
				command_Action.action = this.bog;
				yield return command_Action;
			}
		}

		public override void PostSpawnSetup(bool respawningAfterLoad)
		{
			base.PostSpawnSetup(respawningAfterLoad);
			DubUtils.Hygiene(this.parent.Map).blockageManager.RegisterCompBlocked(this);
		}

		public override void PostDeSpawn(Map map)
		{
			// Uses the map argument, since the parent may already have left its map here.
			DubUtils.Hygiene(map).blockageManager.DeregisterCompBlocked(this);
			base.PostDeSpawn(map);
		}
	}
}
