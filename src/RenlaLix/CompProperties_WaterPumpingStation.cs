/*
 * Pumping station settings, with capacity 2000 by default, bound to CompWaterPumpingStation.
 */
using Verse;

namespace RenlaLix
{
    public class CompProperties_WaterPumpingStation : CompProperties
    {
        public float Capacity = 2000f;

        public CompProperties_WaterPumpingStation()
        {
            compClass = typeof(CompWaterPumpingStation);
        }
    }
}
