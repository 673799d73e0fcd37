/*
 * Draws the Rimatomics tab as a column of buttons, one per research project, each 30 high with a 4
 * gap between rows. Clicking a button selects its project, and the selected one is highlighted. A
 * finished project, whose CurrentStep is null, shows only its label and its button is inactive.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace Rimatomics
{
    public class MainTabWindow_Rimatomics : MainTabWindow
    {
        public override void DoWindowContents(Rect inRect)
        {
            var research = Find.World.GetComponent<RimatomicsResearch>();
            var rect = new Rect(inRect.x, inRect.y, inRect.width, 30f);
            foreach (var proj in DefDatabase<RimatomicResearchDef>.AllDefs)
            {
                var step = proj.CurrentStep;
                // An unfinished project shows its current step and that step's share done; 0.4
                // reads as 40%.
                var label = step == null ? proj.label : proj.label + ": " + step.label + " " + research.GetProgressPct(step).ToStringPercent();
                if (research.currentProj == proj)
                {
                    Widgets.DrawHighlight(rect);
                }

                if (Widgets.ButtonText(rect, label, true, true, step != null))
                {
                    research.currentProj = proj;
                }

                rect.y += 34f;
            }
        }
    }
}
