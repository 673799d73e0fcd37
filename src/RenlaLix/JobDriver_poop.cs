/*
 * Runs the sick-defecation job as a single toil. The toil picks a nearby standable cell, stores it
 * as target A, and holds the pawn there for a random duration. Every 150 ticks it leaves filth and
 * drains food. The toil never completes on its own. The tick action ends it through
 * ReadyForNextToil once ticksLeft runs out, and a finish action applies contamination.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobDriver_Poop : JobDriver
{
    private int ticksLeft;

    public override bool TryMakePreToilReservations(bool errorOnFailed)
    {
        return pawn.Reserve(job.targetA, job);
    }

    public override void ExposeData()
    {
        base.ExposeData();
        // Saved so a loaded game resumes the remaining duration instead of restarting it.
        Scribe_Values.Look(ref ticksLeft, "ticksLeft");
    }

    public override IEnumerable<Toil> MakeNewToils()
    {
        var toil = new Toil
        {
            initAction = delegate
            {
                PrivacyUtil.ToiletPrivacyLOS(pawn, 7);
                Rand.PushState();
                ticksLeft = Rand.Range(300, 900);
                Rand.PopState();
                int num = 0;
                IntVec3 intVec;
                while (true)
                {
                    // Indexes 0 to 8 cover the pawn's cell and its eight neighbours. After 12
                    // failed tries, the 13th pass falls back to the pawn's own position.
                    intVec = pawn.Position + GenAdj.AdjacentCellsAndInside[Rand.Range(0, 9)];
                    num++;
                    if (num > 12)
                    {
                        intVec = pawn.Position;
                        break;
                    }

                    if (intVec.InBounds(pawn.Map) && intVec.Standable(pawn.Map))
                    {
                        break;
                    }
                }

                // target A is overwritten here, so the filth, the effect and the finish logic all
                // use the chosen cell rather than the reserved target.
                pawn.CurJob.targetA = intVec;
                pawn.rotationTracker.FaceCell(intVec);
                pawn.pather.StopDead();
            },
            tickAction = delegate
            {
                // This fires whenever ticksLeft is 149 more than a multiple of 150. A run that
                // starts at 600 fires at 449, 299 and 149, three times in all.
                if (ticksLeft % 150 == 149)
                {
                    FilthMaker.TryMakeFilth(pawn.CurJob.targetA.Cell, Map, ThingDefOf.Filth_Vomit,
                        pawn.LabelIndefinite());
                    // Each hit removes 4% of max food, but only while food is above 10%. Food can
                    // therefore dip at most one step below that line.
                    if (pawn.needs?.food != null && pawn.needs.food.CurLevelPercentage > 0.1f)
                    {
                        pawn.needs.food.CurLevel -= pawn.needs.food.MaxLevel * 0.04f;
                    }
                }

                ticksLeft--;
                if (ticksLeft <= 0)
                {
                    ReadyForNextToil();
                }
            },
            defaultCompleteMode = ToilCompleteMode.Never
        };
        toil.AddFinishAction(delegate
        {
            SanitationUtil.ContaminationFromCellForPawn(pawn, pawn.Position);
            PrivacyUtil.ToiletPrivacyLOS(pawn, 7);
        });
        toil.WithEffect(DefDatabase<EffecterDef>.GetNamed("Fecal"), TargetIndex.A);
        toil.PlaySustainerOrSound(() => SoundDefOf.Vomit);
        yield return toil;
    }
}
