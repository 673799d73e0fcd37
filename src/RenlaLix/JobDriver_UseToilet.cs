/*
 * Walks a pawn to a toilet or latrine and relieves the bladder for up to 600 ticks, then adds
 * sewage either to the latrine's own store or to the fixture's sewage pipe net.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobDriver_UseToilet : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDestroyedNullOrForbidden(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        var toil = new Toil
        {
            defaultDuration = 600,
            defaultCompleteMode = ToilCompleteMode.Delay
        };
        // The bladder counts as relieved at 1. Dump adds 0.002 per tick, so a level of 0 reaches 1
        // after 500 ticks and the toil succeeds before the 600-tick cap.
        toil.AddEndCondition(() => pawn.needs.TryGetNeed<Need_Bladder>().CurLevel < 1f ? JobCondition.Ongoing : JobCondition.Succeeded);
        toil.initAction = delegate
        {
            PrivacyUtil.ToiletPrivacyLOS(pawn, 7);
        };
        toil.tickAction = delegate
        {
            pawn.needs?.TryGetNeed<Need_Bladder>()?.dump();
        };
        toil.AddFinishAction(delegate
        {
            // Ten sewage a use, as much as relieving oneself outside leaves on the ground.
            if (TargetThingA is Building_Latrine latrine)
            {
                latrine.sewage += 10f;
            }
            else
            {
                ((ThingWithComps)TargetThingA).GetComps<CompPipe>().First(x => x.mode == PipeType.Sewage).pipeNet.PushSewage(10f);
            }
        });
        yield return toil;
    }
}
