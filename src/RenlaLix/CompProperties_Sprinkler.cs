/*
 * Sprinkler properties for per-cell usage and fire damage, with CompAirconBaseUnit as the comp
 * class.
 */
using RimWorld;
using Verse;

namespace RenlaLix
{
	public class CompProperties_Sprinkler : CompProperties
	{
		public CompProperties_Sprinkler()
		{
			this.compClass = typeof(ElveRia.CompAirconBaseUnit);
		}

		public float usagePerCell = 0.16f;

		public float fireDamage = 20f;
	}
}
