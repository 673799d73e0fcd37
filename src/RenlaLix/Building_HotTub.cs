/*
 * A fillable thing that reports no power first, then falls back to the trough's water check.
 */
using RimWorld;
using Verse;

namespace RenlaLix;

public class Building_HotTub : Building_FillableThing
{
    public override AcceptanceReport Working(float waterUse = 0f)
    {
        if (GetComp<CompPowerTrader>() is { PowerOn: false })
        {
            return "NoPower".Translate();
        }
        return base.Working(waterUse);
    }
}
