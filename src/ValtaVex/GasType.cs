/*
 * Gas indices, with Oxygen at 0 and BlueSmoke explicitly at 3.
 */
namespace ValtaVex
{
    public enum GasType
    {
        Oxygen,
        BlueSmoke = 3
    }
}
