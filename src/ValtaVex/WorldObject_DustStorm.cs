/*
 * World-map dust storm that moves from its spawn tile to a destination tile over period ticks,
 * then applies storm weather to the map there. Tick advances the travelled fraction, DrawPos
 * interpolates along the globe between the two tile centres, and Draw renders one shared sphere
 * mesh. Arrived picks normal or major weather from the big flag, then removes the storm.
 */
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace ValtaVex;

[StaticConstructorOnStartup]
public class WorldObject_DustStorm : WorldObject
{
    [TweakValue("_Mars", 1f, 1.1f)] public static float StormAltitude = 1.001f;

    public static Mesh mesh;

    public bool big;

    public int destinationTile = -1;

    private int initialTile = -1;

    public int period;

    private float traveledPct;

    public bool wandering = true;

    private Vector3 Start => Find.WorldGrid.GetTileCenter(initialTile);

    private Vector3 End => Find.WorldGrid.GetTileCenter(destinationTile);

    public override Vector3 DrawPos => Vector3.Slerp(Start, End, traveledPct);

    public override void PostAdd()
    {
        base.PostAdd();
        // The tile at the moment of adding becomes the fixed start point, so Tile has to be set
        // before the storm is added, as the incidents do.
        initialTile = Tile;
    }

    public override void Draw()
    {
        base.Draw();
        if (mesh == null)
            mesh = MeshFactory.OctahedronSphereCreator.Create(4, 100f);
        var rotation = Quaternion.LookRotation(-DrawPos);
        var matrix4x = default(Matrix4x4);
        matrix4x.SetTRS(Vector3.zero, rotation, Vector3.one * StormAltitude);
        Graphics.DrawMesh(mesh, matrix4x, GraphicsCache.dust_storm, WorldCameraManager.WorldLayer);
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref big, "big");
        Scribe_Values.Look(ref wandering, "wandering", true);
        Scribe_Values.Look(ref period, "period");
        Scribe_Values.Look(ref initialTile, "initialTile");
        Scribe_Values.Look(ref traveledPct, "traveledPct");
        Scribe_Values.Look(ref destinationTile, "destinationTile");
    }

    public override void Tick()
    {
        base.Tick();
        // Each tick adds 1/period, so with a period of 60000 the storm arrives after about 60000
        // ticks.
        traveledPct += 1f / period;
        if (traveledPct >= 1f)
        {
            traveledPct = 1f;
            Arrived();
        }
    }

    private void Arrived()
    {
        // If no map exists at the destination, the storm is still removed, with no effect.
        var map = Current.Game.FindMap(destinationTile);
        if (map != null)
        {
            if (big)
            {
                map.weatherManager.TransitionTo(DubDef.MajorDustStorm);
                map.GetComponent<MapComp_Dust>().NewStorm();
            }
            else
            {
                map.weatherManager.TransitionTo(DubDef.DustStorm);
                map.GetComponent<MapComp_Dust>().NewStorm();
            }
        }

        Find.WorldObjects.Remove(this);
    }
}
