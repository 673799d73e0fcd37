/*
 * A fuel counter for a nuclear component, held in ticks, starting at 7,200,000 ticks (120 days of
 * 60,000 ticks), saved with the game and shown in the inspect pane as a time period.
 */
using RimWorld;
using System.Text;
using Verse;

namespace ValtaVex
{
    public class CompProperties_NuclearFuel : CompProperties
    {
        public int ticksTillSpent = 7200000;

        public CompProperties_NuclearFuel()
        {
            compClass = typeof(CompNuclearFuel);
        }
    }

    internal class CompNuclearFuel : ThingComp
    {
        public int rodfuel
        {
            get
            {
                return rodfuelInt;
            }
            set
            {
                rodfuelInt = value;
            }
        }

        private CompProperties_NuclearFuel PropsRot
        {
            get
            {
                return (CompProperties_NuclearFuel) props;
            }
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            // The default matches the field's starting value, so a save with no entry loads a full
            // rod; forceSave writes the value even when it equals that default.
            Scribe_Values.Look(ref rodfuelInt, "rodfuelInt", 7200000, true);
        }

        public override string CompInspectStringExtra()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // ToStringTicksToPeriod turns the tick count into a readable duration.
            stringBuilder.AppendLine("Fuel Remaining = " + rodfuel.ToStringTicksToPeriod());
            return stringBuilder.ToString();
        }

        public int rodfuelInt = 7200000;
    }
}
