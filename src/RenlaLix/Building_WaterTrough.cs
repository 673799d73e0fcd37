/*
 * Works whenever its refuelable comp has fuel or is absent, skipping the blockage, power and pipe
 * checks of its base class.
 */
using RimWorld;
using Verse;

namespace RenlaLix;

public class Building_WaterTrough : Building_AssignableFixture
{
    public override AcceptanceReport Working(float waterUse = 0f)
    {
        if (GetComp<CompRefuelable>() is { HasFuel: false })
        {
            return "NoWater".Translate();
        }
        return true;
    }
}
