/*
 * Septic tank comp and its drain gizmos. Each tick the tank is Blocked once its buffer reaches
 * capacity. While working it treats TreatedPerDay, scaled by a mod option and spread evenly across
 * the day's ticks. A slider sets the fill fraction above which the tank may be drained, a toggle
 * turns draining on or off, and both go through synced methods. On destruction the remaining
 * sewage is shared equally among the tank's occupied cells in the map's sewage grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RimWorld;
using UnityEngine;
using Verse;
using Multiplayer.API;

namespace RenlaLix
{
	[StaticConstructorOnStartup]
	public class Command_SetTargetDrainLevel : Command
	{
		public CompSepticTank refuelable;

		private List<CompSepticTank> refuelables;

		public override void ProcessInput(Event ev)
		{

			// Label for the slider; x is the whole-number percent.
			string TextGetter(int x)
			{
				return "SetTargetFuelLevel".Translate(x.ToStringCached());
			}
			base.ProcessInput(ev);
			if (this.refuelables == null)
			{
				this.refuelables = new List<CompSepticTank>();
			}
			if (!this.refuelables.Contains(this.refuelable))
			{
				this.refuelables.Add(this.refuelable);
			}

			// The slider runs 10–100 and starts at the current threshold; a chosen value such as
			// 35 is stored as 0.35 on every collected tank.
			Dialog_Slider window = new Dialog_Slider(new Func<int, string>(TextGetter), 10, 100, delegate(int value)
			{
				foreach (var refuelable in refuelables)
				{
						refuelable.SetPcntToEmpty(value/100f);
				}
			}, (int)(this.refuelable.PcntToEmpty*100f));
			Find.WindowStack.Add(window);
		}

		/// <summary>
		/// Gathers the tank of each other selected command merged into this one, so a single slider
		/// sets all selected tanks.
		/// </summary>
		public override bool InheritInteractionsFrom(Gizmo other)
		{
			if (this.refuelables == null)
			{
				this.refuelables = new List<CompSepticTank>();
			}
			this.refuelables.Add(((Command_SetTargetDrainLevel)other).refuelable);
			return false;
		}
	}

	public class CompProperties_SepticTank : CompProperties_SewageHandler
	{
		public float TreatedPerDay = 1500;
		public CompProperties_SepticTank()
		{
			this.compClass = typeof(CompSepticTank);
		}
	}
	
	public class CompSepticTank : CompSewageHandler
	{
		public float PcntToEmpty = 0.5f;
		public bool AllowDrain;
		public new CompProperties_SepticTank Props => (CompProperties_SepticTank) props;

		public float Pcnt => sewageBuffer / Props.capacity;

		public bool EmptyNow
		{
			get
			{
				// Reading the threshold raises it to at least 0.1. With a buffer of 6000, capacity
				// 10000 and threshold 0.5, the fill of 0.6 makes this true if draining is allowed.
				if (this.PcntToEmpty < 0.1f)
				{
					PcntToEmpty = 0.1f;
				}
				return this.AllowDrain && this.Pcnt > this.PcntToEmpty;
			}
		}

		public float TreatedPerDay => Props.TreatedPerDay * ModOption.SewageProcRate.Val;
		/// <summary>
		/// Per-tick amount: 1500 per day with a mod factor of 1 over 60000 ticks gives 0.025 a
		/// tick.
		/// </summary>
		public float TreatedTicksPerDay => this.TreatedPerDay /GenDate.TicksPerDay;
		
		public override void PostExposeData()
		{
			base.PostExposeData();
			Scribe_Values.Look(ref PcntToEmpty, "PcntToEmpty", 0.5f);
			Scribe_Values.Look(ref AllowDrain, "AllowDrain");

		}

		public override void CompTick()
		{
			base.CompTick();
			Blocked = sewageBuffer >= this.Props.capacity;
			if (WorkingNow)
			{
				// Clamped at zero so treatment never drives the buffer negative.
				sewageBuffer = Mathf.Max(0, sewageBuffer - TreatedTicksPerDay);
			}
		}

		public override void PostDestroy(DestroyMode mode, Map previousMap)
		{
			base.PostDestroy(mode, previousMap);
			// For example, 3000 left in a 2×2 tank gives 750 per cell. This needs PipeComp to be
			// set.
			var amtPer = sewageBuffer/ parent.OccupiedRect().Area;
			foreach (var cell in parent.OccupiedRect().Cells)
			{	
				PipeComp.MapComp.SewageGrid.AddAt(cell, amtPer);
			}
		}
		
		public override string CompInspectStringExtra()
		{
			// Minified tanks show only the base text.
			if (this.ParentHolder is MinifiedThing)
			{
				return base.CompInspectStringExtra();
			}
		
			var stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("SewageProcessing".Translate(this.TreatedPerDay, sewageBuffer.ToString("0.0"), Pcnt.ToStringPercent("0.0")));
			if(!this.AllowDrain)
			{
				stringBuilder.AppendLine("DoNotDrainTank".Translate());
			}
			else
			{
				stringBuilder.AppendLine("DrainSepticTankAt".Translate(this.PcntToEmpty.ToStringPercent("0.0")));
			}
			
			return stringBuilder.ToString().TrimEndNewlines();
		}

		[SyncMethod]
		public void SetPcntToEmpty(float bint)
		{
			this.PcntToEmpty = bint;
		}

		[SyncMethod]
		public void SetAllow(bool bint)
		{
			AllowDrain = bint;
		}

		public override IEnumerable<Gizmo> CompGetGizmosExtra()
		{
			foreach (var baseGizmo in base.CompGetGizmosExtra())
			{
				yield return baseGizmo;
			}

			yield return new Command_SetTargetDrainLevel
			{
				refuelable = this,
				defaultLabel = "DrainSepticTank".Translate(),
				defaultDesc = "DrainSepticTankDesc".Translate(),
				icon = CompRefuelable.SetTargetFuelLevelCommand
			};

			yield return new Command_Toggle
			{
				defaultLabel = "DoNotDrainTank".Translate(),
				defaultDesc = "DoNotDrainTank".Translate(),
				hotKey = KeyBindingDefOf.Command_ItemForbid,
				icon = AllowDrain ? TexCommand.ForbidOff : TexCommand.ForbidOn,
				isActive = () => !AllowDrain,
				toggleAction = () => { this.SetAllow(!AllowDrain); }
			};
		}
	}
}
