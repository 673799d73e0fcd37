/*
 * A well comp that exposes its properties' ground water capacity.
 */
namespace RenlaLix
{
    public class CompWaterInlet : CompBaseWell
    {
        public float GroundWaterCapacity => Props.GroundWaterCapacity;
    }
}
