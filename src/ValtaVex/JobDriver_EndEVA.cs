/*
 * Job in which a pawn walks to a suit station, waits 600 ticks, and hands its EVA suit into the
 * station. The pawn is then restricted to the station's HABarea. The station target is checked for
 * destroyed, null or forbidden before the walk and during the wait.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex;

internal class JobDriver_EndEVA : JobDriver
{
    private const TargetIndex station = TargetIndex.A;

    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        yield return new Toil().FailOnDestroyedNullOrForbidden(TargetIndex.A);
        yield return Toils_Reserve.Reserve(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        yield return Toils_General.Wait(600).FailOnDestroyedNullOrForbidden(TargetIndex.A).WithProgressBarToilDelay(TargetIndex.A);
        yield return new Toil
        {
            initAction = delegate
            {
                var building_suitStation = job.GetTarget(TargetIndex.A).Thing as Building_suitStation;
                // Only apparel whose def is exactly Apparel_EVAsuit is moved. A pawn without one
                // still gets the area change below.
                if (pawn.apparel.WornApparel.FirstOrDefault(a => a.def == DubDef.Apparel_EVAsuit) is Apparel_EVAsuit eVAsuit)
                {
                    // The suit moves straight from the pawn's apparel container into the station's
                    // held things, so it is never dropped on the ground.
                    pawn.apparel.GetDirectlyHeldThings().TryTransferToContainer(eVAsuit, building_suitStation.GetDirectlyHeldThings());
                }

                // Clears the pawn's cached reachability before the area restriction changes, so
                // later pathing does not use the old results.
                pawn.Map.reachability.ClearCacheFor(pawn);
                pawn.playerSettings.AreaRestriction = building_suitStation.HABarea;
                // Marks the station cell's mesh as dirty so the station is redrawn with its
                // changed contents.
                Map.mapDrawer.MapMeshDirty(building_suitStation.Position, MapMeshFlag.Things);
            },
            defaultCompleteMode = ToilCompleteMode.Instant
        };
    }
}
