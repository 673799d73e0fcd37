// Stand-in for the game host (RimWorld.Planet): only what this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace RimWorld.Planet
{
    public enum WorldRenderMode { None, Planet }

    public partial class WorldRenderer
    {
        public WorldRenderMode wantedMode;
        public List<WorldLayer> layers = GenTypes.AllSubclassesNonAbstract(typeof(WorldLayer)).Select(t => (WorldLayer)Activator.CreateInstance(t)).ToList();
        public void DrawWorldLayers() { foreach (WorldLayer l in layers) l.Render(); }
        public void RegenerateAllLayersNow() { foreach (WorldLayer l in layers) foreach (object _ in l.Regenerate()) { } }
        public IEnumerable RegenerateDirtyLayersNow_Async()
        {
            foreach (WorldLayer l in layers.Where(l => l.dirty).ToList())
                foreach (object step in l.Regenerate()) yield return step;
        }
    }

    public abstract partial class WorldLayer
    {
        public List<LayerSubMesh> subMeshes = new List<LayerSubMesh>();
        public bool dirty = true;
        public virtual int Layer => WorldCameraManager.WorldLayer;
        public virtual Quaternion Rotation => Quaternion.identity;
        public virtual IEnumerable Regenerate()
        {
            dirty = false;
            subMeshes.Clear();
            yield break;
        }
        public LayerSubMesh GetSubMesh(Material material)
        {
            LayerSubMesh sm = subMeshes.FirstOrDefault(s => s.material == material);
            if (sm == null) subMeshes.Add(sm = new LayerSubMesh(new Mesh(), material));
            return sm;
        }
        public void FinalizeMesh(MeshParts tags) { foreach (LayerSubMesh sm in subMeshes) if (sm.verts.Count > 0) sm.FinalizeMesh(tags); }
        /// <summary>
        /// Draws nothing, unlike RimWorld, where each layer draws its submeshes every frame.
        /// </summary>
        public void Render() { }
    }

    public partial class WorldLayer_Terrain : WorldLayer { }
    public partial class WorldLayer_Stars : WorldLayer { }
    public partial class WorldLayer_UngeneratedPlanetParts : WorldLayer { }
    public partial class WorldLayer_Hills : WorldLayer { }
    public partial class WorldLayer_Sun : WorldLayer { }

    public static partial class WorldRendererUtility
    {
        public static bool WorldRenderedNow => Find.World != null && Find.World.renderer.wantedMode != WorldRenderMode.None;
        public static bool HiddenBehindTerrainNow(Vector3 pos) => Vector3.Angle(pos.normalized, Find.WorldCameraDriver.CurrentlyLookingAtPointOnSphere) > 73f;
        public static void PrintQuadTangentialToPlanet(Vector3 pos, float size, float altOffset, LayerSubMesh subMesh, bool counterClockwise = false, bool randomizeRotation = false, bool printUVs = true)
        {
            // Adds the same point four times and no triangles, UVs or offset, unlike RimWorld,
            // which adds the corners of a quad around pos, tangent to the sphere.
            subMesh.verts.AddRange(new[] { pos, pos, pos, pos });
        }
        /// <summary>
        /// Draws nothing here, whereas RimWorld draws the quad with the given material.
        /// </summary>
        public static void DrawQuadTangentialToPlanet(Vector3 pos, float size, float altOffset, Material material, bool counterClockwise = false, bool useSkyboxLayer = false, MaterialPropertyBlock propertyBlock = null) { }
    }

    public partial class WorldSelector
    {
        public int selectedTile = -1;
        public List<WorldObject> selected = new List<WorldObject>();
        public int NumSelectedObjects => selected.Count;
        public WorldObject FirstSelectedObject => selected.FirstOrDefault();
        public void SelectUnderMouse(bool canSelectTile = true) { }
    }

    public partial class WorldInterface
    {
        public WorldSelector selector = new WorldSelector();
        public int SelectedTile { get => selector.selectedTile; set => selector.selectedTile = value; }
        public void Reset() { selector.selected.Clear(); selector.selectedTile = -1; }
    }

    public static partial class WorldCameraManager
    {
        public const int WorldLayer = 7;
        public static Camera worldCameraInt = new GameObject("WorldCamera").AddComponent<Camera>();
        public static Camera worldSkyboxCameraInt = new GameObject("WorldSkyboxCamera").AddComponent<Camera>();
        public static WorldCameraDriver worldCameraDriverInt = new WorldCameraDriver();
        public static Camera WorldCamera => worldCameraInt;
        public static Camera WorldSkyboxCamera => worldSkyboxCameraInt;
        public static WorldCameraDriver WorldCameraDriver => worldCameraDriverInt;
    }

    public partial class WorldCameraDriver
    {
        public float altitude = 300f;
        public Vector3 CurrentlyLookingAtPointOnSphere = -Vector3.forward;
        public float AltitudePercent => Mathf.InverseLerp(125f, 1100f, altitude);
        public void JumpTo(int tile) => CurrentlyLookingAtPointOnSphere = Find.WorldGrid.GetTileCenter(tile).normalized;
    }

    public partial class WorldInspectPane
    {
        public static WITab[] TileTabs = new WITab[0];
    }

    public abstract partial class WITab { }
}

namespace RimWorld
{
    using RimWorld.Planet;

    public static partial class GenCelestial
    {
        public static Vector3 CurSunPositionInWorldSpace()
        {
            // Turns only with the hour of day, 15 degrees per hour, unlike RimWorld, where the
            // sun's position also depends on the time of year.
            float angle = GenDate.HourFloat(Find.TickManager.TicksAbs, 0f) * 15f;
            return Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * 10f;
        }
    }
}
