/*
 * An assignable fixture that keeps a sewage amount, saved with it.
 */
using Verse;

namespace RenlaLix;

public class Building_Latrine : Building_AssignableFixture
{
    public float sewage;

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref sewage, "sewage");
    }
}
