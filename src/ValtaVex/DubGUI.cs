/*
 * Immediate-mode GUI helpers built on Verse widgets. They cover a blue outline, a labelled slider,
 * a checkbox that reports changes, a case-aware Contains, clipboard copy, and a named text field
 * with an optional icon, a label, focus handling and filename cleanup. Helpers that change
 * GUI.color, Text.Font or Text.Anchor set them back to fixed defaults (white, Small, UpperLeft)
 * rather than to their earlier values.
 */
using Verse;
using UnityEngine;
using System.Text.RegularExpressions;
using System.IO;

using System;

namespace ValtaVex
{
    public static class DubGUI
    {
        public static Color UIblu = new Color32(109, 207, 246, 255);

        /// <summary>
        /// Loads the string into a throwaway TextEditor, selects all of it and calls Copy, which
        /// places the text on the system clipboard.
        /// </summary>
        public static void CopyToClipboard(this string s)
        {
            var te = new TextEditor { text = s };
            te.SelectAll();
            te.Copy();
        }

        /// <summary>
        /// Draws a box outline around the specified rect (blue)
        /// </summary>
        /// <param name="rec">Rectangle to outline</param>
        public static void DrawOutline(Rect rec)
        {
            GUI.color = UIblu;
            Widgets.DrawBox(rec, 1);
            GUI.color = Color.white;
        }

        /// <summary>
        /// Takes one line of height from the listing, with the label on the left half and the
        /// slider on the right half. The caller must store the returned value, because val itself
        /// is not changed.
        /// </summary>
        public static float SliderLabel(this Listing_Standard listing, string labia, float val, float min, float max)
        {
            var rect = listing.GetRect( Text.LineHeight);
            Text.Font = GameFont.Tiny;
            Widgets.Label(rect.LeftHalf(), labia);
            var offFactor = Widgets.HorizontalSlider(rect.RightHalf(), val, min, max);
            Text.Font = GameFont.Small;
            listing.Gap(listing.verticalSpacing);
            return offFactor;
        }

        /// <summary>
        /// Returns true only on the frame in which the click changes b.
        /// </summary>
        public static bool Checkbox(Rect rect, string name, ref bool b)
        {
            var old = b;
            Widgets.CheckboxLabeled(rect, name, ref b);
            if (b != old) return true;
            
            return false;
        }
        
        /// <summary>
        /// When source is null, the lifted comparison null &gt;= 0 is false, so the method returns
        /// false.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source?.IndexOf(toCheck, comp) >= 0;
        }
        
        private static string MakeValidFileName(string name)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            var invalidRegStr = Regex.Escape(new string(invalidFileNameChars));

            // The first alternative replaces a run of invalid characters followed by dots at the
            // very end of the name, and the second replaces any run of invalid characters. For
            // example, "a?b." becomes "a_b_", since "?" matches the second alternative and the
            // trailing "." matches the first.
            var regularExpression = $@"([{invalidRegStr}]*\.+$)|([{invalidRegStr}]+)";

            return System.Text.RegularExpressions.Regex.Replace(name, regularExpression, "_");
        }

        /// <summary>
        /// With sanitize set, the buffer is rewritten through MakeValidFileName every frame. Typed
        /// invalid characters or a trailing dot turn into "_" immediately.
        /// </summary>
        public static bool InputField(string name, Rect rect, ref string buff, Texture2D icon = null, int max = 999, bool readOnly = false, bool forceFocus = false, bool ShowName = false, bool sanitize = false)
        {
            if (buff == null)
                buff = "";
            float nWidth = rect.width, nX = rect.x;
            Rect iconRect = rect;
            Rect r = rect;
            if (icon != null)
            {
                // The icon takes a square whose side equals the rect height at the left edge, and
                // the text field moves right by that width.
                iconRect.width = iconRect.height;
                Widgets.DrawTextureFitted(iconRect, icon, 1.0f);
                nWidth = rect.width - (iconRect.width);
                r.width = nWidth;
                nX = rect.x + iconRect.width;
                r.x = nX;
            }
            if (ShowName)
            {
                Text.Anchor = TextAnchor.MiddleCenter;
                Widgets.Label(rect.LeftPart(.2f), name);
                Text.Anchor = TextAnchor.UpperLeft;
                // The label takes the left 20% of the full rect and the field is placed in the
                // right 80%. This r is measured from the full rect, not from the icon-adjusted
                // one.
                r = rect.RightPart(.8f);
            }
            // The control name connects this field to the focus checks below, so two fields
            // sharing a name would share their focus state.
            GUI.SetNextControlName(name);
            buff = GUI.TextField(r, buff, max, Text.CurTextAreaStyle);

           
            if (sanitize)
                buff = MakeValidFileName(buff);


            bool isFocused;
            // isFocused is read before any forced focus is applied, so a field with forceFocus
            // still returns false on the frame that focuses it.
            if ((isFocused = (GUI.GetNameOfFocusedControl() == name)) == false && forceFocus)
            {
                GUI.FocusControl(name);
            }
            // A left click outside the field clears focus, but this frame still returns true.
            if (Input.GetMouseButtonDown(0) && !Mouse.IsOver(r) && isFocused)
                GUI.FocusControl(null);
            return isFocused;
        }
    }
}
