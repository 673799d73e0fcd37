/*
 * A sauna heater stays active for a steam window that UsedNow opens for 60 ticks. Every 60 ticks
 * it records whether its room's role is the sauna room and, while ShouldPushHeatNow holds, pushes
 * heatPerSecond into its cell. While the window is open it tries every 10 ticks to spawn a steam
 * fleck at a random room cell within 10 cells. A missing sauna room shows an inspect message and a
 * question-mark overlay. SteamyNow spawns one larger steam puff north of the heater.
 */
using System;
using RimWorld;
using UnityEngine;
using Verse;
using Multiplayer.API;

namespace RenlaLix
{
	public class CompProperties_SaunaHeater : CompProperties_HeatPusher
	{
		public CompProperties_SaunaHeater()
		{
			this.compClass = typeof(Comp_SaunaHeater);
		}

		public GraphicData effects;
	}


	public class Comp_SaunaHeater : ThingComp
	{
		/// <summary>
		/// Counts down once per tick to -1 and stays there; positive means steam is active.
		/// </summary>
		public int steamTicks;
		public ProperGlowerComp glower;
		
		/// <summary>
		/// Tick counter for steam flecks; it counts down only while steamTicks is positive and
		/// resets to 10 when it reaches zero.
		/// </summary>
		public int kirk =10;
		public bool saunaRoom= true;

		public CompProperties_SaunaHeater Props => (CompProperties_SaunaHeater)this.props;

		public CompRefuelable fuelComp;
		public CompPowerTrader powerComp;
		public CompBreakdownable breakdownableComp;

		public bool ShouldPushHeatNow
		{
			get
			{
				if (!this.parent.SpawnedOrAnyParentSpawned)
				{
					return false;
				}
				CompProperties_HeatPusher heatProps = this.Props;
				float ambientTemperature = this.parent.AmbientTemperature;
				// Both temperature bounds are exclusive, and each power, fuel and breakdown comp
				// is checked only if the parent has it.
				return ambientTemperature < heatProps.heatPushMaxTemperature
				       && ambientTemperature > heatProps.heatPushMinTemperature
				       && steamTicks > 0
				       && this.parent.WantsToBeOn()
				       && (powerComp == null || powerComp.PowerOn)
				       && (fuelComp == null || fuelComp.HasFuel)
				       && (breakdownableComp == null || !breakdownableComp.BrokenDown);
			}
		}
		
		public override void PostSpawnSetup(bool respawningAfterLoad)
		{
			base.PostSpawnSetup(respawningAfterLoad);
			glower = this.parent.GetComp<ProperGlowerComp>();
			fuelComp = this.parent.GetComp<CompRefuelable>();
			powerComp = this.parent.GetComp<CompPowerTrader>();
			breakdownableComp = this.parent.GetComp<CompBreakdownable>();

		}

		[TweakValue("Hygiene", 0, 1)]
		public static float steaming = 0.63f;

		public override string CompInspectStringExtra()
		{
			if(!this.saunaRoom)
				return "DBH.requiresSaunaRoom".Translate();
			
			return base.CompInspectStringExtra();
		}

		public override void PostDraw()
		{
			base.PostDraw();


			if(!this.saunaRoom)
				parent.Map.overlayDrawer.DrawOverlay(parent, OverlayTypes.QuestionMark);

			if (this.Props.effects != null)
			{



				// The effect graphic is drawn once for fuel and once for power, whichever of them
				// is available.
				if (steamTicks > 0)
				{
					if (fuelComp != null && fuelComp.HasFuel)
					{
						this.Props.effects.Graphic.Draw(this.parent.DrawPos, Rot4.North, this.parent, 0f);
					} 
					if (powerComp != null && powerComp.PowerOn)
					{
						this.Props.effects.Graphic.Draw(this.parent.DrawPos, Rot4.North, this.parent, 0f);
					} 
				}
			}
		}


		public override void CompTick()
		{
			if (this.parent.IsHashIntervalTick(60))
			{
				this.saunaRoom = this.parent.GetRoom(RegionType.Set_All).Role == DubDef.SaunaRoom;

				if (this.ShouldPushHeatNow)
				{
					GenTemperature.PushHeat(this.parent.PositionHeld, this.parent.MapHeld, (float) this.Props.heatPerSecond);
				}
			}
			if (steamTicks > -1)
			{
				steamTicks--;
			}

			// The tick when the window runs out, for example 60 ticks after UsedNow, refreshes the
			// glow once; the following tick steamTicks drops to -1.
			if (steamTicks == 0 && glower != null)
			{
				glower._UpdateLit(parent.Map);
			}

			if (steamTicks > 0)
			{
				kirk--;
				if (kirk != 0)
				{
					return;
				}
				kirk = 10;
				
				var result = parent.GetRoom(RegionType.Set_All).Cells.RandomElement();
				if (!result.IsValid || result.DistanceTo(parent.Position) > 10)
				{
					return;
				}

				var randomInRange = 1;
				Vector3 pos = result.ToVector3Shifted();
				// With randomInRange at 1 the fleck is jittered up to half a cell in x and z.
				pos += randomInRange * new Vector3(Rand.Value - 0.5f, 0, Rand.Value - 0.5f);
				// Altitude is raised to the meta-overlay layer so the steam draws above the room.
				pos.y = AltitudeLayer.MetaOverlays.AltitudeFor();
				if (pos.ShouldSpawnMotesAt(parent.Map))
				{
					FleckCreationData dataStatic = FleckMaker.GetDataStatic(pos, parent.Map, DubDef.Fleck_SteamRoom, Rand.Range(2f, 3f) * randomInRange);
					dataStatic.velocityAngle = (float)((Rand.Value < 0.5f) ? 90 : -90);
					dataStatic.velocitySpeed = 0.032f;
					parent.Map.flecks.CreateFleck(dataStatic);
				}
			}
		}

		

		public void SteamyNow()
		{
			var randomInRange = 2f;
			Vector3 pos = parent.Position.ToVector3Shifted();
			if (!pos.ShouldSpawnMotesAt(parent.Map)) return;
			// Offsets the puff 0.5 × 2 = 1 cell in +z and stops if that point leaves the map.
			pos += new Vector3(0, 0, 0.5f) * randomInRange;
			if (!pos.InBounds(parent.Map)) return;
			FleckCreationData dataStatic = FleckMaker.GetDataStatic(pos, parent.Map, DubDef.Mote_WashSteam, randomInRange);
			dataStatic.rotationRate = Rand.Range(-3f, 3f);
			dataStatic.velocityAngle = (float)((Rand.Value < 0.5f) ? 90 : -90);
			dataStatic.velocitySpeed = 0.12f;
			// Target size scales 4–5 by 2, giving 8–10.
			dataStatic.targetSize = Rand.Range(4f, 5f) * randomInRange;
			parent.Map.flecks.CreateFleck(dataStatic);
		}

		public void UsedNow()
		{
			this.glower?._UpdateLit(this.parent.Map);
			fuelComp?.Notify_UsedThisTick();
			this.steamTicks = 60;
		}
	}
}
