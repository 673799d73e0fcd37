/*
 * Opens or closes a pipe through a flick switch. The flick signal sets the pipe's closed flag, the
 * pipe grid for that pipe's mode is rebuilt, and the cell's mesh is marked dirty so that
 * subclasses can redraw with a different graphic.
 */
using System.Text;
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
	public class Building_Valve : Building
	{
		public CompFlickable flickableComp;

		public CompPipe pipe;

		public override void SpawnSetup(Map map, bool respawningAfterLoad)
		{
			base.SpawnSetup(map, respawningAfterLoad);
			this.flickableComp = base.GetComp<CompFlickable>();
			this.pipe = base.GetComp<CompPipe>();
		}

		public override void ReceiveCompSignal(string signal)
		{
			if (signal == "FlickedOn")
			{
				this.pipe.closed = false;
			}
			if (signal == "FlickedOff")
			{
				this.pipe.closed = true;
			}
			// Runs on every signal received, whether or not it is a flick.
			this.Map.GetComponent<MapComponent_PipeGrid>().rebuildPipeGrid(this.pipe.mode, null);
			this.Map.mapDrawer.MapMeshDirty(this.Position, MapMeshFlag.Things);
		}

		public override string GetInspectString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(base.GetInspectString());
			stringBuilder.AppendLine();
			stringBuilder.Append("Valve: ");
			// Reports the switch state rather than reading pipe.closed.
			if (this.flickableComp.SwitchIsOn)
			{
				stringBuilder.Append("Open");
			}
			else
			{
				stringBuilder.Append("Closed");
			}
			return stringBuilder.ToString();
		}
	}
}
