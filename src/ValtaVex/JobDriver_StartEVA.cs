/*
 * A job driver sends a pawn to a suit station and makes it wait 600 ticks under a progress bar.
 * The pawn then takes every Apparel held in the station. Afterwards the pawn is confined to the
 * station's EVA area. The station is target A, and both the reservation and each fail check use
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;


namespace ValtaVex
{
	internal class JobDriver_StartEVA : JobDriver
	{
		private const TargetIndex station = TargetIndex.A;
		public override bool TryMakePreToilReservations(bool errorOnFailed)
		{
			return pawn.Reserve(job.targetA, job);
		}

		public override IEnumerable<Toil> MakeNewToils()
		{
			yield return new Toil().FailOnDestroyedNullOrForbidden(station);
			yield return Toils_Reserve.Reserve(station);
			yield return Toils_Goto.GotoThing(station, PathEndMode.Touch);
			// The wait toil has its own fail check, so the job aborts if the station is destroyed
			// or forbidden during the 600 ticks.
			yield return ToilEffects.WithProgressBarToilDelay(Toils_General.Wait(600).FailOnDestroyedNullOrForbidden(station), station);
			Toil toil = new Toil();
			toil.initAction = delegate
			{
				var stat = job.GetTarget(station).Thing as Building_suitStation;
				// ToList snapshots the container first, because each transfer removes an item from
				// the collection being looped over.
				foreach (var apparel in stat.GetDirectlyHeldThings().OfType<Apparel>().ToList())
				{
					stat.GetDirectlyHeldThings().TryTransferToContainer(apparel, pawn.apparel.GetDirectlyHeldThings());

					// Only a player-ordered job marks the gear as forced, so the pawn's outfit
					// policy will not strip it afterwards.
					if (job.playerForced)
						this.pawn.outfits.forcedHandler.SetForced(apparel, true);
				}
				
				// The reachability cache for the pawn is cleared before its area restriction
				// changes, since cached reach results may no longer hold.
				pawn.Map.reachability.ClearCacheFor(pawn);
				pawn.playerSettings.AreaRestriction = stat.EVAarea;
				// The Things mesh at the station is marked dirty so the station is redrawn without
				// the apparel it just handed over.
				Map.mapDrawer.MapMeshDirty(stat.Position, MapMeshFlag.Things);
			};
			toil.defaultCompleteMode = ToilCompleteMode.Instant;
			yield return toil;
		}
	}
}
