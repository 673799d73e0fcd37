/*
 * A fixed 400 by 300 window listing the gamepad controls, closable by its X, its close button or a
 * click outside it.
 */
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class Dialog_GamepadControls : Window
    {
        public Dialog_GamepadControls()
        {
            doCloseX = true;
            doCloseButton = true;
            closeOnClickedOutside = true;
        }

        public override Vector2 InitialSize => new Vector2(400f, 300f);

        public override void DoWindowContents(Rect inRect)
        {
            Widgets.Label(inRect, "A / X: throttle up / down\nY: engine cut\nD-pad, left stick: steer\nLB: NAV (auto center and stabilize)\nRB: A/T (engine auto-throttle)\nRight stick: move the camera");
        }
    }
}
