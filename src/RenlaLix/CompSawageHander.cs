/*
 * Base comp for buildings that hold sewage. It keeps a buffer and a Blocked flag, both saved with
 * the game, and caches the parent's pipe, power, fuel and breakdown comps at spawn. In god mode a
 * gizmo fills the buffer to capacity through a synced method, so multiplayer clients stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Multiplayer.API;

namespace RenlaLix
{
	public class CompSewageHandler : ThingComp
	{
		public bool Blocked;

		public CompBreakdownable breakdownableComp;
		public CompRefuelable fuelComp;

		public CompPipe PipeComp;
		public CompPowerTrader powerComp;


		public float sewageBuffer;

		public CompProperties_SewageHandler Props => (CompProperties_SewageHandler) props;


		/// <summary>
		/// True only when the parent wants to be on and every comp it has allows it: power on, fuel
		/// present and not broken down.
		/// </summary>
		public virtual bool WorkingNow
		{
			get
			{
				if(parent.WantsToBeOn())
				{
					if ((this.powerComp == null || this.powerComp.PowerOn)
					    && (this.fuelComp == null || this.fuelComp.HasFuel)
					    && (this.breakdownableComp == null || !this.breakdownableComp.BrokenDown))
					{
						return true;
					}
				}
				return false;
			}
		}

		public override void PostExposeData()
		{
			base.PostExposeData();
			Scribe_Values.Look(ref Blocked, "Blocked");
			Scribe_Values.Look(ref sewageBuffer, "sewageBuffer");
		}

		[SyncMethod]
		public void philcollins()
		{
			sewageBuffer = Props.capacity;
		}

		public override IEnumerable<Gizmo> CompGetGizmosExtra()
		{
			if (DebugSettings.godMode)
			{
				yield return new Command_Action
				{
					defaultLabel = "Fill",
					defaultDesc = "Fill",
					action = philcollins
				};
			}
		}

		public override void PostSpawnSetup(bool respawningAfterLoad)
		{
			base.PostSpawnSetup(respawningAfterLoad);
			// Null when the parent has no pipe comp; subclasses check or rely on this.
			PipeComp = parent.GetComps<CompPipe>().FirstOrDefault();
			powerComp = parent.GetComp<CompPowerTrader>();
			breakdownableComp = parent.GetComp<CompBreakdownable>();
			fuelComp = parent.GetComp<CompRefuelable>();
		}
	}
	
	

	public class CompProperties_SewageHandler : CompProperties
	{
		public float capacity = 10000;
		public int priority;
	}
}
