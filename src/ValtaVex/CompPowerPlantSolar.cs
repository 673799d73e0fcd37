/*
 * A solar plant whose output falls with dust on its panel. dirtTracker runs from 0 to 1 and cuts
 * output by that share, so 0.25 leaves 75%. Every 250 ticks during either dust storm, an unroofed
 * panel gains 0.005. Going from clean to fully covered takes 200 such steps, or 50000 ticks.
 * makePanelClean removes dirt, stopping at zero.
 */
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class CompPowerPlantSolar : RimWorld.CompPowerPlantSolar
    {
        public float dirtTracker;

        public override float DesiredPowerOutput => base.DesiredPowerOutput * (1f - dirtTracker);

        public override void CompTick()
        {
            base.CompTick();
            var weather = parent.Map.weatherManager.curWeather;
            // IsHashIntervalTick offsets the interval by the thing's hash, so panels do not all
            // update on the same tick.
            if (parent.IsHashIntervalTick(250) && (weather == DubDef.DustStorm || weather == DubDef.MajorDustStorm) && !parent.Position.Roofed(parent.Map))
            {
                dirtTracker = Mathf.Min(1f, dirtTracker + 0.005f);
            }
        }

        public void makePanelClean(float amount)
        {
            dirtTracker = Mathf.Max(0f, dirtTracker - amount);
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            Scribe_Values.Look(ref dirtTracker, "dirtTracker");
        }
    }
}
