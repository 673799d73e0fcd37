/*
 * Game condition that fades the sky in and out over 200 ticks toward a fixed colour set with zero
 * glow while the condition lasts.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex;

public class MapCondition_Plume : GameCondition
{
    private readonly SkyColorSet EclipseSkyColors =
        new(new Color(0.482f, 0.603f, 0.682f), Color.white, new Color(0.6f, 0.6f, 0.6f), 1f);

    public override float SkyTargetLerpFactor(Map map)
    {
        return GameConditionUtility.LerpInOutValue(this, 200f);
    }

    public override SkyTarget? SkyTarget(Map map)
    {
        return new SkyTarget(0f, EclipseSkyColors, 1f, 0f);
    }
}
