/*
 * Finds containers holding things marked with the remove-from-storage designation and gives a job
 * to take them out. PotentialWorkThingsGlobal walks every designation of that def and yields the
 * holder of each marked thing; HasJobOnThing confirms the candidate can be reserved and still
 * directly holds a designated thing.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex;

public class WorkGiver_TakeFromContainer : WorkGiver_Scanner
{
	public override PathEndMode PathEndMode => PathEndMode.ClosestTouch;

	public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
	{
		foreach (Designation des in pawn.Map.designationManager.allDesignations)
		{
			if (des.def != DubDef.RemoveFromStorage)
			{
				continue;
			}
			if (des.target.Thing.GetInnerIfMinified() is MinifiedThing minifiedThing)
			{
				// A transporter comp is not a Thing, so its parent is yielded instead.
				if (minifiedThing.ParentHolder is CompTransporter compTransporter)
				{
					yield return compTransporter.parent;
				}
				if (minifiedThing.ParentHolder is Thing item)
				{
					yield return item;
				}
			}
			else
			{
				if (des.target.Thing.ParentHolder is CompTransporter compTransporter2)
				{
					yield return compTransporter2.parent;
				}
				if (des.target.Thing.ParentHolder is Thing item2)
				{
					yield return item2;
				}
			}
		}
	}

	public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
	{
		// A container that is itself a thing holder is checked first; if none of its held things
		// is designated, the transporter check below still runs.
		if (t is IThingHolder thingHolder)
		{
			if (!pawn.CanReserve(t, 1, -1, null, forced))
			{
				return false;
			}
			foreach (Thing item in thingHolder.GetDirectlyHeldThings())
			{
				if (pawn.Map.designationManager.DesignationOn(item, DubDef.RemoveFromStorage) != null)
				{
					return true;
				}
			}
		}
		// Things with comps but no transporter comp give no job.
		if (t is ThingWithComps thingWithComps)
		{
			CompTransporter comp = thingWithComps.GetComp<CompTransporter>();
			if (comp == null)
			{
				return false;
			}
			if (!pawn.CanReserve(t, 1, -1, null, forced))
			{
				return false;
			}
			foreach (Thing directlyHeldThing in comp.GetDirectlyHeldThings())
			{
				if (pawn.Map.designationManager.DesignationOn(directlyHeldThing, DubDef.RemoveFromStorage) != null)
				{
					return true;
				}
			}
		}
		// Things that are neither holders nor transporters, or hold nothing designated, give no
		// job.
		return false;
	}

	public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
	{
		return new Job(DubDef.TakeFromContainer, t);
	}
}
