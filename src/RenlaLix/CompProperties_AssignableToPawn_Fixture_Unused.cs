/*
 * Holds the fixture type and owner options; the constructor binds them to
 * CompAssignableToPawn_FixtureUnused.
 */
using Verse;

namespace RenlaLix;

public class CompProperties_AssignableToPawn_Fixture_Unused : CompProperties
{
    public bool CanHaveOwners = true;

    public bool CanSetGender = true;

    public FixtureType fixture;

    public CompProperties_AssignableToPawn_Fixture_Unused()
    {
        compClass = typeof(CompAssignableToPawn_FixtureUnused);
    }
}
