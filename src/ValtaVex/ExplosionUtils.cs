/*
 * Detonates a radius-40 bomb explosion of 500 damage at a cell, plays an explosion sound there and
 * spawns a cloud mote at the same spot.
 */
using Rimatomics;
using RimWorld;
using Verse;
using Verse.Sound;

namespace ValtaVex;

public class ExplosionUtils
{
	public static void GoBoom(IntVec3 pos, Map map)
	{
		// Any fast-forward speed drops back to normal before the blast.
		Find.TickManager.CurTimeSpeed = TimeSpeed.Normal;
		GenExplosion.DoExplosion(pos, map, 40f, DamageDefOf.Bomb, null, 500, -1f, null, null, null, null, null, 0f, 1, true, null, 0f, 1, 1f, true);
		DubDef.LargeExplosion.PlayOneShot(new TargetInfo(pos, map));
		SmokeThrown smokeThrown = ThingMaker.MakeThing(ThingDef.Named("Mote_NukeCloud")) as SmokeThrown;
		smokeThrown.exactPosition = pos.ToVector3();
		smokeThrown.AtomicScale = 1f;
		GenSpawn.Spawn(smokeThrown, pos, map);
	}
}
