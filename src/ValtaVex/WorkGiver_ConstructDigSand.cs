/*
 * A floor work giver for cells designated "DigSand" that returns a job of the JobDef named
 * "DigSand" on the cell. Both defs are looked up by name on each call.
 */
using Verse;
using Verse.AI;
using RimWorld;

namespace ValtaVex
{
    public class WorkGiver_ConstructDigSand : WorkGiver_ConstructAffectFloor
    {
        public override DesignationDef DesDef
        {
            get
            {
                return DefDatabase<DesignationDef>.GetNamed("DigSand");
            }
        }

        public override Job JobOnCell(Pawn pawn, IntVec3 c, bool forced = false)
        {

            return new Job(DefDatabase<JobDef>.GetNamed("DigSand"), c);
        }
    }
}
