/*
 * Keeps a saved target temperature, 21 by default. It requests heating while switched on and its
 * ambient temperature is below that target.
 */
using RimWorld;
using Verse;

namespace RenlaLix
{
    public class CompThermostat : ThingComp
    {
        public float targetTemperature = 21f;

        public bool RequestHeating => parent.WantsToBeOn() && parent.AmbientTemperature < targetTemperature;

        public override void PostExposeData()
        {
            base.PostExposeData();
            Scribe_Values.Look(ref targetTemperature, "targetTemperature", 21f);
        }
    }
}
