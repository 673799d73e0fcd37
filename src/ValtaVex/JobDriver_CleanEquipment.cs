/*
 * Job in which a pawn walks to a solar panel and scrubs it until its dirtTracker reaches zero. The
 * job fails if the target despawns, becomes forbidden or leaves the home area.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex;

public class JobDriver_CleanEquipment : JobDriver
{
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
        // Checked throughout the job, so if the home area is edited to exclude the panel, the pawn
        // stops partway.
        this.FailOn(() => !Map.areaManager.Home[TargetThingA.Position]);

        yield return Toils_Reserve.Reserve(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);

        var cleaning = new Toil
        {
            tickAction = delegate
            {
                // Each tick calls makePanelClean with 0.001 on the target's CompPowerPlantSolar.
                var pan = TargetThingA.TryGetComp<CompPowerPlantSolar>();
                pan.makePanelClean(0.001f);
                if (pan.dirtTracker <= 0)
                {
                    EndJobWith(JobCondition.Succeeded);
                }
            },
            defaultCompleteMode = ToilCompleteMode.Never
        };
        cleaning.WithEffect(EffecterDefOf.Clean, TargetIndex.A);
        cleaning.PlaySustainerOrSound(() => SoundDefOf.Interact_CleanFilth);
        yield return cleaning;
    }
}
