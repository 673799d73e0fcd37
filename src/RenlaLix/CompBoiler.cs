/*
 * A boiler feeding a Heating-mode pipe net. Capacity is BaseCapacity times the power mode while
 * the boiler is on, powered, fuelled, unbroken and wanted. Each tick sets its power draw from
 * HeatWanted, and a gizmo cycles the saved mode. Power and fuel comps are cached at spawn, so
 * clearing them after base setup removes those conditions.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix
{
    public class CompBoiler : ThingComp
    {
        public int PowerMode = 1;

        public CompPipe PipeComp;

        public CompPowerTrader powerComp;

        public CompRefuelable fuelComp;

        public CompProperties_CompBoiler Props => (CompProperties_CompBoiler)props;

        /// <summary>
        /// Without power modes the factor stays 1, whatever PowerMode holds.
        /// </summary>
        public int ModeFactor => Props.ShouldUsePowerModes ? PowerMode : 1;

        public bool WorkingNow => parent.WantsToBeOn() && (powerComp == null || powerComp.PowerOn) && (fuelComp == null || fuelComp.HasFuel) && !parent.IsBrokenDown();

        /// <summary>
        /// A thermostat-controlled boiler runs only while the net's thermostats or hot water tanks
        /// ask for heat.
        /// </summary>
        public bool HeatWanted
        {
            get
            {
                var net = PipeComp?.pipeNet;
                // With no thermostat control, or with no net, heat is always wanted.
                return !Props.ThermostatControl || net == null || net.ThermostatBingo() || net.HotWaterBingo();
            }
        }

        public float Capacity => WorkingNow && HeatWanted ? Props.BaseCapacity * ModeFactor : 0f;

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            PipeComp = parent.GetComps<CompPipe>().FirstOrDefault(x => x.mode == PipeType.Heating);
            powerComp = parent.GetComp<CompPowerTrader>();
            fuelComp = parent.GetComp<CompRefuelable>();
        }

        public override void CompTick()
        {
            base.CompTick();
            if (powerComp != null)
            {
                // For example, a base consumption of 200 in mode 2 draws -400; when no heat is
                // wanted, output is set to LowPowerMode as configured.
                powerComp.PowerOutput = HeatWanted ? -powerComp.Props.basePowerConsumption * ModeFactor : Props.LowPowerMode;
            }
        }

        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            if (Props.ShouldUsePowerModes)
            {
                // The label shows the current mode. With PowerModes 3, clicks go 1, 2, 3, 1.
                yield return new Command_Action
                {
                    defaultLabel = Props.GizmoLabel + ": " + PowerMode,
                    action = () => PowerMode = PowerMode % Props.PowerModes + 1
                };
            }
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            Scribe_Values.Look(ref PowerMode, "PowerMode", 1);
        }
    }
}
