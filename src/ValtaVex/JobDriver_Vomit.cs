/*
 * Makes the pawn stop where it is and vomit for a random span of roughly 300 to 900 ticks. Its
 * single toil first picks a standable cell on or next to the pawn as target A. Every 150 ticks it
 * drops vomit filth there unless the pawn is suited, and drains 4% of max food while food is above
 * 10%. The toil never completes by itself; it ends once ticksLeft reaches zero.
 */
using System;
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;
using UnityEngine;

namespace ValtaVex
{
    public class JobDriver_Vomit : JobDriver
    {
        /// <summary>
        /// Only ticksLeft is saved; suited is worked out again when the toils are built.
        /// </summary>
        private bool suited;

        private int ticksLeft;

        public override void ExposeData()
		{
			base.ExposeData();
			Scribe_Values.Look<int>(ref this.ticksLeft, "ticksLeft", 0, false);
		}

		public override bool TryMakePreToilReservations(bool errorOnFailed)
		{
			return true;
		}

		public override IEnumerable<Toil> MakeNewToils()
        {
			this.suited = DubUtils.SuitedUp(pawn);
			Toil toil = new Toil();
			toil.initAction = delegate ()
			{
				this.ticksLeft = Rand.Range(300, 900);
				for (int i = 0; i < 12; i++)
				{
					// Up to 12 random picks from the 9 cells around and including the pawn; the
					// first in-bounds standable cell wins, otherwise the pawn's own cell is used.
					IntVec3 c = this.pawn.Position + GenAdj.AdjacentCellsAndInside[Rand.Range(0, 9)];
					if (c.InBounds(this.pawn.Map) && c.Standable(this.pawn.Map))
					{
						this.pawn.CurJob.targetA = c;
						this.pawn.pather.StopDead();
						this.suited = DubUtils.SuitedUp(pawn);
						return;
					}
				}
				IntVec3 position = this.pawn.Position;
				this.pawn.CurJob.targetA = position;
				this.pawn.pather.StopDead();
				this.suited = DubUtils.SuitedUp(pawn);
			};
			toil.tickAction = delegate ()
			{
				// Example: starting from 700, filth and food loss happen at 599, 449, 299 and 149.
				if (this.ticksLeft % 150 == 149)
				{
					if (!this.suited)
					{
						FilthMaker.TryMakeFilth(this.pawn.CurJob.targetA.Cell, Map, ThingDefOf.Filth_Vomit, this.pawn.LabelIndefinite(), 1);
					}
					if (this.pawn.needs.food.CurLevelPercentage > 0.1f)
					{
						this.pawn.needs.food.CurLevel -= this.pawn.needs.food.MaxLevel * 0.04f;
					}
				}
				this.ticksLeft--;
				if (this.ticksLeft <= 0)
				{
					this.ReadyForNextToil();
					TaleRecorder.RecordTale(TaleDefOf.Vomited, new object[]
					{
						this.pawn
					});
				}
			};
			// Only the ReadyForNextToil call in the tick action ends this toil.
			toil.defaultCompleteMode = ToilCompleteMode.Never;
			if (!this.suited)
			{
				toil.WithEffect(EffecterDefOf.Vomit, TargetIndex.A);
			}
			toil.PlaySustainerOrSound(() => SoundDefOf.Vomit, 1f);
			yield return toil;
		}
	}
}
