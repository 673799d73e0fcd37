using RimWorld;
using Verse;

namespace Rimatomics
{
    public class CompResearchFacility : ThingComp
    {
        public float Progress = 15000f;
        public float Fails = 0.0001f;
        public CompPowerTrader powerComp;

        public bool IsSafe => !parent.IsBrokenDown();

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            powerComp = parent.TryGetComp<CompPowerTrader>();
        }

        // A mishap ends the session; the chance per tick falls with skill and is gone at level 20.
        public bool Used(int skill, float fails)
        {
            return Rand.Chance(fails * (20 - skill) / 20f);
        }

        public override void PostExposeData()
        {
            Scribe_Values.Look(ref Progress, "Progress", 15000f);
        }
    }
}
