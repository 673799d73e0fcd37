/*
 * Incident that delays the first fleet ship still in the Building state by 0.6 to 1.6 days of
 * ticks. It fails when no ship is being built.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace ValtaVex;

public class IncidentWorker_ConstructionSetback : IncidentWorker
{
    public override bool TryExecuteWorker(IncidentParms parms)
    {
        var shipData = Find.World.GetComponent<WorldComp_Fleet>().Ships.FirstOrDefault(x => x.missionState == missionStatus.Building);
        if (shipData == null)
        {
            return false;
        }

        // With 60000 ticks per day, this adds between 36000 and 96000 ticks to the ship's timer.
        shipData.timer += (int)(GenDate.TicksPerDay * Rand.Range(0.6f, 1.6f));
        Find.LetterStack.ReceiveLetter("Construction Setback", "There has been a construction delay for the " + shipData.shipName + " due to technical problems", LetterDefOf.NegativeEvent);

        return true;
    }
}
