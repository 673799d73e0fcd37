/*
 * A research project as an ordered list of steps; its current step is the first below 100%
 * progress, or null once all are done.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace Rimatomics
{
    public class RimatomicResearchDef : Def
    {
        public List<ResearchStepDef> Steps = new List<ResearchStepDef>();

        public ResearchStepDef CurrentStep => Steps.FirstOrDefault(s => Find.World.GetComponent<RimatomicsResearch>().GetProgressPct(s) < 1f);
    }
}
