/*
 * Walks a pawn to a fixture's interaction cell and washes for up to 1000 ticks, drawing water from
 * the fixture's water net each tick and raising hygiene through Hydrotherapy.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobDriver_Wash : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDestroyedNullOrForbidden(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell);
        var toil = new Toil
        {
            defaultDuration = 1000,
            defaultCompleteMode = ToilCompleteMode.Delay
        };
        // Hydrotherapy adds 0.001 per tick, so a pawn starting at 0.3 passes 0.99 after about 690
        // ticks and the toil ends Succeeded.
        toil.AddEndCondition(() => pawn.needs.TryGetNeed<Need_Hygiene>().CurLevel < 0.99f ? JobCondition.Ongoing : JobCondition.Succeeded);
        toil.initAction = delegate
        {
            PrivacyUtil.BathingPrivacyLOS(pawn);
        };
        toil.tickAction = delegate
        {
            PlumbingNet net = ((ThingWithComps)TargetThingA).GetComps<CompPipe>().FirstOrDefault(x => x.mode == PipeType.Water)?.pipeNet;
            // A fixture with no water pipe washes without drawing water. With a pipe, a failed
            // 0.04 pull ends the job as Incompletable before any hygiene is gained that tick.
            if (net != null && !net.PullWater(0.04f, out _))
            {
                EndJobWith(JobCondition.Incompletable);
                return;
            }
            net?.PullHotWater(0.001f);
            SanitationUtil.Hydrotherapy(pawn, TargetThingA, true);
        };
        yield return toil;
    }
}
