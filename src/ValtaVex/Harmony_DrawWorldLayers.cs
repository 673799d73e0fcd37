/*
 * A Harmony postfix on WorldRenderer.DrawWorldLayers restyles the world view each time the world
 * layers are drawn. On first use it lazily creates a star sphere mesh, a star material that also
 * becomes the skybox, and a directional sun light. On every call it scrolls a dust storm texture,
 * draws the stars, then sets light intensity, ambient light and world camera settings. Postfix
 * runs these steps in a fixed order, and SetThings depends on the sun that awef creates.
 */
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using System.IO;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    [HarmonyPatch(typeof(WorldRenderer))]
    [HarmonyPatch("DrawWorldLayers")]
    public static class Harmony_DrawWorldLayers
    {
        /// <summary>
        /// Of these tweak fields, the viewport, fov, near, far, sunIntens and sunrot values are
        /// read by SetThings, and stardistance and disablestars by Drawers, so runtime edits apply
        /// on the next draw.
        /// </summary>
        [TweakValue("_Mars_Renderer", 0f, 1f)]
        public static float viewportX = 0f;
        [TweakValue("_Mars_Renderer", 0f, 1f)]
        public static float viewportY = 0f;
        [TweakValue("_Mars_Renderer", 0f, 1f)]
        public static float viewportW = 1f;
        [TweakValue("_Mars_Renderer", 0f, 1f)]
        public static float viewportH = 1f;
        [TweakValue("_Mars_Renderer", 0f, 100f)]
        public static float fov = 60.0f;
        [TweakValue("_Mars_Renderer", 0f, 1000000f)]
        public static float far = 1000000;
        [TweakValue("_Mars_Renderer", 0.1f, 100f)]
        public static float near = 2;
        [TweakValue("_Mars_Renderer", 0f, 10f)]
        public static float ambient = 0.01f;
        [TweakValue("_Mars_Renderer", 0f, 2f)]
        public static float sunIntens = 1.1f;
        [TweakValue("_Mars_Renderer", 0f, 100f)]
        public static float stardistance = 30f;
        [TweakValue("_Mars_Renderer", 0f, 360f)]
        public static float sunrot = 180f;
        [TweakValue("_Mars_Renderer", 0f, 100f)]
        public static bool disablestars = false;
        /// <summary>
        /// These cached Unity objects are created once by brege and awef and then reused on every
        /// later call.
        /// </summary>
        public static Light sun;
        public static Mesh mesh;
        public static Material stars;
        public static Vector2 stormPan = new Vector2();
        /// <summary>
        /// Builds the octahedron sphere (subdivision 4, radius 10000) only once. It also loads the
        /// star material, sets the flare values and assigns the same material as the skybox, all
        /// only while stars is still null.
        /// </summary>
        static void brege()
        {
            if (mesh == null)
            {
                mesh = MeshFactory.OctahedronSphereCreator.Create(4, 10000f);
            }
            if (stars == null)
            {
                stars = AssetFinder<Material>.Get("StarsMat.mat", true);
                RenderSettings.flareStrength = 1;
                RenderSettings.flareFadeSpeed = 3;
                RenderSettings.skybox = AssetFinder<Material>.Get("StarsMat.mat", true);
            }
        }

        /// <summary>
        /// Creates a shadowless directional light once and keeps it in sun. SetThings dereferences
        /// sun, so this must run before it.
        /// </summary>
        public static void awef()
        {
            if (sun == null)
            {
                sun = new GameObject("TheSun").AddComponent<Light>();
                sun.type = LightType.Directional;
                sun.shadows = LightShadows.None;
            }
        }
        public static void Stormy()
        {
            // The offset grows by 0.01 per second on each axis; after 10 seconds of frames, for
            // example, stormPan is (0.1, 0.1).
            stormPan.x += 0.01f * Time.deltaTime;
            stormPan.y += 0.01f * Time.deltaTime;
            GraphicsCache.dust_storm.SetTextureOffset("_DetailAlbedoMap", stormPan);

        }

        public static void Drawers()
        {
            Matrix4x4 matrix = default(Matrix4x4);
            // Centres the star mesh on the world origin, turns it toward the current sun direction
            // and scales it by stardistance. With the default of 30, the 10000-radius sphere is
            // drawn at radius 300000.
            matrix.SetTRS(UnityEngine.Vector3.zero, Quaternion.LookRotation(GenCelestial.CurSunPositionInWorldSpace()), UnityEngine.Vector3.one * stardistance);
            if (!disablestars) Graphics.DrawMesh(mesh, matrix, stars, WorldCameraManager.WorldLayer);
        }
        public static void SetThings()
        {
            // LerpDoubleClamped maps altitude 0 to 0.1 onto 0.5 to 1 and clamps outside that
            // range. At altitude 0.05 the factor is 0.75, giving 0.825 with sunIntens 1.1; at any
            // altitude of 0.1 or above it is 1.1.
            sun.intensity = GenMath.LerpDoubleClamped(0, 0.1f, 0.5f, 1, Find.WorldCameraDriver.AltitudePercent) * sunIntens;
            // Ambient falls from 0.5 white at altitude 0 to 0.01 at altitude 0.1 and beyond.
            RenderSettings.ambientLight = UnityEngine.Color.white * GenMath.LerpDoubleClamped(0, 0.1f, 0.5f, 0.01f, Find.WorldCameraDriver.AltitudePercent);
            // The light first faces the sun direction and then turns sunrot degrees about Y; the
            // default 180 reverses it.
            sun.gameObject.transform.rotation = Quaternion.LookRotation(GenCelestial.CurSunPositionInWorldSpace()) * Quaternion.Euler(0, sunrot, 0f);
            WorldCameraManager.worldCameraInt.fieldOfView = fov;
            WorldCameraManager.worldCameraInt.farClipPlane = far;
            WorldCameraManager.worldCameraInt.nearClipPlane = near;
            WorldCameraManager.WorldSkyboxCamera.backgroundColor = UnityEngine.Color.black;
            // The viewport rect is in normalized screen units, so the defaults (0, 0, 1, 1) fill
            // the whole screen.
            WorldCameraManager.worldCameraInt.rect = new UnityEngine.Rect(viewportX, viewportY, viewportW, viewportH);
        }
        public static void Postfix()
        {
            brege();
            awef();
            Stormy();
            Drawers();
            SetThings();
        }
    }
}
