/*
 * Joy job in which a pawn stands on the target building for the job def's joyDuration, gaining
 * hygiene and joy each tick.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobDriver_UseFillableThing : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        // Lets up to joyMaxParticipants pawns reserve the building at once, with a stack count of
        // 0.
        return pawn.Reserve(job.targetA, job, job.def.joyMaxParticipants, 0, null, errorOnFailed);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        this.EndOnDespawnedOrNull(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.OnCell);
        Toil soak = new Toil
        {
            defaultCompleteMode = ToilCompleteMode.Delay,
            defaultDuration = job.def.joyDuration,
            tickAction = delegate
            {
                SanitationUtil.Hydrotherapy(pawn, TargetThingA, true);
                // Ends the job early once the pawn's joy is full.
                JoyUtility.JoyTickCheckEnd(pawn, JoyTickFullJoyAction.EndJob, 1f, (Building)TargetThingA);
            }
        };
        // Runs whenever the toil ends, early or not, to try for a rec room thought.
        soak.AddFinishAction(delegate { JoyUtility.TryGainRecRoomThought(pawn); });
        yield return soak;
    }
}
