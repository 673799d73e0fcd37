// Stand-in for the game host (Verse): only what this program calls; windows, dialogs, tabs, gizmos, selection and camera.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse.Sound;

namespace Verse
{
    public enum WindowLayer { GameUI, Dialog, SubSuper, Super }

    public abstract partial class Window
    {
        public WindowLayer layer = WindowLayer.Dialog;
        public float shadowAlpha = 1f;
        public bool preventCameraMotion = true;
        public virtual float Margin => 18f;
        public virtual void ExtraOnGUI() { }
    }

    public partial class WindowStack
    {
        /// <summary>
        /// In this stub the window function runs directly, with no rect, background, shadow, layer
        /// or outside-click handling, unlike the game.
        /// </summary>
        public void ImmediateWindow(int ID, Rect rect, WindowLayer layer, Action doWindowFunc, bool doBackground = true, bool absorbInputAroundWindow = false, float shadowAlpha = 1f, Action doClickOutsideFunc = null) => doWindowFunc();
    }

    public partial class Dialog_MessageBox : Window
    {
        public TaggedString text;
        public string title, buttonAText, buttonBText;
        public Action buttonAAction, buttonBAction, acceptAction, cancelAction;
        public bool buttonADestructive;
        /// <summary>
        /// acceptAction and cancelAction are stored but never called here, while the game runs them
        /// when the accept or cancel key is pressed. The title is not drawn either.
        /// </summary>
        public Dialog_MessageBox(TaggedString text, string buttonAText = null, Action buttonAAction = null, string buttonBText = null, Action buttonBAction = null, string title = null, bool buttonADestructive = false, Action acceptAction = null, Action cancelAction = null, WindowLayer layer = WindowLayer.Dialog)
        {
            this.text = text; this.buttonAText = buttonAText; this.buttonAAction = buttonAAction; this.buttonBText = buttonBText; this.buttonBAction = buttonBAction;
            this.title = title; this.buttonADestructive = buttonADestructive; this.acceptAction = acceptAction; this.cancelAction = cancelAction; this.layer = layer;
            forcePause = true;
            absorbInputAroundWindow = true;
        }
        public override void DoWindowContents(Rect inRect)
        {
            Widgets.Label(inRect.TopPart(0.8f), text);
            Rect buttons = inRect.BottomPart(0.2f);
            if (Widgets.ButtonText(buttonBText == null ? buttons : buttons.LeftHalf(), buttonAText ?? "OK")) { buttonAAction?.Invoke(); Close(); }
            if (buttonBText != null && Widgets.ButtonText(buttons.RightHalf(), buttonBText)) { buttonBAction?.Invoke(); Close(); }
        }
    }

    public partial class Dialog_Rename : Window
    {
        public string curName;
        public Dialog_Rename() { forcePause = true; doCloseX = true; absorbInputAroundWindow = true; closeOnClickedOutside = true; }
        public virtual AcceptanceReport NameIsValid(string name) => name.Length != 0;
        public virtual void SetName(string name) { }
        public override void DoWindowContents(Rect inRect)
        {
            curName = Widgets.TextField(inRect.TopPart(0.5f), curName);
            if (!Widgets.ButtonText(inRect.BottomHalf(), "OK")) return;
            AcceptanceReport report = NameIsValid(curName);
            if (!report.Accepted) { Messages.Message(report.Reason.NullOrEmpty() ? "NameIsInvalid".Translate() : report.Reason, RimWorld.MessageTypeDefOf.RejectInput, false); return; }
            SetName(curName);
            Close();
        }
    }

    public partial class Dialog_InfoCard : Window
    {
        public Thing thing;
        public Def def;
        public Dialog_InfoCard(Thing thing) { this.thing = thing; doCloseX = true; }
        public Dialog_InfoCard(Def onlyDef) { def = onlyDef; doCloseX = true; }
        public override void DoWindowContents(Rect inRect) => Widgets.Label(inRect, thing != null ? thing.LabelCap : def.LabelCap.RawText);
    }

    public partial class Dialog_Slider : Window
    {
        public Func<int, string> textGetter;
        public int from, to, curValue;
        public Action<int> confirmAction;
        public Dialog_Slider(Func<int, string> textGetter, int from, int to, Action<int> confirmAction, int startingValue = int.MinValue)
        {
            this.textGetter = textGetter; this.from = from; this.to = to; this.confirmAction = confirmAction;
            curValue = startingValue == int.MinValue ? from : startingValue;
            forcePause = true;
            closeOnClickedOutside = true;
        }
        public override void DoWindowContents(Rect inRect)
        {
            curValue = (int)Widgets.HorizontalSlider(inRect.TopPart(0.5f), curValue, from, to, true, textGetter(curValue), null, null, 1f);
            if (Widgets.ButtonText(inRect.BottomHalf(), "OK")) { confirmAction(curValue); Close(); }
        }
    }

    public abstract partial class InspectTabBase
    {
        public string labelKey;
        public Vector2 size = new Vector2(432f, 480f);
        public bool open;
        public Rect TabRect => new Rect(0f, UI.screenHeight - 165f - size.y, size.x, size.y);
        public virtual bool IsVisible => true;
        public abstract void FillTab();
        public virtual void OnOpen() { }
        public virtual void ExtraOnGUI() { }
        public virtual void CloseTab() => open = false;
    }

    public abstract partial class ITab : InspectTabBase
    {
        public Thing SelThing => Find.Selector.SingleSelectedThing;
        public Pawn SelPawn => SelThing as Pawn;
    }

    public partial class Selector
    {
        public List<object> selected = new List<object>();
        public List<object> SelectedObjects => selected;
        public int NumSelected => selected.Count;
        public object FirstSelectedObject => selected.FirstOrDefault();
        public Thing SingleSelectedThing => selected.Count == 1 ? selected[0] as Thing : null;
        public void Select(object obj) { if (!selected.Contains(obj)) selected.Add(obj); }
        public void ClearSelection() => selected.Clear();
        public bool IsSelected(object obj) => selected.Contains(obj);
    }

    public interface ISelectable { }

    public enum CameraZoomRange { Closest, Close, Middle, Far, Furthest }

    public partial class CameraDriver
    {
        public Vector2 desiredDolly;
        public IntVec3 lastJumpCell;
        public CameraZoomRange CurrentZoom = CameraZoomRange.Middle;
        /// <summary>
        /// In this stub this is the whole map, not just the cells visible on screen.
        /// </summary>
        public CellRect CurrentViewRect => Find.CurrentMap == null ? CellRect.Empty : new CellRect(0, 0, Find.CurrentMap.Size.x, Find.CurrentMap.Size.z);
        /// <summary>
        /// The cell is only stored here, and the camera does not move as it does in the game.
        /// </summary>
        public void JumpToCurrentMapLoc(IntVec3 cell) => lastJumpCell = cell;
    }

    public static partial class Find
    {
        public static Selector Selector = new Selector();
        public static CameraDriver CameraDriver = new CameraDriver();
        public static RimWorld.MainTabsRoot MainTabsRoot = new RimWorld.MainTabsRoot();
        public static Targeter Targeter = new Targeter();
    }

    public partial class TargetingParameters
    {
        public bool canTargetPawns = true, canTargetBuildings = true, mapObjectTargetsMustBeAutoAttackable = true;
        public Predicate<TargetInfo> validator;
    }

    public partial class Targeter
    {
        public TargetingParameters targetParams;
        public Action<LocalTargetInfo> action;
        /// <summary>
        /// In this stub the parameters and action are only stored: no targeting mode starts, and
        /// caster, actionWhenFinished and mouseAttachment are ignored.
        /// </summary>
        public void BeginTargeting(TargetingParameters targetParams, Action<LocalTargetInfo> action, Pawn caster = null, Action actionWhenFinished = null, Texture2D mouseAttachment = null) { this.targetParams = targetParams; this.action = action; }
    }

    public enum GizmoState { Clear, Mouseover, Interacted, OpenedFloatMenu }

    public partial struct GizmoResult
    {
        public GizmoState State;
        public Event InteractEvent;
        public GizmoResult(GizmoState state) { State = state; InteractEvent = null; }
        public GizmoResult(GizmoState state, Event interactEvent) { State = state; InteractEvent = interactEvent; }
    }

    public partial struct GizmoRenderParms
    {
        public bool highLight, lowLight, isFirst, multipleSelected;
    }

    public abstract partial class Gizmo
    {
        public float order;
        public virtual float GetWidth(float maxWidth) => 75f;
        public abstract GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms);
    }

    public abstract partial class Command
    {
        public KeyBindingDef hotKey;
        public SoundDef activateSound;
        public virtual bool InheritInteractionsFrom(Gizmo other) => true;
        /// <summary>
        /// In this stub the command fires only when its button is clicked, and hotKey is never
        /// checked, unlike the game.
        /// </summary>
        public override GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms)
        {
            Event ev = Event.current;
            if (!Widgets.ButtonText(new Rect(topLeft.x, topLeft.y, GetWidth(maxWidth), 75f), Label) || disabled) return new GizmoResult(GizmoState.Clear);
            activateSound.PlayOneShotOnCamera();
            ProcessInput(ev);
            return new GizmoResult(GizmoState.Interacted, ev);
        }
    }

    public partial class KeyBindingDef : Def
    {
        public KeyCode defaultKeyCodeA, defaultKeyCodeB;
        /// <summary>
        /// Only key A is checked, and only through the current KeyDown event, while the game reads
        /// either bound key. JustPressed is the same test here, whereas in the game it differs from
        /// holding the key down.
        /// </summary>
        public bool IsDown => defaultKeyCodeA != KeyCode.None && Event.current.type == EventType.KeyDown && Event.current.keyCode == defaultKeyCodeA;
        public bool JustPressed => IsDown;
    }

    public partial class FloatMenuOption
    {
        /// <summary>
        /// mouseoverGuiAction, the revalidate targets and the extra-part arguments are ignored in
        /// this stub.
        /// </summary>
        public FloatMenuOption(string label, Action action, MenuOptionPriority priority, Action<Rect> mouseoverGuiAction, Thing revalidateClickTarget = null, float extraPartWidth = 0f, Func<Rect, bool> extraPartOnGUI = null, RimWorld.Planet.WorldObject revalidateWorldClickTarget = null) : this(label, action, priority) { }
    }
}

namespace UnityEngine
{
    public partial class Event
    {
        public KeyCode keyCode;
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static partial class KeyBindingDefOf
    {
        public static KeyBindingDef Misc1, Misc2, Misc3, Misc4, Misc5, Command_ItemForbid;
    }

    [DefOf]
    public static partial class MainButtonDefOf
    {
        public static MainButtonDef World;
    }

    public partial class MainButtonDef : Def
    {
        public Type tabWindowClass, workerClass = typeof(MainButtonWorker);
        MainTabWindow tabWindowInt;
        MainButtonWorker workerInt;
        public MainTabWindow TabWindow => tabWindowInt ??= tabWindowClass == null ? null : (MainTabWindow)Activator.CreateInstance(tabWindowClass);
        public MainButtonWorker Worker => workerInt ??= (MainButtonWorker)Activator.CreateInstance(workerClass);
    }

    public partial class MainButtonWorker
    {
        public MainButtonDef def;
    }

    public partial class MainButtonWorker_ToggleWorld : MainButtonWorker
    {
        public bool resetViewNextTime;
    }

    public partial class MainTabsRoot
    {
        public MainButtonDef OpenTab;
        public void ToggleTab(MainButtonDef newTab, bool playSound = true)
        {
            if (OpenTab?.TabWindow != null) Find.WindowStack.TryRemove(OpenTab.TabWindow, false);
            OpenTab = OpenTab == newTab ? null : newTab;
            if (OpenTab?.TabWindow != null) Find.WindowStack.Add(OpenTab.TabWindow);
        }
    }

    public abstract partial class MainTabWindow : Window
    {
        public MainButtonDef def;
    }

    public abstract partial class ITab_ContentsBase : ITab
    {
        public abstract IList<Thing> container { get; }
        public override void FillTab()
        {
            float curY = 0f;
            foreach (Thing t in container.ToList()) DoThingRow(t.def, t.stackCount, new List<Thing> { t }, size.x, ref curY, null);
        }
        public void DoThingRow(ThingDef thingDef, int count, List<Thing> things, float width, ref float curY, Action<int> discardAction)
        {
            var r = new Rect(0f, curY, width, 28f);
            Widgets.Label(r.LeftPart(0.8f), thingDef.LabelCap + " x" + count);
            if (discardAction != null && Widgets.ButtonText(r.RightPart(0.2f), "Drop")) discardAction(count);
            curY += 28f;
        }
    }
}
