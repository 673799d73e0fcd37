/*
 * A ceiling fan building that spins its drawn blades and, every 250 ticks, cools its room when the
 * room is above 22 degrees and the fan is switched on, spawned, powered and fueled where those
 * comps exist, and not broken down. Tick advances the blade angle by FanSpeed and eases FanSpeed
 * toward a target set by the cooling check. Power draw goes up to the full base consumption only
 * on intervals where a temperature change was applied; on other intervals it drops back to 15.
 */
using RimWorld;
using RenlaLix;
using UnityEngine;
using Verse;

namespace ElveRia;

public class Building_CeilingFan : Building
{
    public float FanRotation;
    public CompPowerTrader powerComp;
    public CompRefuelable refuelableComp;
    public float FanSpeed = 0f;
    public CompBreakdownable breakdownableComp;
    /// <summary>
    /// Speed that FanSpeed eases toward; it is set to 0 whenever the last cooling check changed
    /// nothing.
    /// </summary>
    private float targetspeed = 0f;
    /// <summary>
    /// Warmth fraction from the last cooling check, running from 0 at 10 degrees up to 1 at 40; it
    /// scales both the cooling and the target blade speed.
    /// </summary>
    private float num;

    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        powerComp = GetComp<CompPowerTrader>();
        refuelableComp = GetComp<CompRefuelable>();
        breakdownableComp = GetComp<CompBreakdownable>();
        // A random whole-degree starting angle from 0 to 359.
        FanRotation = Rand.Range(0, 360);
    }

    public override Graphic Graphic => !(ParentHolder is MinifiedThing) ? base.Graphic : base.Graphic;

    public override void Draw()
    {
        // Only the blade shadow is drawn, shifted 0.3 cells down on z and turned by the current
        // blade angle.
        GraphicsCache.CeilingFanBlades_Shadow.Draw((DrawPos + new Vector3(0, 0, -0.30f)), Rotation, this, FanRotation);
    }

    public bool ShouldPushHeatNow
    {
        get
        {
            // 22 degrees is also the target temperature passed to the temperature control below,
            // so the fan only works when the room is above its own target.
            if (AmbientTemperature <= 22f || !SpawnedOrAnyParentSpawned || !this.WantsToBeOn())
            {
                return false;
            }

            if (powerComp != null && !powerComp.PowerOn)
            {
                return false;
            }

            if (refuelableComp != null && !refuelableComp.HasFuel)
            {
                return false;
            }

            return breakdownableComp == null || !breakdownableComp.BrokenDown;
        }
    }

    public override void Tick()
    {
        base.Tick();
        FanRotation += FanSpeed;
        if (FanRotation > 360f)
        {
            FanRotation = 0;
        }

        FanSpeed = DubUtils.FInterpTo(FanSpeed, targetspeed, 0.016f, 0.08f);
        if (this.IsHashIntervalTick(250))
        {
            powerComp.PowerOutput = -15f;
            var flag = false;
            var num = 0f;
            if (ShouldPushHeatNow)
            {
                var temp = AmbientTemperature;

                this.num = Mathf.InverseLerp(10f, 40f, temp);
                this.num = Mathf.Clamp01(this.num);
                // Example: at 25 degrees num is (25-10)/30 = 0.5, giving heat = -11 * 0.5 * 4.1667
                // ≈ -22.9.
                var heat = -11f * this.num * 4.16666651f;
                // This returns the temperature change the energy would cause toward 22 degrees;
                // the change is added to the room further down.
                num = GenTemperature.ControlTemperatureTempChange(Position, Map, heat, 22f);
                flag = !Mathf.Approximately(num, 0f);
                _ = Mathf.InverseLerp(0f, heat, num);
            }

            if (flag)
            {
                // The target speed runs from 2 at 10 degrees to 5 at 40; at 25 degrees it is 3.5.
                targetspeed = 2 + 3 * this.num;
                this.GetRoom().Temperature += num;
                powerComp.PowerOutput = -powerComp.Props.basePowerConsumption;
            }
            else
            {
                targetspeed = 0;
            }
        }
    }
}
