/*
 * An outdoor air-conditioner comp that pushes heat into its own cell, scaled by the connected pipe
 * network's cooling share and a player-chosen power mode. Each tick it spins the drawn fan and
 * sets power draw: a flat 20 while idle, otherwise base consumption times the mode. Every 250
 * ticks it pushes heat, recomputes efficiency from ambient temperature and decides whether to
 * idle. It idles unless the thermostat override is on or some air vent on its pipe net is at full
 * power. Gizmos step the mode between 1 and Props.PowerModes or flip the override, both synced for
 * multiplayer, and the mode and override are saved.
 */
using System.Linq;
using System.Text;
using Multiplayer.API;
using RenlaLix;
using RimWorld;
using UnityEngine;
using Verse;

namespace ElveRia;

[StaticConstructorOnStartup]
public class CompAirconBaseUnit : ThingComp
{
    /// <summary>
    /// Multiplier from 1 up to Props.PowerModes, applied to capacity, power draw, heat pushed and
    /// the fan's target speed.
    /// </summary>
    public int PowerMode = 1;

    public CompBreakdownable breakdownableComp;
    public bool DrawOverlay = false;

    public float FanRotation;

    public float FanSpeed = 0;

    /// <summary>
    /// Recomputed on each 250-tick check; while it is true the unit draws 20 and pushes no heat.
    /// </summary>
    public bool LowPowerMode;

    public bool overrideThermostat = false;

    public CompPipe PipeComp;

    public CompPowerTrader powerComp;

    public CompProperties_AirconBaseUnit Props => (CompProperties_AirconBaseUnit)props;

    public virtual bool WorkingNow
    {
        get
        {
            if (!parent.WantsToBeOn())
            {
                return false;
            }

            if (powerComp != null && !powerComp.PowerOn)
            {
                return false;
            }

            return breakdownableComp == null || !breakdownableComp.BrokenDown;
        }
    }

    /// <summary>
    /// Example: BaseCapacity 100, mode 3 and efficiency 0.9 give 270; any non-working state gives
    /// 0.
    /// </summary>
    public virtual float Capacity => WorkingNow ? Props.BaseCapacity * PowerMode * efficiency : 0;

    /// <summary>
    /// Example: a base consumption of 100 at mode 2 gives a draw of 200.
    /// </summary>
    public virtual float PwerUsage => powerComp.Props.basePowerConsumption * PowerMode;

    /// <summary>
    /// This is not saved, so after loading it starts at 1 until the next 250-tick check with the
    /// CoolingEfficiency setting on.
    /// </summary>
    public float efficiency = 1;

    public override void PostDrawExtraSelectionOverlays()
    {
        base.PostDrawExtraSelectionOverlays();
        if (PipeComp != null)
        {
            // Flags the pipe net's shared map comp so the heating overlay is drawn while this unit
            // is selected.
            PipeComp.pipeNet.MapComp.MarkHeatingForDraw = true;
        }
    }

    public override void PostDraw()
    {
        base.PostDraw();
        // The background is drawn one unit lower on y and the fan one unit higher, so the fan
        // shows on top; both turn by the same angle.
        GraphicsCache.AirconBG.Draw(parent.DrawPos + new Vector3(0f, -1f, 0f), parent.Rotation, parent, FanRotation);
        GraphicsCache.Aircon_fan.Draw(parent.DrawPos + new Vector3(0f, 1f, 0.0265f), parent.Rotation, parent,
            FanRotation);
    }

    public override void PostExposeData()
    {
        base.PostExposeData();
        Scribe_Values.Look(ref overrideThermostat, "overrideThermostat");
        Scribe_Values.Look(ref PowerMode, "PowerMode");
    }

    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        base.PostSpawnSetup(respawningAfterLoad);
        // Only the first pipe comp is used. With none, CompTick stops after spinning the fan, and
        // the inspect text leaves out network capacity.
        PipeComp = parent.GetComps<CompPipe>().FirstOrDefault();
        powerComp = parent.GetComp<CompPowerTrader>();
        breakdownableComp = parent.GetComp<CompBreakdownable>();
    }

    public override string CompInspectStringExtra()
    {
        if (ParentHolder is MinifiedThing)
        {
            return base.CompInspectStringExtra();
        }

        var stringBuilder = new StringBuilder();

        if (PipeComp != null)
        {
            stringBuilder.AppendLine("ConnectedCoolingCapacity".Translate(
                PipeComp.pipeNet.IndoorUnitCapacitySum.ToString("0"),
                PipeComp.pipeNet.OutdoorUnitCapacitySum,
                PipeComp.pipeNet.CoolingCap.ToStringPercent("0.00")));
        }

        // Shows the capacity for the current mode, leaving out efficiency and working state.
        stringBuilder.AppendLine("CoolingMode".Translate(Props.BaseCapacity * PowerMode, PwerUsage));
        if (ElveRiaMod.Settings.CoolingEfficiency)
        {
            if (this.efficiency < 1)
            {
                stringBuilder.AppendLine("CoolingEfficiencyBad".Translate(this.efficiency.ToStringPercent("0.00")));
            }
            else
            {
                stringBuilder.AppendLine("CoolingEfficiencyGood".Translate(this.efficiency.ToStringPercent("0.00")));
            }
        }

        return stringBuilder.ToString().TrimEndNewlines();
    }

    [SyncMethod]
    public void raisepow()
    {
        // The upper bound comes from the props, 8 by default.
        if (PowerMode < Props.PowerModes)
        {
            PowerMode++;
        }
    }

    [SyncMethod]
    public void droppow()
    {
        if (PowerMode > 1)
        {
            PowerMode--;
        }
    }

    [SyncMethod]
    public void overtherm()
    {
        overrideThermostat = !overrideThermostat;
    }

    public override System.Collections.Generic.IEnumerable<Gizmo> CompGetGizmosExtra()
    {
        if (powerComp != null)
        {
            yield return new Command_Action
            {
                action = droppow,
                defaultLabel = "LowerPower".Translate(),
                defaultDesc = "LowerPowerDesc".Translate(),
                icon = ContentFinder<Texture2D>.Get("UI/Commands/TempLower")
            };

            yield return new Command_Action
            {
                action = raisepow,
                defaultLabel = "RaisePower".Translate(),
                defaultDesc = "RaisePowerDesc".Translate(),
                icon = ContentFinder<Texture2D>.Get("UI/Commands/TempRaise")
            };
            yield return new Command_Toggle
            {
                isActive = overrided,
                toggleAction = overtherm,
                defaultLabel = "OverrideThermostat".Translate(),
                defaultDesc = "OverrideThermostatDesc".Translate(),
                icon = ContentFinder<Texture2D>.Get("DCH/UI/Thermostat")
            };
        }

        yield return DubUtils.Command_Wikilink();
    }

    public virtual bool overrided()
    {
        return overrideThermostat;
    }

    public override void CompTick()
    {
        base.CompTick();
        FanRotation += FanSpeed;
        if (FanRotation > 360f)
        {
            FanRotation = 0;
        }

        if (PipeComp == null)
        {
            return;
        }

        if (LowPowerMode)
        {
            // The idle draw is a fixed 20 whatever the power mode.
            powerComp.PowerOutput = -20;
        }
        else
        {
            powerComp.PowerOutput = -PwerUsage;
        }

        // Heat is pushed and the fan spun up only when the unit is powered and not idle; otherwise
        // the fan winds down toward 0.
        if (powerComp != null && powerComp.PowerOn && !LowPowerMode)
        {
            if (parent.IsHashIntervalTick(250))
            {
                var temp = parent.AmbientTemperature;
                float Efficiency;
                if (temp < 20f)
                {
                    Efficiency = 1;
                }
                else if (temp > 120f)
                {
                    Efficiency = 0;
                }
                else
                {
                    // Linear falloff from 1 at 20 degrees to 0 at 120; at 70 degrees it is 0.5.
                    Efficiency = Mathf.InverseLerp(120f, 20f, temp);
                }

                // Example: efficiency 0.5, a cooling share of 1 and mode 2 push 21 * 0.5 * 1 *
                // 4.1667 * 2 ≈ 87.5 heat.
                parent.Position.PushHeat(parent.Map,
                    21 * Efficiency * PipeComp.pipeNet.CoolingCap * 4.16666651f * PowerMode);
            }

            // The fan's target speed is 1 plus the mode, so 3 at mode 2.
            FanSpeed = DubUtils.FInterpTo(FanSpeed, 1 + 1 * PowerMode, 0.016f, 0.2f);
        }
        else
        {
            FanSpeed = DubUtils.FInterpTo(FanSpeed, 0, 0.016f, 0.2f);
        }

        if (parent.IsHashIntervalTick(250))
        {
            // Degrees above 30, floored at 0.
            var dinner = parent.AmbientTemperature - 30;
            if (dinner <= 0)
            {
                dinner = 0;
            }

            if (ElveRiaMod.Settings.CoolingEfficiency)
            {
                float damp;
                // Efficiency drops by 1/130 for each degree above 30 and reaches 0 at 160; at 95
                // degrees it is 1 - 65/130 = 0.5.
                damp = 1f - 0.0076923077f * dinner;
                if (damp < 0)
                {
                    damp = 0;
                }

                efficiency = damp;
            }

            // With the override on, the unit stays at full power whatever the vents report.
            if (overrided())
            {
                LowPowerMode = false;
                return;
            }

            if (PipeComp.pipeNet.Airvents.Any(x => x.FullPower))
            {
                LowPowerMode = false;
                return;
            }

            // With no vent on the network at full power, the unit idles until a later check finds
            // one.
            LowPowerMode = true;
        }
    }
}
