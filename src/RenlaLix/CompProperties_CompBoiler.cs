/*
 * Holds defaults for the boiler comp: base capacity, power-mode count and label, the low-power
 * value, thermostat control and an optional effects graphic.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace RenlaLix
{
	public class CompProperties_CompBoiler : CompProperties
	{
		public float BaseCapacity = 250;

		public string GizmoLabel = "Power Mode";

		public float LowPowerMode = -20f;

		public int PowerModes = 8;

		public bool ShouldUsePowerModes = true;

		public bool ThermostatControl = false;

		public GraphicData effects;

		public CompProperties_CompBoiler()
		{
			this.compClass = typeof(CompBoiler);
		}
	}
}
