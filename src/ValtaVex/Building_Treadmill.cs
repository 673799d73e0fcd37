/*
 * Draws a treadmill with a scrolling belt texture, plus a glow while someone has run on it
 * recently. Running stamps the current tick, BeingUsed holds for 100 ticks after that, and Tick
 * moves the belt only during that window. Draw and Tick share one lazily built belt material, so
 * whichever runs first creates it.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace ValtaVex
{
	[StaticConstructorOnStartup]
	public class Building_Treadmill : Building
	{
		private CompPowerTrader powerComp;

		private Material tread;

		private float master_offset;

		public int TickLastUsed;

		public static Graphic Glow = GraphicDatabase.Get<Graphic_Multi>("Things/Building/Fitness/Treadmill_FX", ShaderDatabase.MoteGlow, new Vector2(2f, 3f), Color.white);

		public override void Draw()
		{
			if (tread == null)
			{
				tread = new Material(MaterialPool.MatFrom("Things/Building/Fitness/tread", ShaderDatabase.DefaultShader));
				tread.SetTextureScale("_MainTex", new Vector2(1f, v_scale));
			}
			base.Draw();
			Matrix4x4 matrix = default(Matrix4x4);
			// Stretches the unit plane along z by the tweakable height, so the belt spans 1.5
			// cells at the default.
			matrix.SetTRS(this.DrawPos, base.Rotation.AsQuat, new Vector3(1f, 1f, height));
			Graphics.DrawMesh(MeshPool.plane10, matrix, tread, 0);
			if (this.BeingUsed)
			{
				Vector3 pos = this.DrawPos;
				pos.y = AltitudeLayer.Pawn.AltitudeFor();
				Building_Treadmill.Glow.Draw(pos, base.Rotation, this, 0f);
			}
		}

		public override void SpawnSetup(Map map, bool respawningAfterLoad)
		{
			base.SpawnSetup(map, respawningAfterLoad);
			this.powerComp = base.GetComp<CompPowerTrader>();
		}

		public bool working
		{
			get
			{
				return this.powerComp.PowerOn && !this.IsBrokenDown();
			}
		}

		public bool BeingUsed
		{
			get
			{
				// After Running at tick 5000 this reads true through tick 5099; with TickLastUsed
				// at 0 it is true for game ticks 0 to 99.
				return Find.TickManager.TicksGame < this.TickLastUsed + 100;
			}
		}

		public override void Tick()
		{
			base.Tick();
			if (this.BeingUsed)
			{
				if (this.tread == null)
				{
					this.tread = new Material(MaterialPool.MatFrom("Things/Building/Fitness/tread", ShaderDatabase.DefaultShader));
					this.tread.SetTextureScale("_MainTex", new Vector2(1f, v_scale));
				}
				// Scrolls the belt 0.05 texture units per tick of use.
				master_offset += 0.05f;
				this.tread.SetTextureOffset("_MainTex", new Vector2(0f, master_offset));
			}
		}

		public void Running()
		{
			this.TickLastUsed = Find.TickManager.TicksGame;
		}

		[TweakValue("_Mars_Treadmill", 0f, 3f)]
		private static float height = 1.5f;

		[TweakValue("_Mars_Treadmill", 0f, 10f)]
		private static float v_scale = 5f;
	}
}
