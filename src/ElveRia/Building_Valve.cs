/*
 * A valve building whose graphic comes from its flick switch and whose inspect text adds a closed
 * notice while it is switched off. The flickable comp is cached at spawn, and the Graphic getter
 * also fetches it if it is read first.
 */
using System.Text;
using RimWorld;
using Verse;

namespace ElveRia
{
    public class Building_Valve : Building
    {
        private CompFlickable flickableComp;

        public override Graphic Graphic
        {
            get
            {
                // Graphic can be read before SpawnSetup has run, so the comp is looked up on
                // demand.
                if (flickableComp == null)
                {
                    flickableComp = GetComp<CompFlickable>();
                }

                return flickableComp.CurrentGraphic;
            }
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            flickableComp = GetComp<CompFlickable>();
        }

        public override string GetInspectString()
        {
            if (ParentHolder is MinifiedThing)
            {
                return base.GetInspectString();
            }

            var stringBuilder = new StringBuilder();
            stringBuilder.Append(base.GetInspectString());
            if (!this.WantsToBeOn())
            {
                // A line break is added only when the base text is non-empty, so a notice on its
                // own has no blank line above it.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.AppendLine();
                }
                stringBuilder.Append("ValveClosed".Translate());
            }

            return stringBuilder.ToString();
        }
    }
}
