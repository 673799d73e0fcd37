/*
 * Keeps the chosen project and the raw progress per step for the whole world, and saves both.
 * GetProgressPct divides stored progress by the step's Cost and clamps it to 0..1. A missing entry
 * therefore reads 0, and overshoot reads 1: 150 on a cost of 100 gives 1.
 */
using System.Collections.Generic;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace Rimatomics
{
    public class RimatomicsResearch : WorldComponent
    {
        public RimatomicResearchDef currentProj;
        public Dictionary<ResearchStepDef, float> progress = new Dictionary<ResearchStepDef, float>();

        public RimatomicsResearch(World world) : base(world)
        {
        }

        public float GetProgressPct(ResearchStepDef step)
        {
            return Mathf.Clamp01((progress.TryGetValue(step, out var p) ? p : 0f) / step.Cost);
        }

        public override void ExposeData()
        {
            Scribe_Defs.Look(ref currentProj, "currentProj");
            Scribe_Collections.Look(ref progress, "progress", LookMode.Def, LookMode.Value);
            // A save without the progress node leaves the field null after loading; this puts an
            // empty dictionary in its place.
            progress ??= new Dictionary<ResearchStepDef, float>();
        }
    }
}
