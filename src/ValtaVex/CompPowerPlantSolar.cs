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
            if (parent.IsHashIntervalTick(250))
            {
                dirtTracker = Mathf.Min(1f, dirtTracker + DubUtils.DustComp(parent.Map).DustGrid.ValueAtFloat(parent.Position) * 0.0001f);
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
