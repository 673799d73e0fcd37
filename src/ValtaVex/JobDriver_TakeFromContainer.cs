/*
 * A job in which a pawn walks to a container in target A and works for 300 ticks. It then drops
 * near itself the first held thing designated for removal and hauls that thing to a better storage
 * cell. The unload toil rewrites the job, setting B to the dropped thing, C to the storage cell
 * and count to its stack. The reserve and haul toils that follow depend on those values.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class JobDriver_TakeFromContainer : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return pawn.Reserve(job.targetA, job, 1, -1, null);
        }

        /// <summary>
        /// Uses A as a holder directly, or else its transporter comp.
        /// </summary>
        protected IThingHolder container =>
            (job.GetTarget(TargetIndex.A).Thing as IThingHolder) ??
            (IThingHolder)job.GetTarget(TargetIndex.A).Thing.TryGetComp<CompTransporter>();

        public override IEnumerable<Toil> MakeNewToils()
        {
            this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
            this.FailOnBurningImmobile(TargetIndex.A);
            yield return Toils_Reserve.Reserve(TargetIndex.A);
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
            yield return Toils_General.Wait(300).FailOnDestroyedNullOrForbidden(TargetIndex.A)
                .FailOnCannotTouch(TargetIndex.A, PathEndMode.Touch).WithProgressBarToilDelay(TargetIndex.A);
            yield return new Toil
            {
                initAction = delegate
                {
                    // Frees the reservation on A before the haul begins.
                    Map.reservationManager.Release(TargetThingA, GetActor(), job);
                    var dir = container.GetDirectlyHeldThings();
                    var thing = dir.FirstOrDefault(d =>
                        pawn.Map.designationManager.DesignationOn(d, DubDef.RemoveFromStorage) != null);
                    if (thing == null)
                    {
                        EndJobWith(JobCondition.Incompletable);

                        return;
                    }

                    pawn.Map.designationManager.TryRemoveDesignationOn(thing, DubDef.RemoveFromStorage);
                    // Splitting off the whole stack takes the thing out of the container so it can
                    // be spawned near the pawn.
                    GenDrop.TryDropSpawn(thing.SplitOff(thing.stackCount), pawn.Position, pawn.Map,
                        ThingPlaceMode.Near, out var haulables);
                    var currentStoragePriorityOf = StoreUtility.CurrentStoragePriorityOf(haulables);

                    if (StoreUtility.TryFindBestBetterStoreCellFor(haulables, pawn, Map, currentStoragePriorityOf,
                            pawn.Faction, out var position))
                    {
                        job.SetTarget(TargetIndex.C, position);
                        job.SetTarget(TargetIndex.B, haulables);
                        job.count = haulables.stackCount;
                        return;
                    }

                    // With no better storage cell the job ends, and the dropped thing stays on the
                    // ground.
                    EndJobWith(JobCondition.Incompletable);
                },
                defaultCompleteMode = ToilCompleteMode.Instant
            };
            yield return Toils_Reserve.Reserve(TargetIndex.B);
            yield return Toils_Reserve.Reserve(TargetIndex.C);
            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.ClosestTouch);
            yield return Toils_Haul.StartCarryThing(TargetIndex.B);
            var carryToCell = Toils_Haul.CarryHauledThingToCell(TargetIndex.C, PathEndMode.ClosestTouch);
            yield return carryToCell;
            yield return Toils_Haul.PlaceHauledThingInCell(TargetIndex.C, carryToCell, true);
        }

        private bool Check(Thing d)
        {
            return pawn.Map.designationManager.DesignationOn(d, DubDef.RemoveFromStorage) != null;
        }
    }
}
