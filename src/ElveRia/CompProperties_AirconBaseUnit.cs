/*
 * Def settings for CompAirconBaseUnit: the capacity per mode and the highest power mode, 100 and 8
 * by default.
 */
using Multiplayer.API;
using RimWorld;
using UnityEngine;
using Verse;

namespace ElveRia;

public class CompProperties_AirconBaseUnit : CompProperties
{
    public float BaseCapacity = 100f;

    public int PowerModes = 8;

    public CompProperties_AirconBaseUnit()
    {
        compClass = typeof(CompAirconBaseUnit);
    }
}
