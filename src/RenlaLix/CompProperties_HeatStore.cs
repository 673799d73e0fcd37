/*
 * Heat store settings, with StoreCapacity 100 by default, bound by the constructor to
 * ElveRia.CompHeatStore.
 */
using Verse;

namespace DubCore
{
    public class CompProperties_HeatStore : CompProperties
    {
        public float StoreCapacity = 100f;

        public bool ForRunningWater;

        public bool ThermostatControlled;

        public CompProperties_HeatStore()
        {
            compClass = typeof(ElveRia.CompHeatStore);
        }
    }
}
