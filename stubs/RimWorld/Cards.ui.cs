// Stand-in for the game host (RimWorld): only what this program calls; cards, menus, schedules and listings that paint nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public static partial class SkillUI
    {
        public enum SkillDrawMode { Gameplay, Menu }
        public static List<SkillDef> skillDefsInListOrderCached;
        public static float levelLabelWidth = -1f;
        public static void Reset() => skillDefsInListOrderCached = DefDatabase<SkillDef>.AllDefs.Where(d => d.visible).OrderByDescending(d => d.listOrder).ToList();
        public static void DrawSkillsOf(Pawn p, Vector2 offset, SkillDrawMode mode)
        {
            if (skillDefsInListOrderCached == null) Reset();
            for (int i = 0; i < skillDefsInListOrderCached.Count; i++) DrawSkill(p.skills.GetSkill(skillDefsInListOrderCached[i]), new Vector2(offset.x, offset.y + i * 27f), mode);
        }
        public static void DrawSkill(SkillRecord skill, Vector2 topLeft, SkillDrawMode mode, string tooltipPrefix = "") => DrawSkill(skill, new Rect(topLeft.x, topLeft.y, 230f, 24f), mode, tooltipPrefix);
        public static void DrawSkill(SkillRecord skill, Rect holdingRect, SkillDrawMode mode, string tooltipPrefix = "") => Widgets.Label(holdingRect, skill.def.LabelCap + " " + skill.Level);
    }

    public static partial class NeedsCardUtility
    {
        public static List<Need> displayNeeds = new List<Need>();
        public static Vector2 GetSize(Pawn pawn) { UpdateDisplayNeeds(pawn); return new Vector2(225f, displayNeeds.Count * 40f + 20f); }
        public static void UpdateDisplayNeeds(Pawn pawn)
        {
            displayNeeds.Clear();
            displayNeeds.AddRange(pawn.needs.AllNeeds);
            PawnNeedsUIUtility.SortInDisplayOrder(displayNeeds);
        }
        /// <summary>
        /// Only the needs are drawn here. The thought scroll position is ignored and no mood
        /// thoughts are shown, unlike RimWorld's card.
        /// </summary>
        public static void DoNeedsMoodAndThoughts(Rect rect, Pawn pawn, ref Vector2 thoughtScrollPosition) => DoNeeds(rect, pawn);
        public static void DoNeeds(Rect rect, Pawn pawn)
        {
            UpdateDisplayNeeds(pawn);
            for (int i = 0; i < displayNeeds.Count; i++) displayNeeds[i].DrawOnGUI(new Rect(rect.x, rect.y + i * 40f, rect.width, 40f));
        }
    }

    public static partial class PawnNeedsUIUtility
    {
        /// <summary>
        /// Empty here, so needs stay in the order pawn.needs.AllNeeds gives. RimWorld sorts them by
        /// each need def's list priority.
        /// </summary>
        public static void SortInDisplayOrder(List<Need> needs) { }
        public static void GetThoughtGroupsInDisplayOrder(Need_Mood mood, List<Thought> outThoughtGroupsPresent) => mood.thoughts.GetDistinctMoodThoughtGroups(outThoughtGroupsPresent);
        public static Thought GetLeadingThoughtInGroup(List<Thought> thoughtsInGroup) => thoughtsInGroup.OrderByDescending(t => Math.Abs(t.MoodOffset())).FirstOrDefault();
    }

    public static partial class TimeAssignmentSelector
    {
        public static TimeAssignmentDef selectedAssignment = TimeAssignmentDefOf.Work;
        public static void DrawTimeAssignmentSelectorGrid(Rect rect)
        {
            foreach (TimeAssignmentDef ta in DefDatabase<TimeAssignmentDef>.AllDefs) { DrawTimeAssignmentSelectorFor(rect.LeftPartPixels(64f), ta); rect.xMin += 64f; }
        }
        public static void DrawTimeAssignmentSelectorFor(Rect rect, TimeAssignmentDef ta)
        {
            if (Widgets.ButtonInvisible(rect)) selectedAssignment = ta;
            Widgets.Label(rect, ta.LabelCap);
        }
    }

    public partial class PawnTable { }

    public partial class PawnColumnWorker_Timetable
    {
        public void DoHeader(Rect rect, PawnTable table) { }
        public void DoCell(Rect rect, Pawn pawn, PawnTable table)
        {
            float w = rect.width / 24f;
            for (int hour = 0; hour < 24; hour++)
                if (Widgets.ButtonInvisible(new Rect(rect.x + hour * w, rect.y, w, rect.height))) pawn.timetable.SetAssignment(hour, TimeAssignmentSelector.selectedAssignment);
        }
    }

    public static partial class InspectPaneFiller
    {
        public static void DoPaneContentsFor(ISelectable sel, Rect rect) => DrawInspectStringFor(sel, rect);
        /// <summary>
        /// Empty here, as are the three methods after it, so the health, mood, timetable and area
        /// rows draw nothing. RimWorld fills them in.
        /// </summary>
        public static void DrawHealth(WidgetRow row, Thing t) { }
        public static void DrawMood(WidgetRow row, Pawn pawn) { }
        public static void DrawTimetableSetting(WidgetRow row, Pawn pawn) { }
        public static void DrawAreaAllowed(WidgetRow row, Pawn pawn) { }
        public static void DrawInspectStringFor(ISelectable sel, Rect rect) { if (sel is Thing t) Widgets.Label(rect, t.GetInspectString()); }
    }

    public static partial class TransferableUIUtility
    {
        public partial struct ExtraInfo
        {
            public string key, value, tip;
            /// <summary>
            /// The color and lastFlashTime arguments are dropped here. RimWorld keeps them on the
            /// struct.
            /// </summary>
            public ExtraInfo(string key, string value, Color color, string tip, float lastFlashTime = -9999f) { this.key = key; this.value = value; this.tip = tip; }
        }
        public static void DrawExtraInfo(List<ExtraInfo> info, Rect rect)
        {
            for (int i = 0; i < info.Count; i++) Widgets.Label(new Rect(rect.x + i * rect.width / info.Count, rect.y, rect.width / info.Count, rect.height), info[i].key + " " + info[i].value);
        }
    }

    public partial class TransferableOneWay
    {
        public List<Thing> things = new List<Thing>();
        public int countToTransfer;
        public Thing AnyThing => things.FirstOrDefault();
        public ThingDef ThingDef => AnyThing?.def;
        public bool HasAnyThing => things.Count > 0;
        public int CountToTransfer => countToTransfer;
        public void ForceTo(int value) => countToTransfer = value;
    }

    public partial class GameplayTipWindow
    {
        public static void DrawWindow(Vector2 offset, bool useWindowStack) => Widgets.Label(new Rect(offset.x, offset.y, 300f, 60f), "GameplayTip");
    }

    public static partial class ColonistBarColonistDrawer
    {
        public static readonly Vector2 PawnTextureSize = new Vector2(48f, 64f);
        public static readonly Vector3 PawnTextureCameraOffset = new Vector3(0f, 0f, 0.3f);
    }

    public static partial class PortraitsCache
    {
        /// <summary>
        /// Returns a new texture sized from size on every call and ignores every other argument.
        /// RimWorld renders the pawn's portrait and caches it, and SetDirty below, which clears
        /// that cache in RimWorld, does nothing here.
        /// </summary>
        public static RenderTexture Get(Pawn pawn, Vector2 size, Rot4 rotation, Vector3 cameraOffset = default, float cameraZoom = 1f, bool supersample = true, bool compensateForUIScale = true, bool renderHeadgear = true, bool renderClothes = true, Dictionary<Apparel, Color> overrideApparelColors = null, Color? overrideHairColor = null, bool stylingStation = false) => new RenderTexture((int)size.x, (int)size.y, 24);
        public static void SetDirty(Pawn pawn) { }
    }

    public static partial class CharacterCardUtility
    {
        public static Vector2 PawnCardSize(Pawn pawn) => new Vector2(570f, 470f);
        public static void DrawCharacterCard(Rect rect, Pawn pawn, Action randomizeCallback = null, Rect creationRect = default) => Widgets.Label(rect.TopPartPixels(30f), pawn.LabelCap);
    }

    public partial class ListableOption
    {
        public string label;
        public Action action;
        public string uiHighlightTag;
        public ListableOption(string label, Action action, string uiHighlightTag = null) { this.label = label; this.action = action; this.uiHighlightTag = uiHighlightTag; }
    }

    public static partial class OptionListingUtility
    {
        public static float DrawOptionListing(Rect rect, List<ListableOption> optList)
        {
            float y = 0f;
            foreach (ListableOption opt in optList)
            {
                if (Widgets.ButtonText(new Rect(rect.x, rect.y + y, rect.width, 45f), opt.label)) opt.action?.Invoke();
                y += 52f;
            }
            return y;
        }
    }

    public static partial class MainMenuDrawer
    {
        public static void MainMenuOnGUI() => DoMainMenuControls(new Rect(UI.screenWidth / 2f - 225f, UI.screenHeight / 2f - 175f, 450f, 450f), false);
        public static void DoMainMenuControls(Rect rect, bool anyMapFiles)
        {
            // Every option has a null action, so clicking any menu entry does nothing here, unlike
            // RimWorld's main menu.
            var options = new List<ListableOption> { new ListableOption("Tutorial".Translate(), null), new ListableOption("NewColony".Translate(), null) };
            if (anyMapFiles) options.Add(new ListableOption("LoadGame".Translate(), null));
            options.Add(new ListableOption("LearnToPlay".Translate(), null));
            options.Add(new ListableOption("Options".Translate(), null));
            OptionListingUtility.DrawOptionListing(rect.LeftHalf(), options);
        }
        public static void DoTranslationInfoRect(Rect outRect) { }
    }

    public partial class UIMenuBackground { }

    public partial class UI_BackgroundMain : UIMenuBackground
    {
        public Texture2D overrideBGImage;
    }

    public static partial class UIMenuBackgroundManager
    {
        public static UIMenuBackground background = new UI_BackgroundMain();
    }

    public partial class Listing_TreeThingFilter : Listing
    {
        public float LabelWidth => ColumnWidth - 26f;
        public void DoThingDef(ThingDef tDef, int nestLevel, Map map)
        {
            Widgets.Label(new Rect(nestLevel * 12f, curY, LabelWidth, 20f), tDef.LabelCap);
            curY += 20f;
        }
    }

    public partial class ArchitectCategoryTab
    {
        public DesignationCategoryDef def;
        public ArchitectCategoryTab(DesignationCategoryDef def) { this.def = def; }
    }

    public partial class MainTabWindow_Architect : MainTabWindow
    {
        public List<ArchitectCategoryTab> desPanelsCached;
        public override void PreOpen() { base.PreOpen(); CacheDesPanels(); }
        public void CacheDesPanels() => desPanelsCached = DefDatabase<DesignationCategoryDef>.AllDefs.Select(d => new ArchitectCategoryTab(d)).ToList();
        public override void DoWindowContents(Rect inRect)
        {
            for (int i = 0; i < desPanelsCached.Count; i++) Widgets.ButtonText(new Rect(inRect.x, inRect.y + i * 32f, 200f, 32f), desPanelsCached[i].def.LabelCap);
        }
    }
}
