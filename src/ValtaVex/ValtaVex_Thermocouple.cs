/*
 * Defaults for a battery pack comp bound to CompBatteryPack, plus a thermocouple building that
 * reuses the Rimatomics turbine unchanged.
 */
using Verse;

namespace ValtaVex
{
    public class CompProperties_BatteryPack : CompProperties
    {
        public CompProperties_BatteryPack()
        {
            this.compClass = typeof(CompBatteryPack);
        }

        public bool ShowGizmo = false;
        public float efficiency = 0.5f;
        public string GizmoLabel = "Charge";
        public bool StartCharged = true;
        public float storedEnergyMax = 1000f;
    }

    public class Building_Thermocouple : Rimatomics.Turbine
    {
        public Building_Thermocouple()
        {

        }
    }
}
