/*
 * Def settings that attach CompAirconIndoorUnit, with defaults for capacity, cooling rate and
 * energy per second.
 */
using RimWorld;
using Verse;

namespace ElveRia;

public class CompProperties_CompAirconUnit : CompProperties
{
    public float Capacity = 100f;

    public int CoolingRate = 250;

    public float energyPerSecond = -21f;

    public CompProperties_CompAirconUnit()
    {
        compClass = typeof(CompAirconIndoorUnit);
    }
}
