/*
 * A Def from DefDatabase holding letter text tagged with a mission phase and a failure flag; Named
 * looks one up by defName without failing, and AllOf filters all of them by both tags.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace ValtaVex
{
    public class ShipEventDef : Def
    {
        public string letterText;
        public missionStatus phase;
        public bool failure;

        public static ShipEventDef Named(string defName)
        {
            return DefDatabase<ShipEventDef>.GetNamedSilentFail(defName);
        }

        public static IEnumerable<ShipEventDef> AllOf(missionStatus phase, bool failure)
        {
            return DefDatabase<ShipEventDef>.AllDefs.Where(x => x.phase == phase && x.failure == failure);
        }
    }
}
