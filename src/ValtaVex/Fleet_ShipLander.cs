/*
 * Simulates a ship's descent onto a map and draws its landing aids. Each tick smooths the pilot
 * offset into a clamped horizontal velocity and eases the fall rate toward a target set by engine
 * power. It also burns fuel from the shared ShipData record and updates altitude and ground
 * position. The AT and AP flags add automatic power targets and velocity decay. Draw keeps the
 * camera on the ground point, with zoom tied to altitude, and marks each footprint cell as clear
 * or blocked. Touchdown ends in shipref.Landed, either at once on hard contact or after a short
 * shutdown countdown.
 */
using System.Linq;
using RenlaLix;
using RimWorld;
using SharpDX.XInput;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Fleet_ShipLander : Fleet_ShipFlyer
    {
        /// <summary>
        /// Pilot input target and its smoothed follower; VelocityOffset is the resulting horizontal
        /// velocity, clamped to magnitude 1 each tick.
        /// </summary>
        public Vector3 PilotOffsetInterp = Vector3.zero;
        public Vector3 PilotOffset = Vector3.zero;
        public Vector3 VelocityOffset = Vector3.zero;

        /// <summary>
        /// When AT is set, Tick steers EnginePower itself and cuts the engine near the ground. When
        /// AP is set, VelocityOffset decays toward zero.
        /// </summary>
        public bool AT = true;
        public bool AP = true;

        private MaterialPropertyBlock block = new MaterialPropertyBlock();

        public static Material dusty =
            MaterialPool.MatFrom("FX/DustSpray", ShaderDatabase.Transparent, Color.white);

        public static Material collisionMat =
            MaterialPool.MatFrom("UI/Collision", ShaderDatabase.MoteGlow, Color.white);

        public static Material LandingLocation =
            MaterialPool.MatFrom("UI/LandingLocation", ShaderDatabase.MoteGlow, Color.white);

        private Vector3 accelerationVec = Vector3.zero;
        public bool collisionWarning;
        public bool Radar = true;
        /// <summary>
        /// Ticks left, after contact with the engine cut, before Landed is called.
        /// </summary>
        public int shutdownTicks = 10;

        [TweakValue("_Mars_Cam", 0, 300)]
        public static float camsizemax = 200;

        [TweakValue("_Mars_Cam", 0, 100)]
        public static float camsizemin = 1;

        public int LandingDuration;

        public override Vector3 DrawPos
        {
            get
            {
                // Altitude is added to z, so a lander at altitude 10 is drawn ten cells up-screen
                // from where it will touch down.
                var a = IntVec3.Zero.ToVector3ShiftedWithAltitude(AltitudeLayer.FogOfWar);
                a.x = GroundPosition.x;
                a.z = GroundPosition.z;
                a.z += currentAltitude;
                return a;
            }
        }

        public bool ContactLight => currentAltitude < 0.1f;

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            OnboardCam.RegisterShip(this);
            GroundPosition = Position.ToVector3ShiftedWithAltitude(AltitudeLayer.FogOfWar);
        }


        public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            base.DeSpawn(mode);
            OnboardCam.DeregisterShip(this);
        }


        public void InitLander(ShipData ship, float alt, float transition_Time)
        {
            currentAltitude = alt;
            transitionTime = transition_Time;
            shipID = ship.shipID;
            shipref = ship;
            shipref.ch4FuelTank = shipref.ch4FuelTankCap;
            shipref.o2FuelTank = shipref.o2FuelTankCap;
        }

        public override void Draw()
        {
            base.Draw();
            OnboardCam.Lander = this;
            CamGirl.SetPos(GroundPosition);
            // Zoom runs from camsizemin at altitude 0 to camsizemax at 200 and is clamped; with
            // the defaults 1 and 200, an altitude of 100 gives 100.5.
            CamGirl.SetZoom(GenMath.LerpDoubleClamped(0f, 200f, camsizemin, camsizemax, currentAltitude));

            if (currentAltitude < 20 && !EngineCutoff)
            {
                // Dust fades in from altitude 25 to 15. At 18 the factor is 0.7, so the two sprays
                // are 21 and 17.5 wide. Their rotations come from the ground position in opposite
                // directions, so they turn as the lander drifts.
                var a = Mathf.InverseLerp(25, 15, currentAltitude);
                var c = Color.white;
                c.a = a;
                block.SetColor(ShaderPropertyIDs.Color, c);

                var pos = GroundPosition;
                pos.y = Altitudes.AltitudeFor(AltitudeLayer.MetaOverlays);
                var matrix = default(Matrix4x4);
                matrix.SetTRS(pos, Quaternion.Euler(0, (pos.z + pos.x) * 20, 0), Vector3.one * a * 30f);
                Graphics.DrawMesh(MeshPool.plane10, matrix, dusty, 0, null, 0, block);
                matrix.SetTRS(pos, Quaternion.Euler(0, -(pos.z + pos.x) * 20, 0), Vector3.one * a * 25f);
                Graphics.DrawMesh(MeshPool.plane10, matrix, dusty, 0, null, 0, block);
            }

            if (shipref == null)
            {
                Log.Warning("null shipdata");
                return;
            }

            // The footprint is the ship def's size at the current ground point, minus cells
            // outside the map. collisionWarning is rebuilt from scratch on every draw.
            var rect = GenAdj.OccupiedRect(GroundPosition.ToIntVec3(), new Rot4(), shipref.shipDef.size);
            var cells = rect.Cells.Where(x => x.InBounds(Map)).ToList();
            collisionWarning = false;
            foreach (var c in cells)
            {
                // A cell is blocked if it is not standable or holds a building, a haulable item or
                // a roof. Blocked cells get the collision marker; the others get the landing
                // marker.
                var flag = false;
                if (!c.Standable(Map))
                {
                    flag = true;
                }

                if (c.GetFirstBuilding(Map) != null)
                {
                    flag = true;
                }

                if (c.GetFirstHaulable(Map) != null)
                {
                    flag = true;
                }

                if (Map.roofGrid.Roofed(c))
                {
                    flag = true;
                }

                if (flag)
                {
                    collisionWarning = true;
                    var pos = c.ToVector3Shifted();
                    pos.y = Altitudes.AltitudeFor(AltitudeLayer.LightingOverlay);
                    Graphics.DrawMesh(MeshPool.plane10, pos, Quaternion.identity, collisionMat, 2);
                }
                else
                {
                    var pos = c.ToVector3Shifted();
                    pos.y = Altitudes.AltitudeFor(AltitudeLayer.LightingOverlay);
                    Graphics.DrawMesh(MeshPool.plane10, pos, Quaternion.identity, LandingLocation, 2);
                }
            }
        }


        /// <summary>
        /// True when either fuel tank is at or below 10 percent.
        /// </summary>
        public bool FuelWarning => shipref.LCH4pc <= 0.1f || shipref.LO2pc <= 0.1f;

        public override void Tick()
        {
            base.Tick();

            if (!EngineCutoff)
            {
                wickSoundSustainer.Maintain();
            }

            // Once the engine is cut, power is forced to zero at the start of every tick.
            if (EngineCutoff) EnginePower = 0;
            PilotOffsetInterp = Vector3.SmoothDamp(PilotOffsetInterp, PilotOffset, ref accelerationVec, 1f, 3, 0.016f);
            VelocityOffset += PilotOffsetInterp * 0.016f;
            VelocityOffset = Vector3.ClampMagnitude(VelocityOffset, 1f);
            // Target rate is -10 plus 20 times engine power: power 0.5 hovers, 0.48 gives -0.4 and
            // 0.35 gives -3. With the engine cut it stays -10, and FallRate eases toward the
            // target with a 3-second smoothing time.
            var fallacc = -10f;
            var primaryforce = 10;
            if (!EngineCutoff)
            {
                fallacc += primaryforce * 2 * EnginePower;
            }

            FallRate = Mathf.SmoothDamp(FallRate, fallacc, ref acceleration, 3, 100, 0.016f);

            LandingDuration++;
            // Fuel use scales with power: at 0.48 that is 28.8 CH4 and about 109.4 O2 per tick,
            // since oxygen burns at 3.8 times the methane rate.
            var fuelflow = 60f * EnginePower;
            if (shipref == null)
            {
                Log.Warning("null shipdata");
                return;
            }

            shipref.ch4FuelTank -= 1f * fuelflow;
            shipref.o2FuelTank -= 1f * 3.8f * fuelflow;
            // FallRate is per second at 60 ticks per second, and altitude never drops below 0.
            currentAltitude += FallRate / 60;
            currentAltitude = Mathf.Max(currentAltitude, 0);
            // Horizontal drift applies only while airborne. On contact, a fall rate below -3 lands
            // at once, and a gentler contact zeroes the fall rate.
            if (!ContactLight)
            {
                GroundPosition += VelocityOffset * 0.1f;
            }
            else // WheelsDeployed
            {
                if (FallRate < -3) // SMASH
                {
                    shipref.Landed(this, Position, VelocityOffset, FallRate);
                    return;
                }

                FallRate = 0;
            }

            Position = GroundPosition.ToIntVec3().ClampInsideMap(Map);
            if (AP)
            {
                VelocityOffset = Vector3.MoveTowards(VelocityOffset, Vector3.zero, 0.0015f);
            }

            if (AT)
            {
                // Power eases toward 0.48 below altitude 20 and 0.35 above it, which slows the
                // descent near the ground.
                if (currentAltitude < 20) // Low engine power stage
                {
                    EnginePower = Mathf.MoveTowards(EnginePower, 0.48f, 0.0009f);
                }
                else
                {
                    EnginePower = Mathf.MoveTowards(EnginePower, 0.35f, 0.0029f);
                }
            }

            // The engine cuts near the ground only when AT is set. It cuts at any altitude once
            // shipref.LCH4 or shipref.LO2 reaches 0.
            if ((currentAltitude < 0.2f && AT) || shipref.LCH4 <= 0 || shipref.LO2 <= 0)
            {
                EngineCutoff = true;
            }

            if (ContactLight)
            {
                // After a cut on contact, shutdownTicks counts down from 10 with full gamepad
                // vibration each tick. At 0 the vibration stops and Landed is called.
                if (EngineCutoff || FallRate < -3)
                {
                    shutdownTicks--;
                    if (CamGirl.HasGamepad)
                    {
                        var vibration = default(Vibration);
                        vibration.LeftMotorSpeed = 65535;
                        vibration.RightMotorSpeed = 65535;
                        CamGirl.controller.SetVibration(vibration);
                    }

                    if (shutdownTicks == 0)
                    {
                        if (CamGirl.HasGamepad)
                        {
                            var vibration = default(Vibration);
                            vibration.LeftMotorSpeed = 0;
                            vibration.RightMotorSpeed = 0;
                            CamGirl.controller.SetVibration(vibration);
                        }

                        shipref.Landed(this, Position, VelocityOffset, FallRate);
                    }
                }
            }
        }
    }
}
