/*
 * Replaces the game's test for hiding a world position behind the globe. A point counts as hidden
 * when the angle between its direction and the camera's look-at point exceeds Hidden degrees. With
 * 45, a point at 50° is hidden and one at 30° is shown.
 */
using HarmonyLib;
using RimWorld.Planet;
using Verse;
using UnityEngine;

namespace ValtaVex
{
    [HarmonyPatch(typeof(WorldRendererUtility))]
    [HarmonyPatch("HiddenBehindTerrainNow")]
    public static class Harmony_HiddenBehindTerrainNow
	{
        [TweakValue("_Mars_Renderer", 0f, 100f)]
        public static float Hidden = 45f;

        public static void Hidden_Changed()
        {
            // Clearing this makes the world feature labels get rebuilt, so they follow the new
            // threshold.
            Find.WorldFeatures.textsCreated = false;
        }

        public static void Postfix(ref Vector3 pos, ref bool __result)
        {
			Vector3 normalized = pos.normalized;
			Vector3 currentlyLookingAtPointOnSphere = Find.WorldCameraDriver.CurrentlyLookingAtPointOnSphere;
			__result = (Vector3.Angle(normalized, currentlyLookingAtPointOnSphere) > Hidden);
		}
	}
}
