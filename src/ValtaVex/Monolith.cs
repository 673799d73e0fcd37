/*
 * A building whose rare tick only passes through to the base building.
 */
using UnityEngine;
using Verse;
using RimWorld;

namespace ValtaVex
{
	public class Monolith : Building
	{
		private bool done;

        public override void TickRare()
        {                 
            base.TickRare();
        }
	}
}
