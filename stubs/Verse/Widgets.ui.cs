// Stand-in for the game host (Verse): only what this program calls; immediate-mode widgets that paint nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public static partial class Widgets
    {
        public static readonly Texture2D FillArrowTexLeft = new Texture2D();
        public static Color NormalOptionColor = Color.white;
        /// <summary>
        /// In this stub textColor is dropped before the call is passed on, so the label is never
        /// drawn in that color.
        /// </summary>
        public static bool ButtonText(Rect rect, string label, bool drawBackground, bool doMouseoverSound, Color textColor, bool active = true) => ButtonText(rect, label, drawBackground, doMouseoverSound, active);
        public static bool ButtonImageFitted(Rect butRect, Texture2D tex) => Clicked(butRect);
        public static bool CloseButtonFor(Rect rectToClose) => Clicked(new Rect(rectToClose.xMax - 18f, rectToClose.y, 18f, 18f));
        /// <summary>
        /// BeginScrollView and EndScrollView have empty bodies in this stub, so no scroll group or
        /// scrollbar exists and scrollPosition never changes, unlike the game.
        /// </summary>
        public static void BeginScrollView(Rect outRect, ref Vector2 scrollPosition, Rect viewRect, bool showScrollbars = true) { }
        public static void EndScrollView() { }
        public static void DrawBoxSolid(Rect rect, Color color) { }
        public static void DrawHighlight(Rect rect) { }
        public static void DrawHighlightSelected(Rect rect) { }
        public static void DrawLine(Vector2 start, Vector2 end, Color color, float width) { }
        public static void DrawLineVertical(float x, float y, float length) { }
        public static void DrawTexturePart(Rect drawRect, Rect uvRect, Texture2D tex) { }
        public static void DrawTextureRotated(Vector2 center, Texture tex, float angle, float scale = 1f) { }
        public static void DrawWindowBackground(Rect rect) { }
        public static void FillableBar(Rect rect, float fillPercent) { }
        public static void FillableBar(Rect rect, float fillPercent, Texture2D fillTex, Texture2D bgTex, bool doBorder) { }
        public static void ThingIcon(Rect rect, Thing thing, float alpha = 1f) { }
        public static void ThingIcon(Rect rect, ThingDef thingDef, ThingDef stuffDef = null, Def thingStyleDef = null, float scale = 1f, Color? color = null) { }
        public static float HorizontalSlider(Rect rect, float value, float min, float max, bool middleAlignment = false, string label = null, string leftAlignedLabel = null, string rightAlignedLabel = null, float roundTo = -1f)
        {
            if (label != null) drawn.Add((label, rect));
            Event e = Event.current;
            // The value changes only when a MouseDown lands inside the rect, jumping to that
            // point, with no dragging as in the game.
            if (e.type == EventType.MouseDown && rect.Contains(e.mousePosition))
            {
                value = Mathf.Lerp(min, max, (e.mousePosition.x - rect.x) / rect.width);
                e.Use();
            }
            return roundTo > 0f ? Mathf.Round(value / roundTo) * roundTo : value;
        }
        public static bool InfoCardButton(float x, float y, Thing thing)
        {
            if (!ButtonInvisible(new Rect(x, y, 24f, 24f))) return false;
            Find.WindowStack.Add(new Dialog_InfoCard(thing));
            return true;
        }
        public static void ListSeparator(ref float curY, float width, string label)
        {
            drawn.Add((label, new Rect(0f, curY, width, 30f)));
            curY += 30f;
        }
        public static void NoneLabel(ref float curY, float width, string customLabel = null)
        {
            drawn.Add((customLabel ?? "NoneBrackets".Translate(), new Rect(0f, curY, width, 30f)));
            curY += 30f;
        }
        /// <summary>
        /// TextField hands the text back unchanged, so no typing ever edits it here, unlike the
        /// game, which returns the edited string.
        /// </summary>
        public static string TextField(Rect rect, string text)
        {
            drawn.Add((text, rect));
            return text;
        }
        public static string TextEntryLabeled(Rect rect, string label, string text)
        {
            drawn.Add((label, rect.LeftHalf()));
            return TextField(rect.RightHalf(), text);
        }
        /// <summary>
        /// The buffer is filled from val when it is null, but in this stub it is never parsed back
        /// into val and min and max are never applied, unlike the game.
        /// </summary>
        public static void TextFieldNumericLabeled<T>(Rect rect, string label, ref T val, ref string buffer, float min = 0f, float max = 1E+09f) where T : struct
        {
            drawn.Add((label, rect.LeftHalf()));
            buffer ??= val.ToString();
        }
    }

    public static partial class Text
    {
        public static GUIStyle CurTextAreaStyle => new GUIStyle();
    }

    public static partial class GenText
    {
        public static string TrimEndNewlines(this string s) => s.TrimEnd('\r', '\n');
        public static string ToStringMass(this float mass) => mass.ToString("0.##") + " kg";
        public static string ToStringCached(this int value) => value.ToString();
        /// <summary>
        /// useAnd and emptyIfNone are ignored in this stub, so items are always joined with plain
        /// commas and an empty list gives an empty string.
        /// </summary>
        public static string ToCommaList(this IEnumerable<string> items, bool useAnd = false, bool emptyIfNone = false) => string.Join(", ", items);
    }

    public static partial class Translator
    {
        /// <summary>
        /// backupKey is ignored in this stub, while the game falls back to it when key has no
        /// translation.
        /// </summary>
        public static TaggedString TranslateWithBackup(this string key, string backupKey) => key.Translate();
    }

    public static partial class GenUI
    {
        public static void ResetLabelAlign() => Text.Anchor = TextAnchor.UpperLeft;
        public static void RenderMouseoverBracket() { }
        public static Rect AtZero(this Rect rect) => new Rect(0f, 0f, rect.width, rect.height);
        public static Rect BottomHalf(this Rect rect) => rect.BottomPart(0.5f);
        public static Rect Rounded(this Rect r) => new Rect(Mathf.Round(r.x), Mathf.Round(r.y), Mathf.Round(r.width), Mathf.Round(r.height));
        public static Rect CenteredOnXIn(this Rect rect, Rect otherRect) => new Rect(otherRect.x + (otherRect.width - rect.width) / 2f, rect.y, rect.width, rect.height);
        public static Rect CenteredOnYIn(this Rect rect, Rect otherRect) => new Rect(rect.x, otherRect.y + (otherRect.height - rect.height) / 2f, rect.width, rect.height);
    }

    public partial struct TipSignal
    {
        public string text;
        public Func<string> textGetter;
        public int uniqueId;
        public TipSignal(string text) { this.text = text; textGetter = null; uniqueId = 0; }
        public TipSignal(Func<string> textGetter, int uniqueId) { text = null; this.textGetter = textGetter; this.uniqueId = uniqueId; }
    }

    public static partial class TooltipHandler
    {
        public static void TipRegion(Rect rect, TipSignal tip) { }
        public static void TipRegionByKey(Rect rect, string key) { }
    }

    public static partial class SolidColorMaterials
    {
        /// <summary>
        /// In this stub the color is ignored and a blank 1 by 1 texture is returned, unlike the
        /// game, which fills the texture with that color.
        /// </summary>
        public static Texture2D NewSolidColorTexture(Color color) => new Texture2D(1, 1);
    }

    public partial struct ColorInt
    {
        public int r, g, b, a;
        public ColorInt(int r, int g, int b, int a = 255) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color ToColor => new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public enum UIDirection { RightThenUp, LeftThenUp, RightThenDown, LeftThenDown }

    public partial class WidgetRow
    {
        public float curX, curY, maxWidth, gap;
        public UIDirection growDirection;
        public WidgetRow(float x, float y, UIDirection growDirection, float maxWidth = 99999f, float gap = 4f) { curX = x; curY = y; this.growDirection = growDirection; this.maxWidth = maxWidth; this.gap = gap; }
        /// <summary>
        /// Here the row only ever grows sideways and never wraps to a new line when maxWidth is
        /// reached, unlike the game's WidgetRow.
        /// </summary>
        Rect Next(float width)
        {
            bool left = growDirection == UIDirection.LeftThenUp || growDirection == UIDirection.LeftThenDown;
            var r = new Rect(left ? curX - width : curX, curY, width, 24f);
            Gap(width + gap);
            return r;
        }
        public void Gap(float width) => curX += growDirection == UIDirection.LeftThenUp || growDirection == UIDirection.LeftThenDown ? -width : width;
        public Rect Icon(Texture tex, string tooltip = null) => Next(24f);
        public Rect Label(string text, float width = -1f)
        {
            Rect r = Next(width < 0f ? Text.CalcSize(text).x : width);
            Widgets.Label(r, text);
            return r;
        }
        public bool ButtonText(string label, string tooltip = null) => Widgets.ButtonText(Next(Text.CalcSize(label).x + 16f), label);
    }

    public partial class TabRecord
    {
        public string label;
        public Action clickedAction;
        public bool selected;
        public TabRecord(string label, Action clickedAction, bool selected) { this.label = label; this.clickedAction = clickedAction; this.selected = selected; }
    }

    public static partial class TabDrawer
    {
        public static TTabRecord DrawTabs<TTabRecord>(Rect baseRect, List<TTabRecord> tabs, float maxTabWidth = 200f) where TTabRecord : TabRecord
        {
            float width = tabs.Count == 0 ? 0f : Mathf.Min(maxTabWidth, baseRect.width / tabs.Count);
            for (int i = 0; i < tabs.Count; i++)
            {
                if (!Widgets.ButtonText(new Rect(baseRect.x + i * width, baseRect.y - 32f, width, 32f), tabs[i].label)) continue;
                tabs[i].clickedAction?.Invoke();
                return tabs[i];
            }
            return null;
        }
    }

    public static partial class GenMapUI
    {
        public static void DrawPawnLabel(Pawn pawn, Rect rect) { }
        public static void DrawThingLabel(Thing thing, string text) { }
    }

    public static partial class VersionControl
    {
        public static void DrawInfoInCorner() { }
    }

    public static partial class UIHighlighter
    {
        public static void HighlightOpportunity(Rect rect, string highlightTag) { }
    }

    public static partial class TexButton
    {
        public static readonly Texture2D Plus = new Texture2D();
    }

    public static partial class TexCommand
    {
        public static readonly Texture2D ForbidOff = new Texture2D(), ForbidOn = new Texture2D();
    }

    public static partial class TexUI
    {
        public static readonly Texture2D HighlightTex = new Texture2D();
    }
}
