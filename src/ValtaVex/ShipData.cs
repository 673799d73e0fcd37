/*
 * Holds the state of one fleet ship (crew and cargo manifests, fuel tanks, a tick countdown and a
 * mission state) and moves it through its mission. TickVehickle dispatches on missionState on each
 * call; the timed phases subtract the fleet's timerSpeed from timer and advance Building →
 * Preparing → OnRoute → EntryPhase → Landing when it runs out, while Returning loops back to
 * Preparing. Random rolls at phase ends can set Destroyed instead. Landed and LaunchEnded take the
 * flyer at the end of a descent or an ascent and either destroy it or hand its contents on.
 * ExposeData saves and loads the record.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace ValtaVex
{
	public class ShipData : IExposable
    {
		
		/// <summary>
		/// Cleared whenever the ship configuration changes, so it only holds pawns for the current
		/// configuration.
		/// </summary>
		public List<Pawn> crewManifest = new List<Pawn>();
		public List<ThingManifest> cargoManifest = new List<ThingManifest>();
		public int shipID;
		/// <summary>
		/// Countdown in ticks for the current phase; the config messages treat 300000 as one month
		/// of prep time.
		/// </summary>
		public int timer = 300000;
		/// <summary>
		/// ExposeData saves only the current tank levels, not the two caps, so after loading the
		/// caps come back as these initial values.
		/// </summary>
		public float o2FuelTank = 760000;
		public float o2FuelTankCap = 760000;
		public float ch4FuelTank = 200000;
		public float ch4FuelTankCap = 200000;
		/// <summary>
		/// The constructor argument is only a capacity, so this list starts with zero elements.
		/// </summary>
		public List<bool> enginesFailures = new List<bool>(3);
		public missionStatus missionState = missionStatus.Preparing;
		public string shipName;
		public int launches = 0;
		public int LaunchDate;
		
		public ThingDef shipDef;
		
		public Fleet_ShipBuilding landedShipRef;
		public int countdown;
		public float battery;
		public float fuelo2;
		public float fueln2;
		public float o2;
		public float h20;

		/// <summary>
		/// While set, EntryPhaseTick skips its random destruction roll and moves the camera to the
		/// landing site; the landing action clears it.
		/// </summary>
		public bool startShip;
		public bool retired;

		public shipConfig ShipConfig;

		/// <summary>
		/// Only TickPrepare checks this, so it freezes the preparation countdown and no other
		/// phase.
		/// </summary>
		public bool paused;

		/// <summary>
		/// Fuel needed before launch: half of capacity, e.g. 100000 of a 200000 tank; the Fueling
		/// case compares against this.
		/// </summary>
		public virtual float LaunchLCH4
		{
			get
			{
				return this.ch4FuelTankCap/2;
			}
		}

		public virtual float LaunchLOX
		{
			get
			{
				return this.o2FuelTankCap/2;
			}
		}

		public float LCH4
		{
			get
			{
				return ch4FuelTank;
			}
			set
			{
				ch4FuelTank = value;
			}
		}

		/// <summary>
		/// Fill fraction, e.g. 50000 / 200000 = 0.25; with a zero cap, float division yields
		/// infinity or NaN rather than throwing.
		/// </summary>
		public float LCH4pc
		{
			get
			{
				return ch4FuelTank/ch4FuelTankCap;
			}
		}

		public float LO2
		{
			get
			{
				return o2FuelTank;
			}
			set
			{
				o2FuelTank = value;
			}
		}

		public float LO2pc
		{
			get
			{
				return o2FuelTank/o2FuelTankCap;
			}
		}

		/// <summary>
		/// Tank levels load as 0 when their keys are missing, while timer falls back to 300000 and
		/// missionState to Preparing.
		/// </summary>
		public void ExposeData()
        {
			Scribe_Collections.Look(ref this.enginesFailures, "enginesFailures", LookMode.Undefined, Array.Empty<object>());
			Scribe_Collections.Look<ThingManifest>(ref this.cargoManifest, "cargoManifest", LookMode.Undefined, Array.Empty<object>());
			// Crew pawns are saved where they are held (a map or the world pawns); this record keeps
			// references to them.
			Scribe_Collections.Look<Pawn>(ref this.crewManifest, "crewManifest", LookMode.Reference, Array.Empty<object>());
			Scribe_Values.Look<int>(ref this.shipID, "shipID", 0, false);
			Scribe_Values.Look<int>(ref this.timer, "timer", 300000, false);
			Scribe_Values.Look<float>(ref this.o2FuelTank, "o2FuelTank", 0f, false);
			Scribe_Values.Look<float>(ref this.ch4FuelTank, "ch4FuelTank", 0f, false);
			Scribe_Values.Look<bool>(ref this.startShip, "startShip", false, false);
			Scribe_Values.Look<missionStatus>(ref this.missionState, "missionState", missionStatus.Preparing, false);
			Scribe_Values.Look<bool>(ref this.paused, "paused", false, false);
			Scribe_Values.Look<shipConfig>(ref this.ShipConfig, "ShipConfig", shipConfig.Crew, false);
			Scribe_Defs.Look<ThingDef>(ref this.shipDef, "shipDef");
			Scribe_Values.Look<int>(ref this.LaunchDate, "LaunchDate", 0, false);
			Scribe_Values.Look<string>(ref this.shipName, "shipName", null, false);
			Scribe_Values.Look<int>(ref this.launches, "launches", 0, false);
			Scribe_References.Look<Fleet_ShipBuilding>(ref this.landedShipRef, "landedShipRef", false);
		}

		/// <summary>
		/// Switching to Cargo adds 300000 ticks to the timer, empties the crew and builds a new
		/// cargo manifest; if the ship is already Cargo, only the message is posted.
		/// </summary>
		public void setCargoConfig()
		{
			if (this.ShipConfig != shipConfig.Cargo)
			{
				this.ShipConfig = shipConfig.Cargo;
				timer += 300000;
				crewManifest.Clear();
				this.cargoManifest = MarsShipUtil.GenerateCargoManifest().ToList<ThingManifest>();
				Messages.Message(this.shipName + " config changed to Cargo - 1 Month added to prep time", MessageTypeDefOf.PositiveEvent, true);
				return;
			}
			Messages.Message(this.shipName + " config kept as Cargo - prep time unchanged", MessageTypeDefOf.PositiveEvent, true);
		}

		/// <summary>
		/// The crew list is cleared before MarsShipUtil.GenerateCrew runs on this record; if the
		/// ship is already Crew, only the message is posted and the timer is left alone.
		/// </summary>
		public void setCrewConfig()
		{
			if (this.ShipConfig != shipConfig.Crew)
			{
				this.ShipConfig = shipConfig.Crew;
				timer += 300000;
				crewManifest.Clear();
				this.cargoManifest = MarsShipUtil.GenerateCargoManifest().ToList<ThingManifest>();
				MarsShipUtil.GenerateCrew(this);
				Messages.Message(this.shipName + " config changed to Crew - 1 Month added to prep time", MessageTypeDefOf.PositiveEvent, true);
				return;
			}
			Messages.Message(this.shipName + " config kept as Crew - prep time unchanged", MessageTypeDefOf.PositiveEvent, true);
		}

		/// <summary>
		/// Drops everything held near pos and sets RotProgress to 1 on any dropped pawn with a
		/// CompRottable. Only then does the explosion go off, so the dropped things are on the map
		/// when it hits. Whatever could not be dropped is then cleared from the container before
		/// the lander itself is removed.
		/// </summary>
		public void DestroyShip(IThingHolder lander, IntVec3 pos, Map map)
		{
			this.missionState = missionStatus.Destroyed;
			

			lander.GetDirectlyHeldThings().TryDropAll(pos,map,ThingPlaceMode.Near,delegate(Thing thing, int i)
			{
				
				Pawn pawn;
				if ((pawn = (thing as Pawn)) != null)
				{
					CompRottable comp = pawn.GetComp<CompRottable>();
					if (comp != null)
					{
						comp.RotProgress = 1f;
					}
				}
			}, null, false);
			ExplosionUtils.GoBoom(pos, map);
			
			lander.GetDirectlyHeldThings().ClearAndDestroyContentsOrPassToWorld(DestroyMode.Vanish);
			((Thing)lander).Destroy(DestroyMode.Vanish);
		}

		/// <summary>
		/// Returns false and destroys the lander on a crash, true once a Fleet_ShipBuilding has
		/// taken its place. The footprint is tested at the default rotation and the collision test
		/// runs first, so an overfast ship that also hits something is reported as a collision. In
		/// god mode the speed check is skipped; otherwise a velocity magnitude above 0.35 or a
		/// fallrate below -3 (e.g. -3.5) counts as overspeed.
		/// </summary>
		public bool Landed(Fleet_ShipFlyer lander, IntVec3 pos, Vector3 velocity, float fallrate)
		{
			Map map = lander.Map;
			CellRect occupiedRect = GenAdj.OccupiedRect(pos, default(Rot4), this.shipDef.size);
			if (occupiedRect.Cells.ToList<IntVec3>().Any((IntVec3 x) => MarsShipUtil.ShipCollision(x, map)))
			{
				this.DestroyShip(lander, pos, map);
				ShipEventDef shipEventDef = ShipEventDef.Named("DescentFailureCollision");
				Find.LetterStack.ReceiveLetter(shipEventDef.label, string.Format(shipEventDef.letterText, this.shipName), LetterDefOf.NegativeEvent, new LookTargets(pos, map), null, null, null, null);
				return false;
			}
			if (!DebugSettings.godMode && (velocity.magnitude > 0.35f || fallrate < -3f))
			{
				this.DestroyShip(lander, pos, map);
				ShipEventDef shipEventDef = ShipEventDef.Named("DescentFailureOverspeed");
				Find.LetterStack.ReceiveLetter(shipEventDef.label, string.Format(shipEventDef.letterText, this.shipName), LetterDefOf.NegativeEvent, new LookTargets(pos, map), null, null, null, null);
				return false;
			}
			this.missionState = missionStatus.Landed;
			Thing thing;
			Fleet_ShipBuilding fleet_ShipBuilding = ThingMaker.MakeThing(this.shipDef, null) as Fleet_ShipBuilding;
			fleet_ShipBuilding.SetFaction(Faction.OfPlayer, null);
			fleet_ShipBuilding.shipID = this.shipID;
			// batt is only touched after setComps has run on the new building.
			fleet_ShipBuilding.setComps();
			fleet_ShipBuilding.batt.AddEnergy(9999f);
			this.landedShipRef = fleet_ShipBuilding;
			// The building is placed before the lander's contents are moved into it, and the
			// lander is removed only after that transfer.
			GenPlace.TryPlaceThing(fleet_ShipBuilding, pos, map, ThingPlaceMode.Direct, out thing, null, null, default(Rot4));

			lander.GetDirectlyHeldThings().TryTransferAllToContainer(fleet_ShipBuilding.GetDirectlyHeldThings(), true);
			lander.Destroy(DestroyMode.Vanish);
			// Pausing the game here lets the player see the landing as it happens.
			Find.TickManager.CurTimeSpeed = TimeSpeed.Paused;

			
			ShipEventDef shipEventDef2 = ShipEventDef.Named("Landed");
			Find.LetterStack.ReceiveLetter(shipEventDef2.label, string.Format(shipEventDef2.letterText, this.shipName, ScenPart_Planet.GamePlanet.label), LetterDefOf.PositiveEvent, new TargetInfo(fleet_ShipBuilding), null, null, null, null);
			return true;
		}

		/// <summary>
		/// About a 1% roll (Rand.Value above 0.99) kills every pawn aboard and sets Destroyed.
		/// Otherwise each pawn is counted as launched, leaves the map, and the ship turns to
		/// Returning. In both branches the remaining contents are cleared and the flyer is
		/// destroyed.
		/// </summary>
		public void LaunchEnded(Fleet_ShipFlyer ship)
		{
			if (Rand.Value > 0.99f)
			{
				ShipEventDef shipEventDef = ShipEventDef.Named("LaunchFailure1");
				Find.LetterStack.ReceiveLetter(shipEventDef.label, string.Format(shipEventDef.letterText, this.shipName), LetterDefOf.NegativeEvent, null, null, null, null, null);
				this.missionState = missionStatus.Destroyed;
				foreach (Thing thing in ship.GetDirectlyHeldThings())
				{
					Pawn pawn;
					if ((pawn = (thing as Pawn)) != null)
					{
						pawn.health.SetDead();
					}
				}
			}
			else
			{
				// Walks a copied list, so the loop does not enumerate the container while pawns
				// are leaving it.
				foreach (Pawn pawn2 in ship.GetDirectlyHeldThings().OfType<Pawn>().ToList<Pawn>())
				{
					Find.StoryWatcher.statsRecord.colonistsLaunched++;
					pawn2.ExitMap(false, Rot4.Invalid);
				}
				this.missionState = missionStatus.Returning;
				ShipEventDef shipEventDef2 = ShipEventDef.Named("LaunchSuccess");
				Find.LetterStack.ReceiveLetter(shipEventDef2.label, string.Format(shipEventDef2.letterText, this.shipName, "Earth"), LetterDefOf.PositiveEvent, null, null, null, null, null);
			}
			ship.GetDirectlyHeldThings().ClearAndDestroyContentsOrPassToWorld(DestroyMode.Vanish);
			ship.Destroy(DestroyMode.Vanish);
		}

		/// <summary>
		/// Does nothing beyond a warning if the lander has no shipref or the manifest is null or
		/// empty. The follow-up loop runs over every pawn the container now holds, including any
		/// that were already there. Each is set to the player faction and given an EVA suit if
		/// SuitedUp reports false.
		/// </summary>
		public void LoadCrewForLanding(Fleet_ShipLander ship)
		{
			if (ship.shipref == null)
			{
				Log.Warning("null shipref");
				return;
			}
			if (this.crewManifest.NullOrEmpty<Pawn>())
			{
				Log.Warning("NullOrEmpty crewManifest");
				return;
			}
			ship.innerContainer.TryAddRangeOrTransfer(this.crewManifest, true, false);
			
			foreach (Pawn pawn in ship.GetDirectlyHeldThings().OfType<Pawn>().ToList())
			{
				pawn.SetFaction(Faction.OfPlayer, null);
				if (!pawn.SuitedUp())
				{
					Log.Warning("Pawn missing evasuit - fixing");
					Apparel apparel = ThingMaker.MakeThing(DubDef.Apparel_EVAsuit, null) as Apparel;
					pawn.apparel.Wear(apparel, false, false);
				}
			}
		}

		/// <summary>
		/// Looked up from the world on each access rather than cached.
		/// </summary>
		public WorldComp_Fleet Fleet
		{
			get
			{
				return Find.World.GetComponent<WorldComp_Fleet>();
			}
		}

		/// <summary>
		/// Arrival has about a 2% chance (above 0.98) of killing every manifest pawn and ending as
		/// Destroyed. Otherwise a Crew ship gets new crew, cargo is regenerated and the ship
		/// returns to Preparing with a 300000-tick timer. The Reentry letter is sent only when
		/// ShipEventDef.Named returns a def.
		/// </summary>
		public void ReturningTick()
		{
			this.timer -= Fleet.timerSpeed;
			if (this.timer <= 0)
			{
				if (Rand.Value > 0.98f)
				{
					ShipEventDef shipEventDef = ShipEventDef.AllOf(missionStatus.ReEntryPhase,true).RandomElement<ShipEventDef>();
					Find.LetterStack.ReceiveLetter(shipEventDef.label, string.Format(shipEventDef.letterText), LetterDefOf.Death, null, null, null, null, null);
					foreach (Pawn pawn in this.crewManifest)
					{
						pawn.health.SetDead();
					}
					this.missionState = missionStatus.Destroyed;
					return;
				}
				if (this.ShipConfig == shipConfig.Crew)
				{
					MarsShipUtil.GenerateCrew(this);
				}
				this.cargoManifest = MarsShipUtil.GenerateCargoManifest().ToList<ThingManifest>();
				this.missionState = missionStatus.Preparing;
				this.timer = 300000;
				ShipEventDef shipEventDef2 = ShipEventDef.Named("Reentry");
				if (shipEventDef2 != null)
				{
					Find.LetterStack.ReceiveLetter(shipEventDef2.label, string.Format(shipEventDef2.letterText), LetterDefOf.PositiveEvent, null, null, null, null, null);
				}
			}
		}

		/// <summary>
		/// After the timer expires, nothing happens while any fleet ship is Landing; the timer
		/// stays at or below zero, so the check repeats on each call until the way is clear. That
		/// keeps this ship from landing while another is still coming down.
		/// </summary>
		public void EntryPhaseTick()
		{
			this.timer -= Fleet.timerSpeed;
			if (this.timer <= 0)
			{
				if (!Fleet.Ships.Any((ShipData x) => x.missionState == missionStatus.Landing))
				{
					if (Rand.Value > 0.99f && !startShip)
					{
						ShipEventDef shipEventDef = ShipEventDef.AllOf(missionStatus.EntryPhase, true).RandomElement<ShipEventDef>();
						Find.LetterStack.ReceiveLetter(shipEventDef.label, string.Format(shipEventDef.letterText), LetterDefOf.Death, null, null, null, null, null);
						this.missionState = missionStatus.Destroyed;
						return;
					}
					Map targetMap = Find.AnyPlayerHomeMap;
					IntVec3 landingSite = MarsShipUtil.FindLandingZone(shipDef,targetMap, false);
					// The delegate captures the landingSite variable rather than its value, so
					// setting it to the map centre below also changes where a manual "Fly" lands.
					Action act = delegate
					{
						if (startShip)
						{
							Find.CameraDriver.JumpToCurrentMapLoc(landingSite);
						}
						Fleet_ShipLander fleet_ShipLander = (Fleet_ShipLander)GenSpawn.Spawn(DubDef.ShipLand, landingSite, targetMap,WipeMode.Vanish);
						fleet_ShipLander.InitLander(this, 100f, 5f);
						this.startShip = false;
						this.missionState = missionStatus.Landing;
						this.LoadCrewForLanding(fleet_ShipLander);
						MarsShipUtil.GenerateCargoFromManifest(fleet_ShipLander, cargoManifest);
					};

					if(landingSite.IsValid)
					{
						act();
					}
					else
                    {
						landingSite = targetMap.Center;
						Find.WindowStack.Add(new Dialog_MessageBox("Computer guidance is unable to find a landing site, do you want to go manual?", "Fly", act, "Abort", delegate
						{
							// Abort keeps the ship in EntryPhase and gives it 15000 ticks before
							// it tries again.
							this.missionState = missionStatus.EntryPhase;
							this.timer = 15000;
							Find.LetterStack.ReceiveLetter(DubDef.EntryAbort.label, string.Format(DubDef.EntryAbort.letterText), LetterDefOf.NegativeEvent, null, null, null, null, null);
						}, null, false, null, null, WindowLayer.Dialog));
					}
					
				}
			}
		}

		/// <summary>
		/// When the countdown ends, about a 1% roll destroys the ship; otherwise it goes OnRoute.
		/// Either way timer is set to 900000, which is the travel time OnRoute counts down.
		/// </summary>
		public void TickPrepare()
		{
			if (this.paused)
			{
				return;
			}
			this.timer -= Fleet.timerSpeed;
			if (this.timer <= 0)
			{
				if (Rand.Value > 0.99f)
				{
					ShipEventDef shipEventDef = (from x in ShipEventDef.AllOf(missionStatus.Launching,true)
					select x).RandomElement<ShipEventDef>();
					Find.LetterStack.ReceiveLetter(shipEventDef.label, string.Format(shipEventDef.letterText), LetterDefOf.Death, null, null, null, null, null);
					this.missionState = missionStatus.Destroyed;
				}
				else
				{
					ShipEventDef shipEventDef = ShipEventDef.Named("LaunchSuccess");
					this.missionState = missionStatus.OnRoute;
					
					Find.LetterStack.ReceiveLetter(shipEventDef.label, string.Format(shipEventDef.letterText, this.shipName, ScenPart_Planet.GamePlanet.label), LetterDefOf.PositiveEvent, null, null, null, null, null);
				}
				this.timer = 900000;
			}
		}

		/// <summary>
		/// States with no case here (GoForLaunch, Landed, Destroyed and any others) do nothing on a
		/// tick. Landing and Launching only keep the game at normal speed, and Fueling does not use
		/// the timer.
		/// </summary>
		public void TickVehickle()
		{
			switch (this.missionState)
			{
				case missionStatus.Building:
					this.timer -= Fleet.timerSpeed;
					if (this.timer <= 0)
					{
						Find.LetterStack.ReceiveLetter("Construction Complete", "Construction of the " + shipName + " is complete", LetterDefOf.PositiveEvent, null, null, null, null, null);
						missionState = missionStatus.Preparing;
						this.timer = 300000;
					}
					break;
				case missionStatus.Preparing:
					TickPrepare();
					break;
				case missionStatus.OnRoute:
					this.timer -= Fleet.timerSpeed;
					if (this.timer <= 0)
					{
						Find.LetterStack.ReceiveLetter(DubDef.EntryPhase.label, string.Format(DubDef.EntryPhase.letterText, this.shipName), LetterDefOf.PositiveEvent, null, null, null, null, null);
						// The entry phase lasts 7500 ticks before EntryPhaseTick tries to land.
						this.timer = 7500;
						this.missionState = missionStatus.EntryPhase;
					}
					break;
				case missionStatus.EntryPhase:
					this.EntryPhaseTick();
					break;
				case missionStatus.Landing:
					Find.TickManager.slower.SignalForceNormalSpeed();
					break;
				case missionStatus.Fueling:
					// Both tanks must reach half capacity, e.g. 100000 of 200000 CH4 and 380000 of
					// 760000 O2.
					if (ch4FuelTank >= LaunchLCH4 && o2FuelTank >= LaunchLOX)
                    {
						this.missionState = missionStatus.GoForLaunch;
					}
					break;
				case missionStatus.Launching:
					Find.TickManager.slower.SignalForceNormalSpeed();
					break;
				case missionStatus.Returning:
					this.ReturningTick();
					break;
			}
		}
	}
}
