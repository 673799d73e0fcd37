/*
 * Hides the base PawnAllowed with a bool result of the same check.
 */
using Verse;

namespace RenlaLix;

public class CompGenderRestrict : CompAssignableToPawn_FixtureUnused
{
    public new bool PawnAllowed(Pawn p)
    {
        return base.PawnAllowed(p).Accepted;
    }
}
