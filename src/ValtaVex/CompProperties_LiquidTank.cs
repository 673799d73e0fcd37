/*
 * Holds the settings for a CompLiquidTank: lists of compound names, start amounts and capacities,
 * a default capacity and an assignable flag.
 */
using System.Collections.Generic;
using Verse;
using RimWorld;
namespace ValtaVex
{
	public class CompProperties_LiquidTank : CompProperties
	{

        public List<string> compounds = new List<string>();

        public List<float> start = new List<float>();

        public List<float> capacity = new List<float>();

        public float defaultCapacity = 100000f;

        public bool assignable = false;

		public CompProperties_LiquidTank()
		{
			this.compClass = typeof(CompLiquidTank);
		}
	}
}
