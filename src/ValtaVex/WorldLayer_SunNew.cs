/*
 * World layer that draws the sun as a single quad on the world camera layer, turned toward the
 * current sun position. Its TweakValue fields set the quad's size, distance and render queue, and
 * the size and distance callbacks force a full world regeneration. Regenerate also resets the
 * global world feature label scaling.
 */
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace ValtaVex
{
	[StaticConstructorOnStartup]
	public class WorldLayer_SunNew : WorldLayer
	{
        [TweakValue("_mars", 0f, 5000f)]
        public static float SunDrawSize = 3000f;

        [TweakValue("_mars", 0f, 40000f)]
        public static float distance = 20000f;


        [TweakValue("_mars", -1f, 1000f)]
        public static int quuuu = -1;
        public override int Layer
		{
			get
			{
				return WorldCameraManager.WorldLayer;
			}
		}

		public override Quaternion Rotation
		{
			get
			{
				// The quad is built along local forward, and this rotation turns forward toward
				// the sun's current world-space position.
				return Quaternion.LookRotation(GenCelestial.CurSunPositionInWorldSpace());
			}
		}

		public static void SunDrawSize_Changed()
		{
			Find.World.renderer.RegenerateAllLayersNow();

		}

		public static void distance_Changed()
		{
			Find.World.renderer.RegenerateAllLayersNow();
		}

		public override System.Collections.IEnumerable Regenerate()
		{
			foreach (object c in base.Regenerate())
			{
				yield return c;
			}
			// Seeding with the world seed makes any randomness in printing the same for each
			// world. PopState then restores the global random sequence.
			Rand.PushState();
			Rand.Seed = Find.World.info.Seed;
			// In Unity, a render queue of -1 falls back to the queue set by the material's shader.
			TheSun.renderQueue = quuuu;
			LayerSubMesh subMesh = base.GetSubMesh(TheSun);
			WorldRendererUtility.PrintQuadTangentialToPlanet(Vector3.forward * distance, SunDrawSize, 0f, subMesh, true, false, true);
			Rand.PopState();
			base.FinalizeMesh(MeshParts.All);
			// Fixed label scaling is assigned here, and TweakChanged then applies it to the world
			// features.
			WorldFeature.FeatureSizePoint10 = 20f;
			WorldFeatures.AlphaScale = 1f;
			WorldFeatures.VisibleMinimumSize = 0.38f;
			WorldFeatures.VisibleMaximumSize = 6f;
			WorldFeatureTextMesh_TextMeshPro.TextScale = 0.115f;
			WorldFeature.TweakChanged();
		}

		/// <summary>
		/// Loaded once at startup because of the StaticConstructorOnStartup attribute.
		/// </summary>
		public static Material TheSun = AssetFinder<Material>.Get("TheSun.mat", true);
	}
}
