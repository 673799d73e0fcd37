/*
 * Sewage treatment plant built on the septic tank. It draws a 5×5 filth layer whose opacity
 * follows the buffer's fill fraction, plus a platform that turns 0.05 degrees per tick while
 * working and wraps to 0 past 360. The angle is saved with the game.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Multiplayer.API;

namespace RenlaLix
{
	public class CompSewageTreatment : CompSepticTank
	{
		public float platformRot;


		public override void PostDraw()
		{
			base.PostDraw();

			// A buffer of 2500 out of 10000 gives an opacity of 0.25.
			var pcnt = Mathf.InverseLerp(0, Props.capacity, sewageBuffer);

			var pPos = parent.DrawPos + new Vector3(0, 0.5f, 0);
			
			var material = FadedMaterialPool.FadedVersionOf(GraphicsCache.sewageProcFilth, pcnt);

			Matrix4x4 matrix4x = default(Matrix4x4);
			matrix4x.SetTRS(pPos, Quaternion.identity, new Vector3(5, 1f, 5f));

			
			Graphics.DrawMesh(MeshPool.plane10, matrix4x, material, 0);
			GraphicsCache.sewageProcPlatform.Draw(parent.DrawPos + new Vector3(0,1,0), parent.Rotation, parent, platformRot);
		}

		public override void CompTick()
		{
			base.CompTick();
			if (WorkingNow)
			{
				platformRot += 0.05f;
				if (platformRot > 360)
				{
					platformRot = 0;
				}
			}
		}
		
		public override void PostExposeData()
		{
			base.PostExposeData();
			Scribe_Values.Look(ref platformRot, "platformRot");
		}
	}
}
