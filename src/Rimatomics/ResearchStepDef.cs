/*
 * One research step: the work type that performs it, its progress cost and the facilities it
 * needs. It can be researched when power status is ignored, when the bench has no power trader, or
 * when that power is on.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace Rimatomics
{
    public class ResearchStepDef : Def
    {
        public WorkTypeDef WorkType;
        public float Cost = 100f;
        public List<ThingDef> requiredResearchFacilities;

        public bool CanBeResearchedAt(Building_RimatomicsResearchBench bench, bool ignoreResearchBenchPowerStatus)
        {
            return ignoreResearchBenchPowerStatus || bench.TryGetComp<CompPowerTrader>() is not CompPowerTrader power || power.PowerOn;
        }
    }
}
