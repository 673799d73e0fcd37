/*
 * A bench that turns work done at it into progress on the world-wide Rimatomics research. Each
 * call adds scaled progress to the current project's first unfinished step, and clears the project
 * once it has no step left.
 */
using Verse;

namespace Rimatomics
{
    public class Building_RimatomicsResearchBench : Building
    {
        public RimatomicsResearch Research => Find.World.GetComponent<RimatomicsResearch>();

        public RimatomicResearchDef currentProj => Research.currentProj;

        public void ResearchPerformed(float amount, Pawn researcher, Building_RimatomicsResearchBench bench)
        {
            // The null-conditional also covers the case where no project is selected.
            var step = currentProj?.CurrentStep;
            if (step == null)
            {
                return;
            }

            Research.progress.TryGetValue(step, out var p);
            // A step with no entry yet starts from 0. For example, 100 work at a speed factor of 1
            // adds 0.825, so a step costing 100 needs about 121 such calls.
            Research.progress[step] = p + amount * 0.00825f * Find.Storyteller.difficulty.researchSpeedFactor;
            // A finished project leaves the bench idle until another one is chosen.
            if (currentProj.CurrentStep == null)
            {
                Research.currentProj = null;
            }
        }
    }
}
