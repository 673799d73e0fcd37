/*
 * Hauls composting material into a composter. The job sets its carry count to the composter's free
 * space, reserves and picks up the material, and may gather more of the same nearby. It then walks
 * to the composter, waits 200 ticks and calls AddMaterial. An end condition checked for the whole
 * job finishes it as succeeded as soon as no space is left.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace RenlaLix;

internal class JobDriver_LoadComposter : JobDriver
{
    private const TargetIndex BarrelInd = TargetIndex.A;

    private const TargetIndex WortInd = TargetIndex.B;

    private const int Duration = 200;

    public Building_Composter Barrel => (Building_Composter)job.GetTarget(TargetIndex.A).Thing;

    public Thing CompostingMaterial => job.GetTarget(TargetIndex.B).Thing;

    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(Barrel, job, 1, -1, null) && pawn.Reserve(CompostingMaterial, job, 1, -1, null);
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
        this.FailOnBurningImmobile(TargetIndex.A);
        // Reaching zero free space ends the job as Succeeded rather than failed.
        AddEndCondition(delegate
            { return Barrel.SpaceLeftForCompostingMaterial > 0 ? JobCondition.Ongoing : JobCondition.Succeeded; });
        // Capping job.count at the free space means at most that much is picked up; for example,
        // 12 free slots and a stack of 30 gives 12.
        yield return Toils_General.DoAtomic(delegate { job.count = Barrel.SpaceLeftForCompostingMaterial; });
        var reserveMaterial = Toils_Reserve.Reserve(TargetIndex.B);
        yield return reserveMaterial;
        yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.ClosestTouch)
            .FailOnSomeonePhysicallyInteracting(TargetIndex.B).FailOnDespawnedNullOrForbidden(TargetIndex.B);
        yield return Toils_Haul.StartCarryThing(TargetIndex.B, false, true).FailOnDestroyedNullOrForbidden(TargetIndex.B);
        // Jumps back to the reservation toil to pick up more of the same material when an
        // opportunity exists.
        yield return Toils_Haul.CheckForGetOpportunityDuplicate(reserveMaterial, TargetIndex.B, TargetIndex.None, true);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        yield return Toils_General.Wait(200).FailOnDestroyedNullOrForbidden(TargetIndex.B)
            .FailOnDestroyedNullOrForbidden(TargetIndex.A).FailOnCannotTouch(TargetIndex.A, PathEndMode.Touch)
            .WithProgressBarToilDelay(TargetIndex.A);
        // The material is added once the wait completes; any failure during the wait skips this
        // toil.
        yield return new Toil
        {
            initAction = delegate { Barrel.AddMaterial(CompostingMaterial); },
            defaultCompleteMode = ToilCompleteMode.Instant
        };
    }
}
