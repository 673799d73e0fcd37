/*
 * A def whose ResolveReferences publishes its pollution lists to static fields and gathers every
 * ThingDef that carries a sauna heater comp. Each instance overwrites the statics, so the last one
 * resolved decides their values.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RenlaLix;

public class DefExtensions : Def
{
    public static List<TerrainPollutionType> TerrainPollitionTypes = new List<TerrainPollutionType>();

    public static List<ThingPollutionType> ThingPollutionTypes = new List<ThingPollutionType>();

    public static List<ThingDef> SaunaDefs = new List<ThingDef>();

    public List<TerrainPollutionType> terrains = new List<TerrainPollutionType>();

    public List<ThingPollutionType> things = new List<ThingPollutionType>();

    public override void ResolveReferences()
    {
        base.ResolveReferences();
        TerrainPollitionTypes = terrains;
        ThingPollutionTypes = things;
        SaunaDefs = DefDatabase<ThingDef>.AllDefs.Where(x => x.comps.Any(c => c is CompProperties_SaunaHeater)).ToList();
    }
}
