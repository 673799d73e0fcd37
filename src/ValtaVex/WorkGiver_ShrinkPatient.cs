/*
 * The scan offers every spawned slave and prisoner of the colony. HasJobOnThing keeps only awake
 * prisoners the warden can reserve and reach, and JobOnThing makes a job from the JobDef named
 * ShrinkPatient that targets that pawn.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace ValtaVex
{
    /// <summary>
    /// Gives a warden a rapport chat with an awake prisoner of the colony.
    /// </summary>
    public class WorkGiver_ShrinkPatient : WorkGiver_Scanner
    {
        public override PathEndMode PathEndMode => PathEndMode.Touch;

        public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn)
        {
            return pawn.Map.mapPawns.SlavesAndPrisonersOfColonySpawned;
        }

        public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            // Slaves come from the scan but fail IsPrisonerOfColony, so they never get this job.
            return t is Pawn prisoner && prisoner.IsPrisonerOfColony && prisoner.Awake() && pawn.CanReserveAndReach(t, PathEndMode.Touch, pawn.NormalMaxDanger(), 1, -1, null, forced);
        }

        public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
        {
            return JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("ShrinkPatient"), t);
        }
    }
}
