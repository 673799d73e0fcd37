/*
 * Flies a launched ship upward at full engine power and hands it back through shipref.LaunchEnded
 * once its altitude passes the map's z size.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class Fleet_ShipLauncher : Fleet_ShipFlyer
    {
        public float FallRate;

        public Fleet_ShipLauncher()
        {
            targetAltitude = 525;
            EnginePower = 1;
        }

        public override SoundDef engineSustainer => SoundDef.Named("rocketEngineLaunch");

        public override void Tick()
        {
            base.Tick();
            // At power 1 the target rate is -10 + 20 = 10, so the climb eases up toward 10 per
            // second.
            var fallacc = -10f;
            var primaryforce = 10;
            if (!EngineCutoff)
            {
                fallacc += primaryforce * 2 * EnginePower;
            }

            FallRate = Mathf.SmoothDamp(FallRate, fallacc, ref acceleration, 3, 100, 0.016f);
            currentAltitude += FallRate / 60;

            if (this.IsHashIntervalTick(15))
            {
                FleckMaker.ThrowSmoke(DrawPos, Map, 4);
            }

            if (currentAltitude > Map.Size.z)
            {
                shipref.LaunchEnded(this);
            }
        }
    }
}
