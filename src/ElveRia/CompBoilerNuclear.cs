using RenlaLix;

namespace ElveRia;

/// <summary>
/// Heated by the reactor it cools, so it neither needs nor sets its building's power or fuel.
/// </summary>
public class CompBoilerNuclear : CompBoiler
{
    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        base.PostSpawnSetup(respawningAfterLoad);
        powerComp = null;
        fuelComp = null;
    }
}
