/*
 * When this inspector tab opens, it switches to the Rimatomics main tab instead, and it closes
 * itself whenever it would be drawn.
 */
using RimWorld;
using Verse;

namespace Rimatomics
{
	[StaticConstructorOnStartup]
    public class ITab_RimatomicsResearch : ITab
    {
        public ITab_RimatomicsResearch()
        {
            this.labelKey = "TabResearch";
        }

        public override void OnOpen()
        {
            Find.MainTabsRoot.ToggleTab(DubDef.Rimatomics, true);
        }

        public override void FillTab()
        {
            if (IsVisible)
            {
                CloseTab();
            }
        }
    }
}
