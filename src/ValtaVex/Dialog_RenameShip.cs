/*
 * Renames a ship through the game's standard rename dialog, adding one rule: the name must not
 * match another ship already in the same fleet.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ValtaVex;

public class Dialog_RenameShip : Dialog_Rename
{
    private ShipData Ship;

    public Dialog_RenameShip(ShipData s)
    {
        Ship = s;
        curName = s.shipName;
    }

    public override AcceptanceReport NameIsValid(string name)
    {
        var acceptanceReport = base.NameIsValid(name);
        if (!acceptanceReport.Accepted) return acceptanceReport;
        // Runs only after the base checks accept the name, so the base rejection reason is
        // returned as is.
        if (Ship.Fleet.Ships.Any(x => x.shipName == name))
            return "NameIsInUse".Translate();
        return true;
    }

    public override void SetName(string name)
    {
        Ship.shipName = curName;
        Messages.Message("Ship name changed", MessageTypeDefOf.PositiveEvent);
    }
}
