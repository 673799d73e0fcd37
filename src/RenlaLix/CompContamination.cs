/*
 * Stores a contamination level on a thing and saves it with the thing; nothing here changes it.
 */
using Verse;

namespace RenlaLix
{
    public class CompContamination : ThingComp
    {
        public ContaminationLevel level;

        public override void PostExposeData()
        {
            base.PostExposeData();
            Scribe_Values.Look(ref level, "level");
        }
    }
}
