/*
 * Finds a drink source for a pawn: the nearest acceptable thing within maxDistance, or else the
 * nearest usable water cell. A thing with WaterExt qualifies by its SeekForThirst flag; otherwise
 * only a working Basin fixture that the eater may use qualifies. Contaminated sources count only
 * when thirsty is true.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public static class ClosestSanitation
{
    public static LocalTargetInfo FindBestDrink(Pawn getter, Pawn eater, bool thirsty, float maxDistance, int limit)
    {
        Map map = getter.Map;
        Thing best = null;
        float bestDist = maxDistance;
        foreach (Thing t in map.listerThings.AllThings)
        {
            float dist = t.Position.DistanceTo(getter.Position);
            // Because the test uses <=, a thing at equal distance replaces the one found earlier.
            if (dist <= bestDist && IsDrink(t, getter, eater, thirsty))
            {
                best = t;
                bestDist = dist;
            }
        }
        if (best != null)
        {
            return best;
        }
        // RadialPattern runs outward by distance, so the first matching cell is the nearest; limit
        // caps how many cells are tried.
        for (int i = 0; i < limit && i < GenRadial.RadialPattern.Length && GenRadial.RadialPattern[i].LengthHorizontal <= maxDistance; i++)
        {
            IntVec3 c = getter.Position + GenRadial.RadialPattern[i];
            if (c.InBounds(map) && c.GetTerrain(map).IsWater && !c.IsForbidden(getter) && (thirsty || c.CheckContaminationCell(map) != ContaminationLevel.Contaminated))
            {
                return c;
            }
        }
        return LocalTargetInfo.Invalid;
    }

    private static bool IsDrink(Thing t, Pawn getter, Pawn eater, bool thirsty)
    {
        if (t.IsForbidden(getter) || !getter.CanReserve(t))
        {
            return false;
        }
        if (t.def.GetModExtension<WaterExt>() is WaterExt ext)
        {
            return ext.SeekForThirst;
        }
        return t is Building_AssignableFixture f && f.fixture == FixtureType.Basin && f.Working(0f).Accepted && f.PawnAllowed(eater).Accepted
            && (thirsty || f.GetComp<CompPipe>()?.pipeNet?.IsNetContaminated() != true);
    }
}
