/*
 * Thirst need with three categories. While the level is empty it raises dehydration severity each
 * interval, and otherwise it lowers severity by the same step.
 */
using RimWorld;
using Verse;

namespace RenlaLix;

public class Need_Thirst : Need
{
    public Need_Thirst(Pawn pawn) : base(pawn)
    {
    }

    /// <summary>
    /// A level of 0 or less is Parched, under 0.3 is Thirsty, and anything else is Hydrated; 0.25
    /// gives Thirsty.
    /// </summary>
    public ThirstCategory CurCategory => CurLevel <= 0f ? ThirstCategory.Parched : CurLevel < 0.3f ? ThirstCategory.Thirsty : ThirstCategory.Hydrated;

    public void Drink(float amount = 0.002f)
    {
        CurLevel += amount;
    }

    public override void NeedInterval()
    {
        float fall = def.fallPerDay / 400f;
        CurLevel -= fall;
        HealthUtility.AdjustSeverity(pawn, DubDef.DBHDehydration, CurLevel <= 0f ? fall : -fall);
    }
}
