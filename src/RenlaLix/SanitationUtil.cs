/*
 * Contamination rolls for drinking and for cells, which may cause food poisoning, plus the
 * per-call hygiene gain used while washing or soaking.
 */
using RimWorld;
using Verse;

namespace RenlaLix;

public static class SanitationUtil
{
    public static void ContaminationCheckDrinking(Pawn pawn, ContaminationLevel level)
    {
        // Contaminated gives a 50% roll, Untreated a 5% roll, and any other level none.
        Sicken(pawn, level == ContaminationLevel.Contaminated ? 0.5f : level == ContaminationLevel.Untreated ? 0.05f : 0f);
    }

    public static ContaminationLevel CheckContaminationCell(this IntVec3 c, Map map)
    {
        // Gives only two results: any sewage above 0 is Contaminated, and everything else is
        // Untreated.
        return DubUtils.Hygiene(map).SewageGrid.ValueAt(c) > 0 ? ContaminationLevel.Contaminated : ContaminationLevel.Untreated;
    }

    public static void ContaminationFromCellForPawn(Pawn pawn, IntVec3 c)
    {
        if (c.CheckContaminationCell(pawn.Map) == ContaminationLevel.Contaminated)
        {
            Sicken(pawn, 0.05f);
        }
    }

    public static void Hydrotherapy(Pawn pawn, Thing thing, bool wash)
    {
        Need_Hygiene hygiene = pawn.needs?.TryGetNeed<Need_Hygiene>();
        if (wash && hygiene != null)
        {
            hygiene.CurLevel += 0.001f;
        }
    }

    private static void Sicken(Pawn pawn, float chance)
    {
        if (Rand.Chance(chance))
        {
            // A successful roll adds a full 1 severity of food poisoning.
            HealthUtility.AdjustSeverity(pawn, HediffDefOf.FoodPoisoning, 1f);
        }
    }
}
