/*
 * Inlet settings for CompWaterInlet, with radius 6 and ground water capacity 2000 unless the def
 * sets them.
 */
using Verse;

namespace RenlaLix
{
    public class CompProperties_WaterInlet : CompProperties
    {
        public float Radius = 6f;

        public float GroundWaterCapacity = 2000f;

        public CompProperties_WaterInlet()
        {
            compClass = typeof(CompWaterInlet);
        }
    }
}
