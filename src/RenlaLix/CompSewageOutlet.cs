/*
 * Sewage outlet. Every 60 ticks, if it has a pipe comp, it dumps its whole rounded buffer onto the
 * nearest cell in front of it that can take sewage and holds at most three times the grid capacity
 * option. If no such cell exists it is marked Blocked. A dump also notifies the room of a terrain
 * change and spawns a sewage fleck at the facing cell. An outlet spawned without stuff, from a def
 * that uses stuff, is given steel.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Multiplayer.API;

namespace RenlaLix
{
	public class CompSewageOutlet : CompSewageHandler
	{

		public new CompProperties_SewageHandler Props => (CompProperties_SewageHandler) props;


		/// <summary>
		/// A 3-wide, 5-deep area beginning one cell beyond the outlet in the facing direction.
		/// Facing north from (10,10) it covers x 9–11, z 11–15; any rotation other than north,
		/// south or east is treated as west.
		/// </summary>
		public static CellRect GetDumpCellRect(IntVec3 Position, Rot4 Rotation)
		{
			if (Rotation == Rot4.North)
				return new CellRect(Position.x - 1, Position.z + 1, 3, 5);
			if (Rotation == Rot4.South)
				return new CellRect(Position.x - 1, Position.z - 5, 3, 5);
			if (Rotation == Rot4.East)
				return new CellRect(Position.x + 1, Position.z - 1, 5, 3);
			return new CellRect(Position.x - 5, Position.z - 1, 5, 3);
		}

		public override void PostSpawnSetup(bool respawningAfterLoad)
		{
			base.PostSpawnSetup(respawningAfterLoad);
			if (parent.Stuff == null && parent.def.MadeFromStuff)
			{
				parent.SetStuffDirect(ThingDefOf.Steel);
			}
		}

		public bool GetSewageDumpSpot(out IntVec3 spot)
		{
			spot = IntVec3.Invalid;
			var sewageDumpCells = GetDumpCellRect(parent.Position, parent.Rotation).Cells
				.Where(x => PipeComp.MapComp.CanHaveSewage(x) && PipeComp.MapComp.SewageGrid.ValueAt(x) <= ModOption.SewageGridCapacity.Val*3);
			foreach (var cell in sewageDumpCells)
			{
				// spot starts as Invalid, which lies far off the map, so the first candidate
				// always replaces it; on equal distance the earlier cell is kept.
				if (parent.Position.DistanceTo(cell) >= parent.Position.DistanceTo(spot))
				{
					continue;
				}
				spot = cell;
			}

			if (spot.IsValid)
			{
				return true;
			}

			return false;
		}

		[SyncMethod]
		public void godforce()
		{
			if (this.GetSewageDumpSpot(out var spot))
			{
				this.PipeComp.MapComp.SewageGrid.AddAt(spot, 25);
			}
		}

		public override IEnumerable<Gizmo> CompGetGizmosExtra()
		{
			if (DebugSettings.godMode)
			{
				yield return new Command_Action
				{
					defaultLabel = "forced sewage",
					defaultDesc = "forced sewage",
					action = godforce
				};
			}
		}

		public override void CompTick()
		{
			base.CompTick();
			if (PipeComp != null && parent.IsHashIntervalTick(60))
			{
				if (this.GetSewageDumpSpot(out var pos))
				{
					this.Blocked = false;
					if (sewageBuffer > 1)
					{
						// Rounds the buffer and removes that amount, so 12.4 dumps 12 and leaves
						// 0.4.
						var outPuke = Mathf.RoundToInt(sewageBuffer);
						sewageBuffer -= outPuke;
						this.PipeComp.MapComp.SewageGrid.AddAt(pos, outPuke);
						var room = this.parent.GetRoom(RegionType.Set_All);
						room?.Notify_TerrainChanged();
						var vect = (this.parent.Position + this.parent.Rotation.FacingCell).ToVector3Shifted();
						if (vect.ShouldSpawnMotesAt(parent.Map))
						{
							// Keeps the fleck's random rolls from changing the shared random
							// state.
							Rand.PushState();
							FleckCreationData dataStatic = FleckMaker.GetDataStatic(vect, parent.Map, DubDef.Mote_Sewage, 2);
							dataStatic.rotationRate = Rand.Range(-30f, 30f);
							dataStatic.velocityAngle = Rand.Range(0, 360);
							dataStatic.velocitySpeed = Rand.Range(0.1f, 0.2f);
							parent.Map.flecks.CreateFleck(dataStatic);
							Rand.PopState();
						}
					}
				}
				else
				{
					this.Blocked = true;
				}
			}
		}
	}
}
