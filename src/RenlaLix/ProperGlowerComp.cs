/*
 * Decides whether a light should glow by combining spawn state, the on wish, and any sauna heater,
 * power or fuel comp on the same thing. It registers or deregisters the glower with the map glow
 * grid only when that answer changes. Spawning, despawning and a fixed set of comp signals trigger
 * the recheck.
 */
using RimWorld;
using Verse;

namespace RenlaLix;

public class ProperGlowerComp : CompGlower
{
    /// <summary>
    /// Each comp only blocks when present. A missing heater, power or fuel comp does not stop the
    /// light. A heater blocks when steamTicks is zero or less.
    /// </summary>
    private bool _ShouldBeLitNow
    {
        get
        {
            if (!parent.Spawned)
            {
                return false;
            }

            if (!parent.WantsToBeOn())
            {
                return false;
            }

            var heater = parent.TryGetComp<Comp_SaunaHeater>();
            if (heater is { steamTicks: <= 0 })
            {
                return false;
            }

            var powerTrader = parent.TryGetComp<CompPowerTrader>();
            if (powerTrader is { PowerOn: false })
            {
                return false;
            }

            var fuelable = parent.TryGetComp<CompRefuelable>();
            if (fuelable is { HasFuel: false })
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Acts only when the lit state flips. In both directions it dirties the thing mesh so the
    /// graphic redraws, then updates glow-grid registration.
    /// </summary>
    public void _UpdateLit(Map map)
    {
        var flag = _ShouldBeLitNow;
        if (glowOnInt == flag)
        {
            return;
        }

        glowOnInt = flag;
        if (!glowOnInt)
        {
            map.mapDrawer.MapMeshDirty(parent.Position, MapMeshFlag.Things);
            map.glowGrid.DeRegisterGlower(this);
        }
        else
        {
            map.mapDrawer.MapMeshDirty(parent.Position, MapMeshFlag.Things);
            map.glowGrid.RegisterGlower(this);
        }
    }

    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        if (_ShouldBeLitNow)
        {
            _UpdateLit(parent.Map);
            parent.Map.glowGrid.RegisterGlower(this);
            return;
        }

        _UpdateLit(parent.Map);
    }

    public override void ReceiveCompSignal(string signal)
    {
        // Any signal outside this list is ignored, so a new on/off trigger has to be added here to
        // refresh the light.
        if (signal is not ("PowerTurnedOn" or "PowerTurnedOff" or "FlickedOn" or "FlickedOff" or "Refueled"
            or "RanOutOfFuel" or "ScheduledOn" or "ScheduledOff" or "MechClusterDefeated" or "Hackend"
            or "RitualTargetChanged" or "CrateContentsChanged"))
        {
            return;
        }

        _UpdateLit(parent.Map);
    }

    /// <summary>
    /// The parent is no longer spawned, so the recheck resolves to unlit and deregisters from the
    /// map passed in.
    /// </summary>
    public override void PostDeSpawn(Map map)
    {
        _UpdateLit(map);
    }
}
