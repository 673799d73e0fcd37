/*
 * Incident that picks a random ship in the Preparing state and adds one day to its timer, then
 * sends a letter naming the ship.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ValtaVex;

public class IncidentWorker_MissionScrub : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var shipData = Find.World.GetComponent<WorldComp_Fleet>().Ships.Where(x => x.missionState == missionStatus.Preparing).RandomElement();
        if (shipData == null)
        {
            return false;
        }

        // 60000 ticks is one in-game day, which matches the letter text.
        shipData.timer += 60000;
        Find.LetterStack.ReceiveLetter("Mission Scrub", "A component failure on " + shipData.shipName + " has forced its launch date to be pushed back a day", LetterDefOf.NegativeEvent);

        return true;
    }
}
