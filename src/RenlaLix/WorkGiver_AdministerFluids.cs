/*
 * Finds pawns who need fluids and builds a job for another pawn to give them a drink. In warden
 * work, candidates are the colony's spawned slaves and prisoners. In any other work type,
 * candidates are spawned pawns with a food need whose thirst is not Hydrated. HasJobOnThing
 * rejects self, pawns without thirst, hydrated pawns, pawns that should not be fed, and pawns that
 * cannot be reserved. It then calls TryRunJob to confirm that a drink exists. JobOnThing builds
 * the job with that same TryRunJob. The drink comes from the giver's inventory first, or else from
 * FindBestDrink searched for the patient.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace RenlaLix
{
    public class WorkGiver_AdministerFluids : WorkGiver_Scanner
    {
        public override PathEndMode PathEndMode => PathEndMode.ClosestTouch;

        public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.Pawn);

        public override Danger MaxPathDanger(Pawn pawn)
        {
            // Deadly allows paths through any danger level when reaching a patient.
            return Danger.Deadly;
        }

        public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
        {
            // Warden candidates are not filtered by thirst here; HasJobOnThing applies the thirst
            // checks later.
            if (def.workType == WorkTypeDefOf.Warden)
            {
                foreach (var pawn1 in pawn.Map.mapPawns.SlavesAndPrisonersOfColonySpawned)
                {
                    yield return pawn1;
                }
            }
            else
            {
                foreach (var pawn1 in pawn.Map.mapPawns.AllPawnsSpawned)
                {
                    // This branch needs both a food need and a thirst need; pawns missing either
                    // are skipped.
                    var thirstneed = pawn1.needs.TryGetNeed<Need_Thirst>();
                    if (pawn1.needs.food != null && thirstneed != null &&
                        thirstneed.CurCategory != ThirstCategory.Hydrated)
                    {
                        yield return pawn1;
                    }
                }
            }
        }

        public Job TryRunJob(Pawn pawn, Pawn patient, Need_Thirst thirst)
        {
            LocalTargetInfo bestTarget = null;
            // If the water bottle def is not loaded, the inventory lookup is skipped and
            // bestTarget stays invalid.
            if (DubDef.DBH_WaterBottle != null)
            {
                bestTarget = pawn.inventory.innerContainer.FirstOrDefault(x => x.def == DubDef.DBH_WaterBottle);
            }

            // A carried water bottle wins over any search; the job targets the bottle and the
            // patient, one unit.
            if (bestTarget.IsValid && bestTarget.HasThing)
            {
                var waterbottle = JobMaker.MakeJob(DubDef.DBHAdministerFluids, bestTarget.Thing, patient);
                waterbottle.count = 1;
                return waterbottle;
            }

            // The search is made for the patient, marked thirsty when the patient's level is at or
            // below zero, with a range of 9999.
            bestTarget = ClosestSanitation.FindBestDrink(pawn, patient, thirst.CurLevel <= 0, 9999f, 9999);

            if (bestTarget == null || !bestTarget.IsValid)
            {
                return null;
            }

            // Things are given one unit; a cell target yields a job with no count set.
            if (bestTarget.HasThing)
            {
                var waterbottle = JobMaker.MakeJob(DubDef.DBHAdministerFluids, bestTarget.Thing, patient);
                waterbottle.count = 1;
                return waterbottle;
            }

            return JobMaker.MakeJob(DubDef.DBHAdministerFluids, bestTarget.Cell, patient);
        }


        public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            if (!(t is Pawn patient) || patient == pawn) //Not Patient could not be interacted with    
            {
                return false;
            }

            var thirst = patient.needs.TryGetNeed<Need_Thirst>();
            if (thirst == null)
            {
                return false;
            }

            if (thirst.CurCategory == ThirstCategory.Hydrated)
            {
                return false;
            }

            // Patients that FeedPatientUtility says should not be fed are left to feed and drink
            // themselves.
            if (!FeedPatientUtility.ShouldBeFed(patient))
            {
                return false;
            }

            if (!pawn.CanReserve(t, 1, -1, null, forced))
            {
                return false;
            }

            // Builds the full job only to check that a drink source exists; the built job is
            // discarded.
            if (TryRunJob(pawn, patient, thirst) == null)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Repeats only the self and thirst checks; the hydration, feeding and reservation tests
        /// live in HasJobOnThing.
        /// </summary>
        public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            if (!(t is Pawn patient) || patient == pawn) //Not Patient could not be interacted with    
            {
                return null;
            }

            var thirst = patient.needs.TryGetNeed<Need_Thirst>();
            if (thirst == null)
            {
                return null;
            }

            return TryRunJob(pawn, patient, thirst);
        }
    }
}
