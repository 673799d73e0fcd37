/*
 * Patches two ThingDefs while defs resolve references: CoolingRadiator gains a heating pipe and a
 * nuclear boiler comp, and HotWaterTank gains a heating pipe and has its heat store comp class
 * swapped. A missing def in either case is skipped.
 */
using Verse;
using RenlaLix;

namespace ElveRia
{
    public class DefExtensions : Def
    {
        public override void ResolveReferences()
        {
            base.ResolveReferences();
            // TryGetValue on defsByName avoids the error a failed lookup would log when
            // CoolingRadiator is absent.
            if (DefDatabase<ThingDef>.defsByName.TryGetValue("CoolingRadiator", out var def))
            {
                def.comps.Add(new CompProperties_Pipe
                {
                    mode = RenlaLix.PipeType.Heating
                });

                // The boiler is fixed at capacity 12500 with thermostat and power modes off, so
                // its output is not governed by those controls.
                def.comps.Add(new CompProperties_CompBoiler 
                {
                    compClass = typeof(CompBoilerNuclear), 
                    BaseCapacity = 12500f,
                    ThermostatControl = false,
                    ShouldUsePowerModes = false,
                });
            }

            // Passing false makes GetNamed return null instead of logging an error, which the null
            // check below relies on.
            var HotWaterTank = DefDatabase<ThingDef>.GetNamed("HotWaterTank", false);
            if (HotWaterTank != null)
            {
                var pipe = new CompProperties_Pipe
                {
                	mode = RenlaLix.PipeType.Heating
                };

                HotWaterTank.comps.Add(pipe);
            	
                // Only the comp class is replaced; the existing heat store properties stay as
                // loaded.
                var HeatStore = HotWaterTank.GetCompProperties<DubCore.CompProperties_HeatStore>();
                if (HeatStore != null)
                    HeatStore.compClass = typeof(CompHeatStore);
            }
        }
    }
}
