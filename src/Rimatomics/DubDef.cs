/*
 * Fields that RimWorld's DefOf loading fills at startup with the def whose name and type match
 * each field.
 */
using RimWorld;
using Verse;

namespace Rimatomics
{
    [DefOf]
    public static class DubDef
    {
        public static MainButtonDef Rimatomics;
        public static WorkTypeDef Research, Crafting, Construction;
        public static StatDef CraftingResearchSpeed, ConstructionResearchSpeed;
        public static EffecterDef RimatomicsResearchEffect;
        public static JobDef RimatomicsResearch, GenericResearch;
    }
}
