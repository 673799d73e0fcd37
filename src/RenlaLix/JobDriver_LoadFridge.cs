/*
 * Carries food into a fridge. The job fails whenever the fridge has no space, and it sets the
 * carry count to the space left. It then reserves and picks up the food, possibly gathering more
 * nearby, walks to the fridge and, after a 10-tick wait, hands the food to LoadFood.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobDriver_LoadFridge : JobDriver
{
    private const TargetIndex CoreInd = TargetIndex.A;

    private const TargetIndex FuelInd = TargetIndex.B;
    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        // Only the fridge is reserved here; the food is reserved later, inside the toils.
        return pawn.Reserve(job.targetA, job);
    }

    public Building_Fridge fridge => (Building_Fridge)job.GetTarget(TargetIndex.A).Thing;
    public Thing Food => job.GetTarget(TargetIndex.B).Thing;

    public override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
        this.FailOnBurningImmobile(TargetIndex.A);
        // Unlike the composter job, running out of space fails this job instead of ending it as
        // succeeded.
        AddFailCondition(delegate { return !fridge.HasSpace; });
        yield return Toils_Reserve.Reserve(TargetIndex.A);
        // Picks up no more than the fridge can take; for example, SpaceLeft 8 against a stack of
        // 20 carries 8.
        yield return Toils_General.DoAtomic(delegate { job.count = fridge.SpaceLeft; });
        var reserveMaterial = Toils_Reserve.Reserve(TargetIndex.B);
        yield return reserveMaterial;
        yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.ClosestTouch)
            .FailOnSomeonePhysicallyInteracting(TargetIndex.B).FailOnDespawnedNullOrForbidden(TargetIndex.B);
        yield return Toils_Haul.StartCarryThing(TargetIndex.B, false, true).FailOnDestroyedNullOrForbidden(TargetIndex.B);
        yield return Toils_Haul.CheckForGetOpportunityDuplicate(reserveMaterial, TargetIndex.B, TargetIndex.None, true);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        yield return Toils_General.Wait(10).FailOnDestroyedNullOrForbidden(TargetIndex.B)
            .FailOnDestroyedNullOrForbidden(TargetIndex.A);
        yield return new Toil
        {
            initAction = delegate
            {
                fridge.LoadFood(Food);
                // After the fridge has taken the food, it is removed from the pawn's carry
                // container so the pawn is no longer holding it.
                pawn.carryTracker.innerContainer.Remove(Food);
            },
            defaultCompleteMode = ToilCompleteMode.Instant
        };
    }
}
