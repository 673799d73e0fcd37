/*
 * Bladder need that falls every interval and is raised by dump while a pawn uses a toilet.
 */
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
        // A pawn who has to be fed and reaches 0 drops a bedpan nearby, and the level is reset to
        // full.
        if (CurLevel <= 0f && FeedPatientUtility.ShouldBeFed(pawn))
        {
            GenPlace.TryPlaceThing(ThingMaker.MakeThing(ThingDef.Named("DBH_Bedpan")), pawn.Position, pawn.Map, ThingPlaceMode.Near);
            CurLevel = 1f;
        }
    }
}
