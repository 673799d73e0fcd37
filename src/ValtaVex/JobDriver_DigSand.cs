/*
 * Floor job that digs sand from a designated cell. It yields 30 bags near the target and turns icy
 * regolith into plain regolith.
 */
using RimWorld;
using Verse;

namespace ValtaVex;

public class JobDriver_DigSand : JobDriver_AffectFloor
{
    public override int BaseWorkAmount => 160;

    public override DesignationDef DesDef => DubDef.DigSand;

    public override StatDef SpeedStat => StatDefOf.ConstructionSpeed;

    public override void DoEffect(IntVec3 c)
    {
        // Icy regolith gives ice sand bags and is downgraded to Regolith, so each cell yields ice
        // only once.
        if (Map.terrainGrid.TerrainAt(c) == DubDef.IcyRegolith)
        {
            var thing = ThingMaker.MakeThing(DubDef.IceSandBag);
            thing.stackCount = 30;
            GenPlace.TryPlaceThing(thing, TargetLocA, Map, ThingPlaceMode.Near);

            Map.terrainGrid.SetTerrain(c, DubDef.Regolith);
            return;
        }

        {
            var thing = ThingMaker.MakeThing(DubDef.SandBag);
            thing.stackCount = 30;
            GenPlace.TryPlaceThing(thing, TargetLocA, Map, ThingPlaceMode.Near);
        }
    }
}
