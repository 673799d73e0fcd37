/*
 * Radiator properties that default to 21 energy, a heating rate of 250 and CompRadiator as the
 * comp class.
 */
using UnityEngine;
using Verse;
using DubCore;
using RenlaLix;


namespace RenlaLix
{ 
	public class CompProperties_Radiator : CompProperties_HeatStore
	{
		public CompProperties_Radiator()
		{
			this.Energy = 21f;
			this.HeatingRate = 250;
			this.compClass = typeof(CompRadiator);
		}



		public float Energy;
		public int HeatingRate;


	}



}
