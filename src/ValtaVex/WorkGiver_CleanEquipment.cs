/*
 * A work giver that offers CleanEquipment jobs on buildings with a CompPowerPlantSolar whose
 * dirtTracker is above zero. The nearby scan covers all artificial buildings for 4 regions, after
 * which the global search lists only SolarGenerator things.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    public class WorkGiver_CleanEquipment : WorkGiver_Scanner
    {
        public override PathEndMode PathEndMode
        {
            get
            {
                return PathEndMode.Touch;
            }
        }

        public override ThingRequest PotentialWorkThingRequest
        {
            get
            {
                return ThingRequest.ForGroup(ThingRequestGroup.BuildingArtificial);
            }
        }
        public override int MaxRegionsToScanBeforeGlobalSearch
        {
            get
            {
                return 4;
            }
        }

        public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
        {
            return pawn.Map.listerThings.ThingsOfDef(ThingDefOf.SolarGenerator);
        }
        public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            CompPowerPlantSolar comp = t.TryGetComp<CompPowerPlantSolar>();
            if (comp == null)
            {
                return false;
            }
            // A dirtTracker of zero or below means there is nothing to clean.
            if (comp.dirtTracker <= 0)
			{
                return false;
            }
            // The pawn must be able to reach the target and reserve it as its single claimant,
            // within the pawn's normal maximum danger.
            return pawn.CanReserveAndReach(t, PathEndMode.ClosestTouch, pawn.NormalMaxDanger(), 1);
        }

        public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            Job job = JobMaker.MakeJob(DubDef.CleanEquipment, t);
            return job;
        }
    }
}
