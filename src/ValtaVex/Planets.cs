/*
 * At load, each static field is bound to the PlanetDef whose defName equals the field name. The
 * static constructor lets RimWorld warn if a field is read before that binding.
 */
using RimWorld;
using Verse;

namespace ValtaVex
{
    [DefOf]
    public class Planets
    {
        public static PlanetDef Earth;
        public static PlanetDef Mars;
        public static PlanetDef Europa;
        public static PlanetDef Moon;
        public static PlanetDef Jupiter;
        static Planets()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(Planets));
        }
    }
}
