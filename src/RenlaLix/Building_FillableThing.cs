/*
 * A water trough that reports whether its ambient temperature is strictly between 18 and 40.
 */
using Verse;

namespace RenlaLix;

public class Building_FillableThing : Building_WaterTrough
{
    public bool GoodTemp()
    {
        return AmbientTemperature is > 18f and < 40f;
    }
}
