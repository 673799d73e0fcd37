/*
 * Harmony patches that restyle the main menu and starting screens and change several game rules.
 * Prefixes returning false replace the original method entirely. Prefixes returning true run first
 * and let the original follow. Postfixes only adjust __result after the original has run. Several
 * patches read suit state through DubUtils.SuitedUp, keeping suited pawns from bingeing and
 * treating their surroundings as lit.
 */
using System.Collections.Generic;
using System.Linq;
using RenlaLix;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace ValtaVex;

[StaticConstructorOnStartup]
[HarmonyPatch(typeof(OptionListingUtility))]
[HarmonyPatch("DrawOptionListing")]
internal static class Harmony_DrawOptionListing
{
    /// <summary>
    /// Drops menu entries whose label equals the translated LearnToPlay or Tutorial text. Matching
    /// is by exact label, so it depends on the active language's translation.
    /// </summary>
    public static void Prefix(ref List<ListableOption> optList)
    {
        optList.RemoveAll(x => x.label == (string)"LearnToPlay".Translate());
        optList.RemoveAll(x => x.label == (string)"Tutorial".Translate());
    }

    private static Texture2D disco = ContentFinder<Texture2D>.Get("UI/discord");
    private static Texture2D Support = ContentFinder<Texture2D>.Get("UI/Support");
}

[StaticConstructorOnStartup]
[HarmonyPatch(typeof(MainMenuDrawer), "MainMenuOnGUI")]
internal static class Harmony_MainMenuOnGUI
{
    private static readonly Vector2 LudeonLogoSize = new(200f, 58f);
    private static readonly Vector2 TitleSize = new(1032f, 146f);
    private static readonly Vector2 PaneSize = new(450f, 450f);
    private static readonly Texture2D TexLudeonLogo;
    private static readonly Texture2D TexTitle;

    private static float fade;

    static Harmony_MainMenuOnGUI()
    {
        TexLudeonLogo = ContentFinder<Texture2D>.Get("UI/HeroArt/LudeonLogoSmall");
        TexTitle = ContentFinder<Texture2D>.Get("UI/Logo");
    }

    public static Vector2 BGPlanetSize = new(1920f, 1080f);


    /// <summary>
    /// Draws the whole main menu itself and returns false, so the vanilla MainMenuOnGUI never runs.
    /// </summary>
    public static bool Prefix()
    {
        // fade is passed through DubUtils.FInterpTo toward 1 with Time.deltaTime and 0.65 on every
        // call. It then serves as the alpha of every texture drawn below.
        fade = DubUtils.FInterpTo(fade, 1f, Time.deltaTime, 0.65f);
        var color = new Color(1f, 1f, 1f, fade);
        GUI.color = color;
        VersionControl.DrawInfoInCorner();
        // The 450 by 450 pane is centred vertically and moved 50 down, then pinned 30 from the
        // right edge. The 30-high credit strip sits just above it.
        var rect = new Rect(UI.screenWidth / 2f - PaneSize.x / 2f,
            UI.screenHeight / 2f - PaneSize.y / 2f + 50f, PaneSize.x, PaneSize.y);
        rect.x = UI.screenWidth - rect.width - 30f;
        var position = new Rect(0f, rect.y - 30f, UI.screenWidth - 85, 30f);
        Text.Font = GameFont.Medium;
        Text.Anchor = TextAnchor.UpperRight;
        TaggedString taggedString = "MainPageCredit".Translate();
        // Below 990 wide, a dark backing box is drawn at the strip's right end, sized from the
        // measured credit text plus 4 on each side.
        if (UI.screenWidth < 990)
        {
            var rect2 = position;
            rect2.xMin = rect2.xMax - Text.CalcSize(taggedString).x;
            rect2.xMin -= 4f;
            rect2.xMax += 4f;
            GUI.color = new Color(0.2f, 0.2f, 0.2f, 0.5f);
            GUI.DrawTexture(rect2, BaseContent.WhiteTex);
            GUI.color = color;
        }

        Text.Anchor = TextAnchor.UpperLeft;
        Text.Font = GameFont.Small;
        var size = TitleSize;
        // The title shrinks to fit the screen width first, then to 70%. On a 1920 screen, 1032x146
        // stays and becomes about 722x102. On an 800 screen it becomes 800x113, then 560x79. Its
        // bottom edge meets the top of the credit strip.
        if (size.x > UI.screenWidth)
        {
            size *= UI.screenWidth / size.x;
        }

        size *= 0.7f;
        GUI.DrawTexture(new Rect(UI.screenWidth - size.x - 50f, position.y - size.y, size.x, size.y), TexTitle,
            ScaleMode.StretchToFill, true);
        GUI.color = color;
        GUI.DrawTexture(new Rect(UI.screenWidth - 8 - LudeonLogoSize.x, 8f, LudeonLogoSize.x, LudeonLogoSize.y),
            TexLudeonLogo, ScaleMode.StretchToFill, true);
        GUI.color = color;
        // The pane top moves down 17 before the vanilla controls fill it. The flag passed tells
        // them whether any save files exist.
        rect.yMin += 17f;
        MainMenuDrawer.DoMainMenuControls(rect, GenFilePaths.AllSavedGameFiles.Any());
        MainMenuDrawer.DoTranslationInfoRect(new Rect(8f, Verse.UI.screenHeight - 8 - 400f, 240f, 400f));
        // GUI.color goes back to white so later GUI drawing is not tinted by the fade.
        GUI.color = Color.white;
        return false;
    }
}

[StaticConstructorOnStartup]
[HarmonyPatch(typeof(UI_BackgroundMain), "BackgroundOnGUI")]
internal static class Harmony_BackgroundOnGUI
{
    public static float fade;

    public static bool loaded;

    public static Vector2 BGPlanetSize = new(1920f, 1080f);

    public static float zoomscale = 1.4f;

    public static Texture2D BG = null;

    /// <summary>
    /// Sets the override background image on every call, then returns true so the vanilla
    /// background drawing runs with it. The cast requires the current background to be a
    /// UI_BackgroundMain.
    /// </summary>
    public static bool Prefix()
    {
        ((UI_BackgroundMain)UIMenuBackgroundManager.background).overrideBGImage =
            AssetFinder<Texture2D>.Get("bgplanet.psd", false);
        return true;
    }
}

[HarmonyPatch(typeof(Page_ConfigureStartingPawns), "DrawSkillSummaries")]
internal static class Harmony_DrawPawnList
{
    /// <summary>
    /// Replaces the starting-pawn team skill summary with a menu box, a title, then skill rows in
    /// columns a quarter of the inner width. Each row shows the level and name of the colonist that
    /// FindBestSkillOwner returns for that skill.
    /// </summary>
    public static bool Prefix(Page_ConfigureStartingPawns __instance, Rect rect)
    {
        rect.xMin += 10f;
        rect.xMax -= 10f;
        Widgets.DrawMenuSection(rect);
        rect = rect.ContractedBy(10f);
        Text.Font = GameFont.Small;
        Widgets.Label(new Rect(rect.min, new Vector2(rect.width, 45f)), "TeamSkills".Translate());
        Text.Font = GameFont.Tiny;
        rect.yMin += 25f;
        rect = rect.LeftPart(0.25f);
        rect.height = 27f;
        var allDefsListForReading = DefDatabase<SkillDef>.AllDefsListForReading.ToList();
        // Shooting is left out of this panel's copy of the skill list.
        allDefsListForReading.RemoveAll(x => x == SkillDefOf.Shooting);
        // SkillsPerColumn is computed only while negative, from the visible skills left after
        // Shooting is removed. For example, 11 visible skills give ceil(11 / 4) = 3 rows per
        // column.
        if (__instance.SkillsPerColumn < 0)
        {
            __instance.SkillsPerColumn =
                Mathf.CeilToInt(allDefsListForReading.Where(sd => sd.pawnCreatorSummaryVisible).Count() / 4f);
        }

        var num = 0;
        for (var i = 0; i < allDefsListForReading.Count; i++)
        {
            var skillDef = allDefsListForReading[i];
            if (skillDef.pawnCreatorSummaryVisible)
            {
                var rect2 = rect;
                // Integer division and remainder place the nth visible skill, so with 3 per
                // column, n = 4 lands in column 1, row 1.
                rect2.x = rect.x + rect.width * (num / __instance.SkillsPerColumn);
                rect2.y = rect.y + rect.height * (num % __instance.SkillsPerColumn);
                rect2.height = 24f;
                rect2.width -= 4;
                var pawn = __instance.FindBestSkillOwner(skillDef);
                SkillUI.DrawSkill(pawn.skills.GetSkill(skillDef), rect2.Rounded(),
                    SkillUI.SkillDrawMode.Menu, pawn.Name.ToString());
                num++;
            }
        }

        return false;
    }
}

[HarmonyPatch(typeof(SkillUI), "DrawSkillsOf")]
internal static class Harmony_DrawSkillsOf
{
    /// <summary>
    /// Widens levelLabelWidth to fit the widest label among all skill defs, hidden ones included,
    /// and this width only ever grows. Then it draws each cached skill 25 apart from offset and
    /// skips the original.
    /// </summary>
    public static bool Prefix(Pawn p, Vector2 offset, SkillUI.SkillDrawMode mode)
    {
        Text.Font = GameFont.Tiny;
        var allDefsListForReading = DefDatabase<SkillDef>.AllDefsListForReading;
        for (var i = 0; i < allDefsListForReading.Count; i++)
        {
            var num = Text.CalcSize(allDefsListForReading[i].skillLabel.CapitalizeFirst()).x;
            if (num > SkillUI.levelLabelWidth)
            {
                SkillUI.levelLabelWidth = num;
            }
        }

        for (var j = 0; j < SkillUI.skillDefsInListOrderCached.Count; j++)
        {
            var skillDef = SkillUI.skillDefsInListOrderCached[j];
            var y = j * 25f + offset.y;
            SkillUI.DrawSkill(p.skills.GetSkill(skillDef), new Vector2(offset.x, y), mode, string.Empty);
        }

        return false;
    }
}

[HarmonyPatch(typeof(ScenarioLister))]
[HarmonyPatch("ScenariosInCategory")]
public static class Harmony_ScenariosInCategory
{
    /// <summary>
    /// Brings the scenario cache up to date first. For FromDef it returns only scenarios whose def
    /// came from RenlaLixMod's content pack, and other categories fall through to the original. The
    /// query is lazy and runs when the result is enumerated.
    /// </summary>
    public static bool Prefix(ScenarioCategory cat, ref IEnumerable<Scenario> __result)
    {
        ScenarioLister.RecacheIfDirty();
        if (cat == ScenarioCategory.FromDef)
        {
            __result = from x in DefDatabase<ScenarioDef>.AllDefs
                where x.modContentPack == RenlaLixMod.Settings.Mod.Content
                select x.scenario;
            return false;
        }

        return true;
    }
}

[HarmonyPatch(typeof(SkillUI))]
[HarmonyPatch("Reset")]
public static class Harmony_SkillUI
{
    /// <summary>
    /// Rebuilds the order cache with visible skills only, highest listOrder first, and skips the
    /// vanilla Reset. Harmony_DrawSkillsOf draws its rows from this list.
    /// </summary>
    public static bool Prefix()
    {
        SkillUI.skillDefsInListOrderCached =
            DefDatabase<SkillDef>.AllDefs.Where(x => x.visible).OrderByDescending(sd => sd.listOrder)
                .ToList<RimWorld.SkillDef>();
        return false;
    }
}

[HarmonyPatch(typeof(JobGiver_Binge))]
[HarmonyPatch("TryGiveJob")]
public static class H_JobGiver_Binge
{
    /// <summary>
    /// Pawns that DubUtils.SuitedUp reports as suited get no binge job at all, while all others go
    /// on to the original.
    /// </summary>
    public static bool Prefix(Pawn pawn, ref Job __result)
    {
        if (DubUtils.SuitedUp(pawn))
        {
            __result = null;
            return false;
        }

        return true;
    }
}

[HarmonyPatch(typeof(ThingListGroupHelper))]
[HarmonyPatch("Includes")]
public static class H_ThingListGroupHelper
{
    /// <summary>
    /// Defs with CompCargo count as artificial buildings for this request group even when the
    /// original said no.
    /// </summary>
    public static void Postfix(ThingRequestGroup group, ThingDef def, ref bool __result)
    {
        if (group == ThingRequestGroup.BuildingArtificial && def.HasComp(typeof(CompCargo)))
        {
            __result = true;
        }
    }
}

[HarmonyPatch(typeof(GameEnder))]
[HarmonyPatch("CheckOrUpdateGameOver")]
public static class H_CheckOrUpdateGameOver
{
    /// <summary>
    /// Always returns false, so the vanilla game over check never runs.
    /// </summary>
    public static bool Prefix()
    {
        return false;
    }
}

[HarmonyPatch(typeof(GlowGrid))]
[HarmonyPatch("PsychGlowAt")]
public static class H_PsychGlowAt
{
    public static void Postfix(GlowGrid __instance, IntVec3 c, ref PsychGlow __result)
    {
        // Only a Dark result is lifted, and only to Lit, when the first pawn on the cell is suited
        // and the suit is powered.
        if (__result == PsychGlow.Dark && c.GetFirstPawn(__instance.map) is Pawn p &&
            DubUtils.SuitedUp(p, out var eva) && eva.Powered)
        {
            __result = PsychGlow.Lit;
        }
    }
}

[HarmonyPatch(typeof(StatPart_Glow))]
[HarmonyPatch("GlowLevel")]
public static class H_GlowLevel
{
    public static void Postfix(Thing t, ref float __result)
    {
        // Glow below 1 is raised to full for a suited pawn with a powered suit, and values already
        // at 1 or above stay as they are.
        if (__result < 1f && t is Pawn p && DubUtils.SuitedUp(p, out var eva) && eva.Powered)
        {
            __result = 1f;
        }
    }
}
