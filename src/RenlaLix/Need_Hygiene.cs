/*
 * Hygiene need that only falls here, by fallPerDay divided over 400 intervals.
 */
using RimWorld;
using Verse;

namespace RenlaLix;

public class Need_Hygiene : Need
{
    public Need_Hygiene(Pawn pawn) : base(pawn)
    {
    }

    public override void NeedInterval()
    {
        CurLevel -= def.fallPerDay / 400f;
    }
}
