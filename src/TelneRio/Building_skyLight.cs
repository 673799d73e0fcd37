/*
 * A roof-mounted skylight that registers with the map's skylight component when spawned and
 * unregisters when despawned. Each time, it rebuilds that component's grid and marks glow and
 * ground-glow meshes dirty over its cells plus a one-cell border.
 */
using Verse;

namespace TelneRio;

public class Building_skyLight : Building, IRoofMounted
{
    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        var comp = map.GetComponent<MapComp_Skylights>();
        comp.RegisterLight(this);
        comp.RegenGrid();
        DirtyLight(map);
    }

    public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
    {
        // Map is read before base.DeSpawn, because a thing no longer spawned has no Map.
        var map = Map;
        base.DeSpawn(mode);
        var comp = map.GetComponent<MapComp_Skylights>();
        comp.DeRegisterLight(this);
        comp.RegenGrid();
        DirtyLight(map);
    }

    private void DirtyLight(Map map)
    {
        // ClipInsideMap stops the expanded border from reaching cells past the map edge.
        foreach (var c in this.OccupiedRect().ExpandedBy(1).ClipInsideMap(map))
        {
            map.glowGrid.MarkGlowGridDirty(c);
            map.mapDrawer.MapMeshDirty(c, MapMeshFlag.GroundGlow);
        }
    }

    // The skylight sits in its roof, so it goes when the roof above it is removed.
    public void Poof()
    {
        if (!Destroyed)
        {
            Destroy(DestroyMode.Deconstruct);
        }
    }
}
