// Stand-in for the game host (RimWorld): only what this program calls.
using Verse;

namespace RimWorld
{
    public static partial class HediffDefOf
    {
        public static HediffDef FoodPoisoning;
    }
}
