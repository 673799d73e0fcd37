/*
 * Offers work to refill an EVA suit held in a suit station once the suit's nutrients reach zero.
 * HasJobOnThing filters stations by suit presence, empty nutrients, reservability and a reachable
 * ration source; JobOnThing repeats the search and builds a job with the source as target A and
 * the station as target B.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex;

public class WorkGiver_LoadPasteToSuit : WorkGiver_Scanner
{
	public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForDef(DubDef.SuitStation);

	public override PathEndMode PathEndMode => PathEndMode.ClosestTouch;

	public override Danger MaxPathDanger(Pawn pawn)
	{
		return Danger.Deadly;
	}

	/// <summary>
	/// Scans the map's suit stations; HasJobOnThing rejects any station not holding a suit.
	/// </summary>
	public override System.Collections.Generic.IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
	{
		return pawn.Map.listerThings.ThingsOfDef(DubDef.SuitStation);
	}

	public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
	{
		// The property pattern matches only suit stations whose EVAsuit is set.
		if (!(t is Building_suitStation { EVAsuit: not null } building_suitStation))
		{
			return false;
		}
		if (building_suitStation.EVAsuit.nutrients > 0f)
		{
			return false;
		}
		if (!pawn.CanReserve(t, 1, -1, null, forced))
		{
			return false;
		}
		if (!FindPaste(pawn, out var _))
		{
			// Records why the station was skipped when no ration source is reachable.
			JobFailReason.Is("NoFood".Translate());
			return false;
		}
		return true;
	}

	private bool FindPaste(Pawn pawn, out Thing thing)
	{
		// A candidate is either a dispenser that can produce a ration pack or a ration pack item,
		// and must be unforbidden and reservable; the 9999 radius covers the whole map.
		thing = GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, ThingRequest.ForGroup(ThingRequestGroup.FoodSourceNotPlantOrTree), PathEndMode.ClosestTouch, TraverseParms.For(pawn, Danger.Deadly), 9999f, (Thing x) => ((!(x is IFoodDispenser dispenser)) ? (x.def == DubDef.RationPack) : dispenser.HasStockFor(DubDef.RationPack)) && (!x.IsForbidden(pawn) && pawn.CanReserve(x)));
		return thing != null;
	}

	public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
	{
		Building_suitStation building_suitStation = t as Building_suitStation;
		if (FindPaste(pawn, out var thing))
		{
			Job job = JobMaker.MakeJob(DubDef.LoadPasteToSuit);
			job.targetA = thing;
			job.targetB = building_suitStation;
			// Only one ration pack is carried per job.
			job.count = 1;
			return job;
		}
		return null;
	}
}
