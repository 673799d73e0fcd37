// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    public static partial class GenUI
    {
        /// <summary>
        /// Each string is measured as 7 pixels per character at the fixed 22-pixel line height,
        /// whatever the current font, while the game measures the actual glyphs and uses a line
        /// height that depends on the current font. Multi-line text still reports a single line
        /// here.
        /// </summary>
        public static Rect ContractedBy(this Rect r, float m) => new Rect(r.x + m, r.y + m, r.width - 2 * m, r.height - 2 * m);
        public static Rect ExpandedBy(this Rect r, float m) => r.ContractedBy(-m);
        public static Rect LeftPart(this Rect r, float pct) => new Rect(r.x, r.y, r.width * pct, r.height);
        public static Rect RightPart(this Rect r, float pct) => new Rect(r.x + r.width * (1f - pct), r.y, r.width * pct, r.height);
        public static Rect LeftHalf(this Rect r) => r.LeftPart(0.5f);
        public static Rect RightHalf(this Rect r) => r.RightPart(0.5f);
        public static Rect TopPart(this Rect r, float pct) => new Rect(r.x, r.y, r.width, r.height * pct);
        public static Rect BottomPart(this Rect r, float pct) => new Rect(r.x, r.y + r.height * (1f - pct), r.width, r.height * pct);
        public static Rect LeftPartPixels(this Rect r, float w) => new Rect(r.x, r.y, w, r.height);
        public static Rect RightPartPixels(this Rect r, float w) => new Rect(r.x + r.width - w, r.y, w, r.height);
        public static Rect TopPartPixels(this Rect r, float h) => new Rect(r.x, r.y, r.width, h);
        public static Rect BottomPartPixels(this Rect r, float h) => new Rect(r.x, r.y + r.height - h, r.width, h);
    }

    public enum GameFont { Tiny, Small, Medium }

    public static partial class Text
    {
        public static GameFont Font = GameFont.Small;
        public static TextAnchor Anchor = TextAnchor.UpperLeft;
        public static bool WordWrap = true;
        public static float LineHeight => 22f;
        public static Vector2 CalcSize(string text) => new Vector2((text?.Length ?? 0) * 7f, LineHeight);
        public static float CalcHeight(string text, float width) => LineHeight;
    }

    public static partial class TooltipHandler
    {
        /// <summary>
        /// Both TipRegion overloads have empty bodies in this stub, so no tooltip is ever
        /// registered, unlike the game, which shows the tip while the mouse is over the rect.
        /// </summary>
        public static void TipRegion(Rect rect, string tip) { }
        public static void TipRegion(Rect rect, TaggedString tip) { }
    }

    public static partial class Widgets
    {
        public static List<(string label, Rect rect)> drawn = new List<(string, Rect)>();
        public static Texture2D CheckboxOnTex = new Texture2D(), CheckboxOffTex = new Texture2D();
        public static bool Clicked(Rect rect)
        {
            Event e = Event.current;
            if (e.type != EventType.MouseDown || !rect.Contains(e.mousePosition)) return false;
            e.Use();
            return true;
        }
        /// <summary>
        /// Instead of painting text, this stub records each label with its rect in drawn, which the
        /// game does not keep.
        /// </summary>
        public static void Label(Rect rect, string label) => drawn.Add((label, rect));
        public static void Label(Rect rect, TaggedString label) => Label(rect, label.RawText);
        public static bool ButtonText(Rect rect, string label, bool drawBackground = true, bool doMouseoverSound = true, bool active = true)
        {
            drawn.Add((label, rect));
            return active && Clicked(rect);
        }
        public static bool ButtonImage(Rect butRect, Texture2D tex, bool doMouseoverSound = true) => Clicked(butRect);
        public static bool ButtonInvisible(Rect butRect, bool doMouseoverSound = true) => Clicked(butRect);
        public static void Checkbox(Vector2 topLeft, ref bool checkOn, float size = 24f, bool disabled = false)
        {
            if (!disabled && Clicked(new Rect(topLeft.x, topLeft.y, size, size))) checkOn = !checkOn;
        }
        public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn, bool disabled = false)
        {
            drawn.Add((label, rect));
            if (!disabled && Clicked(rect)) checkOn = !checkOn;
        }
        public static bool RadioButtonLabeled(Rect rect, string labelText, bool chosen)
        {
            drawn.Add((labelText, rect));
            return Clicked(rect);
        }
        /// <summary>
        /// These drawing calls have empty bodies in this stub, while the game paints a section
        /// background, a box, a line, a fitted texture or a mouseover highlight.
        /// </summary>
        public static void DrawMenuSection(Rect rect) { }
        public static void DrawBox(Rect rect, int thickness = 1) { }
        public static void DrawLineHorizontal(float x, float y, float length) { }
        public static void DrawTextureFitted(Rect outerRect, Texture tex, float scale) { }
        public static void DrawHighlightIfMouseover(Rect rect) { }
    }

    public partial class Listing
    {
        public Rect listingRect;
        public float curX, curY;
        public float ColumnWidth;
        public float verticalSpacing = 2f;
        public const float ColumnSpacing = 17f;
        public virtual void Begin(Rect rect)
        {
            listingRect = rect;
            if (ColumnWidth <= 0f) ColumnWidth = rect.width;
            curX = 0f;
            curY = 0f;
        }
        public virtual void End() { }
        public Rect GetRect(float height, float widthPct = 1f)
        {
            var r = new Rect(listingRect.x + curX, listingRect.y + curY, ColumnWidth * widthPct, height);
            curY += height + verticalSpacing;
            return r;
        }
        public void Gap(float gapHeight = 12f) => curY += gapHeight;
        /// <summary>
        /// In this stub GapLine only advances curY, like Gap, while the game also draws a
        /// horizontal line across the gap.
        /// </summary>
        public void GapLine(float gapHeight = 12f) => curY += gapHeight;
        public void NewColumn() { curY = 0f; curX += ColumnWidth + ColumnSpacing; }
    }

    public partial class Listing_Standard : Listing
    {
        /// <summary>
        /// The maxHeight and tooltip arguments are ignored, and the row is always one line high,
        /// unlike the game, which sizes the row to the wrapped text and attaches the tooltip.
        /// </summary>
        public Rect Label(string label, float maxHeight = -1f, string tooltip = null)
        {
            Rect r = GetRect(Text.LineHeight);
            Widgets.Label(r, label);
            return r;
        }
        public Rect Label(TaggedString label, float maxHeight = -1f, string tooltip = null) => Label(label.RawText, maxHeight, tooltip);
        public bool RadioButton(string label, bool active, float tabIn = 0f, string tooltip = null, float? tooltipDelay = null)
        {
            Rect r = GetRect(Text.LineHeight);
            r.xMin += tabIn;
            return Widgets.RadioButtonLabeled(r, label, active);
        }
        /// <summary>
        /// The tooltip, height and labelPct arguments are ignored in this stub.
        /// </summary>
        public void CheckboxLabeled(string label, ref bool checkOn, string tooltip = null, float height = 0f, float labelPct = 1f)
        {
            Rect r = GetRect(Text.LineHeight);
            Widgets.CheckboxLabeled(r, label, ref checkOn);
        }
        public bool ButtonText(string label, string highlightTag = null, float widthPct = 1f) => Widgets.ButtonText(GetRect(30f, widthPct), label);
    }

    public abstract partial class Window
    {
        public Rect windowRect = new Rect(0, 0, 900, 700);
        public bool doCloseX, doCloseButton, forcePause, absorbInputAroundWindow, closeOnClickedOutside, draggable;
        public virtual Vector2 InitialSize => new Vector2(500f, 500f);
        public abstract void DoWindowContents(Rect inRect);
        public virtual void PreOpen() { }
        public virtual void PostOpen() { }
        public virtual void PreClose() { }
        public virtual void PostClose() { }
        public virtual void Close(bool doCloseSound = true) => Find.WindowStack.TryRemove(this, doCloseSound);
    }

    public partial class WindowStack
    {
        public List<Window> windows = new List<Window>();
        public int Count => windows.Count;
        public IEnumerable<Window> Windows => windows;
        public void Add(Window window)
        {
            window.PreOpen();
            windows.Add(window);
            window.PostOpen();
        }
        public bool TryRemove(Window window, bool doCloseSound = true)
        {
            if (!windows.Remove(window)) return false;
            window.PreClose();
            window.PostClose();
            return true;
        }
        public bool IsOpen<T>() => windows.OfType<T>().Any();
        public T WindowOfType<T>() where T : class => windows.OfType<T>().FirstOrDefault();
        public void DrawAll()
        {
            Widgets.drawn.Clear();
            foreach (Window w in windows.ToList()) w.DoWindowContents(new Rect(0, 0, w.InitialSize.x, w.InitialSize.y));
        }
    }

    public enum MenuOptionPriority { Low, Default, High }

    public partial class FloatMenuOption
    {
        public string Label;
        public Action action;
        public MenuOptionPriority Priority;
        public FloatMenuOption(string label, Action action, MenuOptionPriority priority = MenuOptionPriority.Default) { Label = label; this.action = action; Priority = priority; }
        public bool Disabled => action == null;
        public void Chosen(bool colonistOrdering = false) => action?.Invoke();
    }

    public partial class FloatMenu : Window
    {
        public List<FloatMenuOption> options;
        public FloatMenu(List<FloatMenuOption> options) { this.options = options; }
        public override void DoWindowContents(Rect inRect)
        {
            float y = 0f;
            foreach (FloatMenuOption o in options.ToList())
            {
                if (Widgets.ButtonText(new Rect(inRect.x, inRect.y + y, inRect.width, 30f), o.Label)) { o.Chosen(); Close(); }
                y += 30f;
            }
        }
    }

    public abstract partial class Gizmo
    {
        public bool disabled;
        public string disabledReason;
        public void Disable(string reason = null) { disabled = true; disabledReason = reason; }
    }

    public abstract partial class Command : Gizmo
    {
        public string defaultLabel, defaultDesc;
        public Texture icon;
        public float iconDrawScale = 1f;
        public virtual string Label => defaultLabel;
        public virtual void ProcessInput(Event ev) { }
    }

    public partial class Command_Action : Command
    {
        public Action action;
        public override void ProcessInput(Event ev) => action();
    }

    public partial class Command_Toggle : Command
    {
        public Func<bool> isActive;
        public Action toggleAction;
        public override void ProcessInput(Event ev) => toggleAction();
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
