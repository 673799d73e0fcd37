/*
 * A ThingComp that joins a building to the pipe network of its mode. On spawn it finds its sibling
 * comps, removes other pipes of the same mode in its cells and registers with the map's hygiene
 * component; on despawn it deregisters. Flicking a valve marks that mode's grid dirty and rebuilds
 * the grids. Every 60 ticks, and on each rare tick with four times the amount, it tops up a
 * refuelable comp with water pulled from the network.
 */
using System.Linq;
using ElveRia;
using RimWorld;
using UnityEngine;
using Verse;

namespace RenlaLix
{
    public class CompPipe : ThingComp
    {
        /// <summary>
        /// Only set when the parent is a Building_Valve, so other pipes never read as closed.
        /// </summary>
        public CompFlickable flicker;
        public CompRefuelable fuel;

        /// <summary>
        /// Stays -1 until a grid assigns an ID.
        /// </summary>
        public int GridID { get; set; } = -1;
        public MapComponent_Hygiene MapComp;

        public PlumbingNet pipeNetRef;
        public CompPowerTrader power;

        /// <summary>
        /// If no network is linked, asks the map's pipe component to regenerate its grids and
        /// returns whatever pipeNetRef holds afterwards, which may still be null, so callers check
        /// for null. MapComp must already be set by PostSpawnSetup.
        /// </summary>
        public PlumbingNet pipeNet
        {
            get
            {
                if (pipeNetRef == null)
                {
                    MapComp.PipeComp.RegenGrids();
                }

                return pipeNetRef;
            }
        }

        /// <summary>
        /// True only when a flicker exists and is switched off; a pipe without a flicker counts as
        /// open.
        /// </summary>
        public bool closed
        {
            get
            {
                if (flicker?.SwitchIsOn == false)
                {
                    return true;
                }

                return false;
            }
        }

        public PipeType mode => Props.mode;

        public CompProperties_Pipe Props => (CompProperties_Pipe) props;

        public override string CompInspectStringExtra()
        {
            if (DebugSettings.godMode)
            {
                return $"{mode}_ID:{GridID} - IP:{pipeNet?.IP}";
            }

            return null;
        }

        public override void ReceiveCompSignal(string signal)
        {
            base.ReceiveCompSignal(signal);
            // A flick changes connectivity, so the grid of this mode is marked dirty before the
            // rebuild.
            if (signal == "FlickedOn" || signal == "FlickedOff")
            {
                MapComp.PipeComp.DirtyPipeGrid(mode);
                MapComp.PipeComp.RegenGrids();
            }
        }

        public override void PostDeSpawn(Map map)
        {
            map.PipeNet().DeregisterPipe(this);
            base.PostDeSpawn(map);
        }

        public override void CompTick()
        {
            base.CompTick();

            if (parent.IsHashIntervalTick(60))
            {
                Felch(1);
            }
        }

        public override void CompTickRare()
        {
            base.CompTickRare();
            Felch(4);
        }

        /// <summary>
        /// Runs only with a water-fed refuelable and power that is on or absent. With no configured
        /// target (-1) it fills toward capacity, otherwise toward TargetFuelLevel, at most
        /// fuelConsumptionRate × mult per call. For example, capacity 100, fuel 95, rate 10, mult 1
        /// gives min(5, 10) = 5. Fuel is added only if PullWater succeeds.
        /// </summary>
        public void Felch(int mult)
        {
            if (fuel != null && (power == null || power.PowerOn))
            {
                if (fuel.configuredTargetFuelLevel == -1)
                {
                    var mass = Mathf.Min(fuel.Props.fuelCapacity - fuel.Fuel,
                        fuel.Props.fuelConsumptionRate * mult);

                    if (mass > 0 && pipeNet != null && pipeNet.PullWater(mass, out var clevel))
                    {
                        fuel.Refuel(mass);
                    }
                }
                else
                {
                    var refuelAmount = Mathf.Min(fuel.Props.fuelConsumptionRate * mult,
                        fuel.TargetFuelLevel - fuel.Fuel);
                    if (refuelAmount > 0 && pipeNet != null
                                         && pipeNet.PullWater(refuelAmount, out var clevel))
                    {
                        fuel.Refuel(refuelAmount);
                    }
                }
            }
        }

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            if (parent is Building_Valve)
            {
                flicker = parent.GetComp<CompFlickable>();
            }

            fuel = parent.GetComp<CompRefuelable>();
            // A refuelable whose filter allows any def is not fed from pipes, so the reference is
            // dropped.
            if (fuel != null && fuel.Props.fuelFilter.AllowedDefCount > 0)
            {
                fuel = null;
            }

            power = parent.GetComp<CompPowerTrader>();
            MapComp = parent.Map.GetComponent<MapComponent_Hygiene>();

            foreach (var intVec3 in parent.OccupiedRect())
            {
                // The thing list is copied because Destroy removes entries from the list being
                // walked.
                foreach (var thing in intVec3.GetThingList(parent.Map).ToList())
                {
                    if (thing != parent && thing.TryGetComp<CompPipe>() != null
                                        && thing.TryGetComp<CompPipe>().mode == mode)
                    {
                        thing.Destroy();
                    }
                }
            }

            // Marks the power-grid mesh layer dirty at this position so it is redrawn.
            parent.Map.mapDrawer.MapMeshDirty(parent.Position, MapMeshFlag.PowerGrid);

            MapComp.PipeComp.RegisterPipe(this, respawningAfterLoad);
        }

        public void PrintForOverlay(SectionLayer layer, float alpha = 1)
        {
            if (!closed)
            {
                // The overlay graphic is picked by the mode's integer value.
                GraphicsCache.pipeOverlayDick[(int)mode].Print(layer, parent, 0f);
            }
        }
    }
}
