/*
 * Base for fixtures that pawns can be assigned to. Fixture type, assigned pawns and permission
 * come from CompAssignableToPawn_FixtureUnused and its properties; when these are absent they fall
 * back to Undefined, no pawns and allowed.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace RenlaLix;

public class Building_AssignableFixture : Building
{
    public FixtureType fixture => def.GetCompProperties<CompProperties_AssignableToPawn_Fixture_Unused>()?.fixture ?? FixtureType.Undefined;

    public IEnumerable<Pawn> AssignedPawns => GetComp<CompAssignableToPawn_FixtureUnused>()?.AssignedPawns ?? Enumerable.Empty<Pawn>();

    public AcceptanceReport PawnAllowed(Pawn p)
    {
        return GetComp<CompAssignableToPawn_FixtureUnused>()?.PawnAllowed(p) ?? true;
    }

    /// <summary>
    /// Reports the first failure among blockage, power and water; without a Water-mode pipe the
    /// water check is skipped.
    /// </summary>
    public virtual AcceptanceReport Working(float waterUse = 0f)
    {
        if (GetComp<CompBlockage>()?.blocked == true)
        {
            return "Blocked".Translate();
        }
        if (GetComp<CompPowerTrader>() is { PowerOn: false })
        {
            return "NoPower".Translate();
        }
        CompPipe pipe = GetComps<CompPipe>().FirstOrDefault(x => x.mode == PipeType.Water);
        // For example, storage 5 with waterUse 8 fails, and empty storage fails even for waterUse
        // 0.
        if (pipe != null && (pipe.pipeNet == null || pipe.pipeNet.WaterStorage <= 0f || pipe.pipeNet.WaterStorage < waterUse))
        {
            return "NoWater".Translate();
        }
        return true;
    }
}
