/*
 * Applies global edits to the def databases when the game resolves references for this Def
 * subclass. It registers sketch designators once loading finishes, removes RenlaLix-owned songs
 * except "EntrySong", gives that mod's things a full deconstruction refund, clears research
 * prerequisites on every ThingDef, lets any thing that accepts woody stuff also accept "Plastics",
 * and adds CargoMassStat to Mass. Every def of this type repeats these edits.
 */
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using System.Linq;
using RenlaLix;

namespace ValtaVex
{
    public class MarsDefExtensions : Def
    {
        public override void PostLoad()
        {
            base.PostLoad();
        }

        public override void ResolveReferences()
        {
            base.ResolveReferences();
            
            // Deferred until the current long event finishes, while the remaining edits run
            // immediately.
            LongEventHandler.ExecuteWhenFinished(() =>
            {
                foreach (var sketchbook in SketchFactory.HabSketches)
                    DubDef.Blueprints.resolvedDesignators.Add(sketchbook.designator);
            });

            // Iterates over a copy because Remove changes the list being enumerated.
            foreach (var songDef in DefDatabase<SongDef>.AllDefsListForReading.ToList())
            {
                if (ReferenceEquals(songDef.modContentPack, RenlaLixMod.Settings.Mod.Content) && songDef.defName != "EntrySong")
                    DefDatabase<SongDef>.Remove(songDef);
            }

            foreach (var thingDef in DefDatabase<ThingDef>.AllDefsListForReading.ToList())
            {
                if (ReferenceEquals(thingDef.modContentPack, RenlaLixMod.Settings.Mod.Content))
                {
                    thingDef.resourcesFractionWhenDeconstructed = 1f;
                }
            }

            foreach (var thingDef in DefDatabase<ThingDef>.AllDefsListForReading.ToList())
            {
                thingDef.researchPrerequisites = new List<ResearchProjectDef>();
            }

            foreach (var thingDef in DefDatabase<ThingDef>.AllDefsListForReading.ToList()
                .Where(x => x.stuffCategories != null && x.stuffCategories.Contains(StuffCategoryDefOf.Woody)))
            {
                // Runs on every resolve, so a def that already lists Plastics gets it added again.
                thingDef.stuffCategories.Add(DefDatabase<StuffCategoryDef>.GetNamed("Plastics"));
            }
            

            // The Any check keeps Mass at a single CargoMassStat even when this runs more than
            // once.
            if (!StatDefOf.Mass.parts.Any(x => x is CargoMassStat)) StatDefOf.Mass.parts.Add(new CargoMassStat());
        }
    }
}
