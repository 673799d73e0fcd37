/*
 * Tank settings, with capacity 1000 by default, bound to CompWaterStorage.
 */
using Verse;

namespace RenlaLix
{
    public class CompProperties_WaterStorage : CompProperties
    {
        public float WaterStorageCap = 1000f;

        public CompProperties_WaterStorage()
        {
            compClass = typeof(CompWaterStorage);
        }
    }
}
