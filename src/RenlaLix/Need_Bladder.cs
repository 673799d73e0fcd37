using RimWorld;
using Verse;

namespace RenlaLix;

public class Need_Bladder : Need
{
    public Need_Bladder(Pawn pawn) : base(pawn)
    {
    }

    public void dump()
    {
        CurLevel += 0.002f;
    }

    public override void NeedInterval()
    {
        CurLevel -= def.fallPerDay / 400f;
    }
}
