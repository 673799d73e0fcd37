// Stand-in for the game host (RimWorld): only what this program calls.
using UnityEngine;
using Verse;

namespace RimWorld
{
    public partial class UIMenuBackground { public virtual void BackgroundOnGUI() { } }

    public partial class UI_BackgroundMain
    {
        public override void BackgroundOnGUI() => GUI.DrawTexture(new Rect(0f, 0f, UI.screenWidth, UI.screenHeight), overrideBGImage ?? BaseContent.WhiteTex);
    }
}
