/*
 * Handles a landed ship on a map and runs its ground-side mission states. The ship's lasting data
 * is a ShipData record that SpawnSetup fetches by shipID from WorldComp_Fleet. This building only
 * caches its own comps through setComps, which must run before any property, tick or gizmo touches
 * them. Gizmos move ShipData.missionState between Landed, Fueling and Launching. Tick siphons gas
 * while fueling and counts down ignition while launching. When the countdown ends,
 * CountdownComplete records a manifest, hands the contents to a newly spawned launcher and removes
 * this building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenlaLix;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace ValtaVex
{
    public class Fleet_ShipBuilding : Building
    {
        /// <summary>
        /// Key into WorldComp_Fleet; SpawnSetup uses it to fetch ShipData, and it is one of only
        /// two fields written by ExposeData.
        /// </summary>
        public int shipID;
        /// <summary>
        /// Launch countdown in ticks, decremented once per tick while Launching; 7.771 seconds at
        /// 60 ticks per second rounds to 466 ticks. InitiateCountdown and AbortCountdown both reset
        /// it to this value.
        /// </summary>
        public int ignitionSequence = GenTicks.SecondsToTicks(7.771f);
        /// <summary>
        /// Set to true on spawn for player-owned ships; other factions keep false.
        /// </summary>
        protected bool contentsKnown = false;
        /// <summary>
        /// Not saved; it is assigned from WorldComp_Fleet in SpawnSetup, so members that read it
        /// need the ship to have spawned first.
        /// </summary>
        public ShipData ShipData;
        /// <summary>
        /// Created in the constructor and set to null in DeSpawn; Tick reaches it only through a
        /// null-conditional call.
        /// </summary>
        public ShipGraphics graphics;

        /// <summary>
        /// Comp references cached by setComps; none are saved, so they stay null until it runs.
        /// </summary>
        public CompWaterStorage h20Tank;
        public IntVec3 landingSite;
        public int landingSiteMap;
        public CompStorageTank n2Tank;
        public CompStorageTank o2AirTank;
        public CompPipe waterPipe;
        public CompPipe gasPipe;
        public CompPowerBattery batt;
        public CompTransporter cargo;

        public WorldComp_Fleet Fleet;
        public Fleet_ShipBuilding()
        {
            graphics = new ShipGraphics(this);
        }

        public override string Label => ShipData.shipName;

        /// <summary>
        /// True whenever the transporter container holds anything, pawns included; CanOpen uses the
        /// same test to show the cargo-drop gizmo.
        /// </summary>
        public bool HasAnyContents => cargo.innerContainer.Count > 0;

        public int gasGridID => gasPipe.GridID;

        public bool CanOpen => HasAnyContents;

        /// <summary>
        /// Gas amounts and fill fractions are read by compound index, 2 from n2Tank and 0 from
        /// o2AirTank; InitiateCountdown compares the fractions against 0.5.
        /// </summary>
        public float N2 => n2Tank.Gas(2);

        public float N2pc => n2Tank.percent(2);

        public float O2 => o2AirTank.Gas(0);

        public float O2pc => o2AirTank.percent(0);

        public float H2O => h20Tank.WaterStorage;

        public float H2Opc => h20Tank.CapPercent;

        /// <summary>
        /// Crew and cargo share this one transporter container; CountdownComplete reads it and then
        /// empties it into the launcher.
        /// </summary>
        public ThingOwner GetDirectlyHeldThings()
        {
            return cargo.innerContainer;
        }

        public override void Draw()
        {
            graphics.Draw();
        }

        public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            base.DeSpawn(mode);
            // Tick calls graphics only through ?. so ticks after despawn skip it.
            graphics = null;
        }

        /// <summary>
        /// Caches comps from the building's def and is called from PostMake, SpawnSetup and after
        /// loading. Pipes are picked by mode: the first water pipe and the first gas pipe, and
        /// either stays null if the def has none.
        /// </summary>
        public void setComps()
        {
            cargo = GetComp<CompTransporter>();
            cargo.massCapacityOverride = -1f;
            waterPipe = GetComps<CompPipe>().FirstOrDefault(p => p.mode == PipeType.Water);
            gasPipe = GetComps<CompPipe>().FirstOrDefault(p => p.mode == PipeType.Gas);
            n2Tank = GetComp<CompStorageTank>();
            o2AirTank = GetComp<CompStorageTank>();
            h20Tank = GetComp<CompWaterStorage>();
            batt = GetComp<CompPowerBattery>();
            Fleet = Find.World.GetComponent<WorldComp_Fleet>();
        }

        /// <summary>
        /// Only shipID and landingSite are written. The comps are rebuilt by setComps at
        /// PostLoadInit, and ShipData is taken from WorldComp_Fleet in SpawnSetup.
        /// </summary>
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref shipID, "shipID");
            Scribe_Values.Look(ref landingSite, "landingSite", new IntVec3());
            if (Scribe.mode == LoadSaveMode.PostLoadInit)
            {
                setComps();
            }
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);


            if (Faction != null && Faction.IsPlayer) contentsKnown = true;
            setComps();
            // ShipData is looked up here rather than loaded, so this building and other holders of
            // the record share the same object.
            ShipData = WorldComp_Fleet.GetShip(shipID);
        }

        public override void PostMake()
        {
            base.PostMake();
            // setComps runs first so the comps are cached. The new ship then gets 8000 energy
            // added to its battery and a full water tank.
            setComps();
            GetComp<CompPowerBattery>().AddEnergy(8000f);
            GetComp<CompWaterStorage>().FillTank();
        }


        public override void Tick()
        {
            base.Tick();

            graphics?.Tick();


            // While Fueling, every 60 ticks and only if not broken down, gas is pulled from the
            // gas pipe's grid into the ShipData fuel tanks. Compound 5 goes toward ch4FuelTank and
            // compound 0 toward o2FuelTank, each with its tank capacity passed along.
            if (ShipData.missionState == missionStatus.Fueling && this.IsHashIntervalTick(60) &&
                !this.IsBrokenDown())
            {
                SiphonWokers.PullGas(gasPipe, 5, ref ShipData.ch4FuelTank, ShipData.ch4FuelTankCap, gasGridID, Map, 150);
                SiphonWokers.PullGas(gasPipe, 0, ref ShipData.o2FuelTank, ShipData.o2FuelTankCap, gasGridID, Map, 300);
            }

            // While Launching, each tick decrements the countdown, and every 15 ticks exhaust
            // effects appear two cells below the ship on the z axis.
            if (ShipData.missionState == missionStatus.Launching)
            {
                if (this.IsHashIntervalTick(15))
                {
                    var c = Position.ToVector3ShiftedWithAltitude(AltitudeLayer.MetaOverlays) +
                            new Vector3(0, 0, -2);
                    Fleet_ShipFlyer.ThrowStone(c, Map, 0.5f);
                    Fleet_ShipFlyer.ThrowFireGlow(c.ToIntVec3(), Map, 2);
                }

                ignitionSequence--;
                // The equality test fires once; CountdownComplete destroys this building, so no
                // further ticks follow.
                if (ignitionSequence == 0)
                {
                    CountdownComplete();
                }
            }
        }


        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            // Pawns inside are downed only when the ship is killed; deconstructing leaves them
            // unharmed. Either way the contents are then dropped beside the ship, and the ship is lost.
            if (mode == DestroyMode.KillFinalize || mode == DestroyMode.Deconstruct)
                ShipData.missionState = missionStatus.Destroyed;
            // Contents are dropped only on KillFinalize or Deconstruct. For other modes, such as
            // Vanish, they are still inside the container when ClearAndDestroyContents runs below.
            if (cargo.innerContainer.Count > 0)
                if (mode == DestroyMode.KillFinalize || mode == DestroyMode.Deconstruct)
                {
                    if (mode != DestroyMode.Deconstruct)
                    {
                        // Pawns are gathered first so the container is not enumerated while their
                        // health is changed.
                        var list = new List<Pawn>();
                        foreach (var thing in cargo.innerContainer)
                        {
                            var t = thing as Pawn;
                            if (t != null) list.Add(t);
                        }

                        foreach (var p in list)
                        {
                            HealthUtility.DamageUntilDowned(p);
                        }
                    }
                    cargo.innerContainer.TryDropAll(Position, Map, ThingPlaceMode.Near);
                }

            // Whatever is still held is destroyed before the building itself, either all contents
            // for other modes or anything TryDropAll could not place.
            cargo.innerContainer.ClearAndDestroyContents();

            base.Destroy(mode);
        }

        public override IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn)
        {
            // Entering is offered only while fewer than 6 pawns are aboard; at 6 or more no option
            // is returned.
            if (cargo.innerContainer.OfType<Pawn>().Count() < 6)
            {
                if (!selPawn.CanReach(this, PathEndMode.Touch, Danger.Deadly))
                {
                    // With a null action, the option shows the reason but does nothing when
                    // clicked.
                    var failer = new FloatMenuOption("CannotUseNoPath".Translate(), null);
                    yield return failer;
                }
                else
                {
                    var opt = new FloatMenuOption("Enter ILAV", delegate
                    {
                        // The job def is looked up by name when the option is clicked, not when
                        // the menu is built.
                        var job = new Job(DefDatabase<JobDef>.GetNamed("enterShip"), this);
                        selPawn.jobs.TryTakeOrderedJob(job);
                    });

                    yield return opt;
                }
            }
        }


        /// <summary>
        /// Restores the full countdown and returns the ship to Landed, so Tick neither counts down
        /// nor fuels until a gizmo changes the state again.
        /// </summary>
        public void AbortCountdown()
        {
            ignitionSequence = GenTicks.SecondsToTicks(7.771f);
            ShipData.missionState = missionStatus.Landed;
        }

        public void InitiateCountdown()
        {
            // Checks run in order, and the first failure posts a rejection message and returns
            // with the state unchanged. Fuel is compared to ShipData.LaunchLOX and LaunchLCH4, the
            // water and gas tanks to a 0.5 fraction, and the battery to 0.95. For example, a
            // battery at 0.94 blocks launch even when every tank is full.
            if (ShipData.o2FuelTank < ShipData.LaunchLOX)
            {
                Messages.Message("LO2 below 50% required for launch", this, MessageTypeDefOf.RejectInput);
                return;
            }

            if (ShipData.ch4FuelTank < ShipData.LaunchLCH4)
            {
                Messages.Message("LCH4 below 50% required for launch", this, MessageTypeDefOf.RejectInput);
                return;
            }

            if (H2Opc < 0.5f)
            {
                Messages.Message("H2O below 50% required for launch", this, MessageTypeDefOf.RejectInput);
                return;
            }

            if (O2pc < 0.5f)
            {
                Messages.Message("O2 below 50% required for launch", this, MessageTypeDefOf.RejectInput);
                return;
            }

            if (N2pc < 0.5f)
            {
                Messages.Message("N2 below 50% required for launch", this, MessageTypeDefOf.RejectInput);
                return;
            }

            if (batt.StoredEnergyPct < 0.95f)
            {
                Messages.Message("Battery below 95% required for launch", this, MessageTypeDefOf.RejectInput);
                return;
            }

            // Restarting the countdown here gives a launch after an abort the full ignition time
            // again.
            ignitionSequence = GenTicks.SecondsToTicks(7.771f);
            ShipData.missionState = missionStatus.Launching;
            SoundDef.Named("RocketIn").PlayOneShot(new TargetInfo(Position, Map));
        }

        /// <summary>
        /// The manifest is built before the transfer below, because the transfer empties the
        /// container being read. Pawns are kept by reference; other things are reduced to def,
        /// stack count and stuff.
        /// </summary>
        public void CountdownComplete()
        {
            cargo.TryRemoveLord(Map);
            ShipData.crewManifest = new List<Pawn>();
            ShipData.cargoManifest = new List<ThingManifest>();
            foreach (Thing t in GetDirectlyHeldThings())
            {
                if (t is Pawn p)
                {
                    ShipData.crewManifest.Add(p);
                }
                else
                {
                    var manifest = new ThingManifest();
                    manifest.thing = t.def;
                    manifest.count = t.stackCount;
                    manifest.stuff = t.Stuff;
                    ShipData.cargoManifest.Add(manifest);
                }
            }

            // The launcher spawns on the same cell and takes over the ShipData reference, and the
            // shared record's timer is set to 900000.
            var s = (Fleet_ShipLauncher)GenSpawn.Spawn(ThingDef.Named("ShipLaunch"), Position, Map);
            s.shipref = ShipData;
            ShipData.timer = 900000;

            // Moves the held things into the launcher's container. Destroy below then uses the
            // default Vanish mode, so missionState is not set to Destroyed and only leftovers are
            // destroyed.
            s.GetDirectlyHeldThings()
                .TryAddRangeOrTransfer(GetDirectlyHeldThings());

            cargo.CleanUpLoadingVars(Map);
            Destroy();
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (Gizmo c in base.GetGizmos())
                yield return c;


            // The ship gizmo appears only when exactly one thing is selected.
            if (Find.Selector.NumSelected == 1)
                yield return new ShipGizmo { ship = this };

            if (CanOpen)
            {
                var command_Action2 = new Command_Action();
                command_Action2.defaultDesc = "Drop cargo from the ship";
                command_Action2.action = delegate { Find.WindowStack.Add(new Dialog_PickCargoToExtract(cargo)); };
                command_Action2.defaultLabel = "Drop cargo";
                yield return command_Action2;
            }

            // God-mode shortcut that fills the air, water and battery stores, but not the ShipData
            // fuel tanks.
            if (DebugSettings.godMode)
            {
                var command_Action3 = new Command_Action();
                command_Action3.defaultDesc = "Fill tanks";
                command_Action3.action = delegate
                {
                    o2AirTank.compound[0] = o2AirTank.cap(0);
                    n2Tank.compound[2] = o2AirTank.cap(2);
                    h20Tank.WaterStorage = h20Tank.Props.WaterStorageCap;
                    batt.AddEnergy(9999f);
                };
                command_Action3.defaultLabel = "Fill tanks";

                yield return command_Action3;
            }

            // Launch controls exist only in colony mission mode. Launch shows in every state
            // except Launching, including Fueling. Starting the countdown from Fueling switches
            // the state to Launching, which stops siphoning in Tick.
            if (Fleet.MissionMode == missionMode.Colony)
            {
                if (ShipData.missionState == missionStatus.Launching)
                {
                    var command_Action = new Command_Action();
                    command_Action.defaultDesc = ((string)"Abort Launch");
                    command_Action.action = AbortCountdown;
                    command_Action.defaultLabel = "Abort";
                    command_Action.icon = ContentFinder<Texture2D>.Get("UI/Commands/LaunchShip");
                    command_Action.activateSound = SoundDefOf.Click;
                    yield return command_Action;
                }
                else
                {
                    var command_Action3 = new Command_Action();
                    command_Action3.defaultDesc = ((string)"LaunchAscent".Translate());
                    command_Action3.action = InitiateCountdown;
                    command_Action3.defaultLabel = "Launch";
                    command_Action3.icon = ContentFinder<Texture2D>.Get("UI/Commands/LaunchShip");
                    command_Action3.activateSound = SoundDefOf.Click;

                    yield return command_Action3;
                }

                // Fueling toggles only between Landed and Fueling. Tick reads the state every
                // tick, so a change takes effect at the next 60-tick interval.
                if (ShipData.missionState == missionStatus.Landed)
                {
                    var command_Action3 = new Command_Action();
                    command_Action3.defaultDesc =
                        "Begin siphoning fuel from storage tanks into the ships internal tanks";
                    command_Action3.action = delegate { ShipData.missionState = missionStatus.Fueling; };
                    command_Action3.defaultLabel = "Begin Fueling";
                    command_Action3.icon = ContentFinder<Texture2D>.Get("UI/fueling");
                    command_Action3.activateSound = SoundDefOf.Click;

                    yield return command_Action3;
                }

                if (ShipData.missionState == missionStatus.Fueling)
                {
                    var command_Action3 = new Command_Action();
                    command_Action3.defaultDesc = "Stop siphoning fuel from storage tanks";
                    command_Action3.action = delegate { ShipData.missionState = missionStatus.Landed; };
                    command_Action3.defaultLabel = "Stop Fueling";
                    command_Action3.icon = ContentFinder<Texture2D>.Get("UI/fuelingX");
                    command_Action3.activateSound = SoundDefOf.Click;

                    yield return command_Action3;
                }
            }
        }
    }
}
