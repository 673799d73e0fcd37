/*
 * Runs a full-screen starting-location picker over the world globe. The window itself has zero
 * size, so all drawing happens in ExtraOnGUI: a left panel lists the scenario planet's
 * LocationDefs, and once hoverDef is set a right panel shows its info and draws a line to its
 * tile. The static hoverDef and DoingMapSettings drive the flow. PreOpen and DoBack reset them.
 * "Next" sets DoingMapSettings and builds a preview through ScreenshotUtil.Reroll. "Start Mission"
 * runs CanDoNext, then DoNext. PostOpen and PostClose must pair, because PostOpen swaps out
 * WorldInspectPane's static TileTabs array and PostClose puts it back.
 */
using System.Linq;
using HarmonyLib;
using System.Text;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;
using Verse.Noise;

/// <summary>
/// Page to select your landing site, based on the default RimWorld page implementation.
/// </summary>
namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Page_SelectLandingSite : Page
    {
        /// <summary>
        /// The starting value only sizes the first frame's scroll view; each ScrollBox call
        /// overwrites it with the measured content height plus one spare row.
        /// </summary>
        private float scrollBoxHeight = 9999;
        /// <summary>
        /// Row height for each location entry; each row also takes 4 extra pixels for the separator
        /// line and its gaps.
        /// </summary>
        private int BoxSizeY = 100;
        public float listH;
        private Vector2 scrollPosition;

        private const float GapBetweenBottomButtons = 10f;

        private const float UseTwoRowsIfScreenWidthBelow = 1340f;
        /// <summary>
        /// Counts the rows drawn in the latest ScrollBox pass; it is static and reset to 0 at the
        /// start of each pass.
        /// </summary>
        static int y;

        /// <summary>
        /// When false, the right panel shows the info view with "Next"; when true, it shows the map
        /// seed view with "Start Mission".
        /// </summary>
        public static bool DoingMapSettings;

        /// <summary>
        /// Input around the window is not absorbed, the screen is not darkened, and camera motion
        /// stays on, so the player can still drag and rotate the globe while the page is open.
        /// </summary>
        public Page_SelectLandingSite()
        {
            this.absorbInputAroundWindow = false;
            this.shadowAlpha = 0f;
            this.preventCameraMotion = false;
        }

        /// <summary>
        /// The location whose panel is drawn on the right; DrawScenarioInfo runs only while it is
        /// non-null, and DoNext and CanDoNext read its Tile.
        /// </summary>
        public static LocationDef hoverDef;

        private WITab[] tileTabs;

        public override string PageTitle => "Select Location";

        /// <summary>
        /// A zero size and zero margin leave the window itself empty; the panels are placed in
        /// screen coordinates instead.
        /// </summary>
        public override Vector2 InitialSize => Vector2.zero;

        public override float Margin => 0f;

        public override void PreOpen()
        {
            base.PreOpen();
            hoverDef = null;
            DoingMapSettings = false;
            // Puts the world renderer into planet mode and flags the world toggle button to reset
            // its view, so the globe shows behind the page.
            Find.World.renderer.wantedMode = WorldRenderMode.Planet;

            Find.WorldInterface.Reset();
            ((MainButtonWorker_ToggleWorld)MainButtonDefOf.World.Worker).resetViewNextTime = true;
        }
        public override void PostOpen()
        {
            base.PostOpen();
            // Here don't need all the tile stuff the world itab shows so null it out until the page closes
            tileTabs = (WITab[])AccessTools.Field(typeof(WorldInspectPane), "TileTabs").GetValue(null);
            // TileTabs is static, so null is the target object; the saved array is written back
            // only in PostClose.
            AccessTools.Field(typeof(WorldInspectPane), "TileTabs").SetValue(null, new WITab[0]);
            LessonAutoActivator.TeachOpportunity(ConceptDefOf.WorldCameraMovement, OpportunityType.Important);
            TutorSystem.Notify_Event("PageStart-SelectStartingSite");
        }


        public override void DoBack()
        {
            // Clears the hovered location and the tile selection before leaving, so a later visit
            // does not start with stale state.
            hoverDef = null;
            Find.WorldInterface.SelectedTile = -1;
            Find.WorldInterface.Reset();
            base.DoBack();
        }

        public override void PostClose()
        {
            base.PostClose();
            AccessTools.Field(typeof(WorldInspectPane), "TileTabs").SetValue(null, tileTabs);
            // The render mode is reset only if a world still exists.
            if (Find.World != null)
                Find.World.renderer.wantedMode = WorldRenderMode.None;

        }


        /// <summary>
        /// Draws nothing; the visible UI comes from ExtraOnGUI.
        /// </summary>
        public override void DoWindowContents(Rect rect)
        {
            if (Find.World == null)
                return;

            if (Find.WorldInterface == null || Find.WorldInterface.SelectedTile < 0)
            {
                var ob = Find.WorldSelector.FirstSelectedObject;

            }
            // don't want much of this stuff, just enough to do the planet map
        }

        public override void ExtraOnGUI()
        {
            base.ExtraOnGUI();

            this.DoScenarioPicker();
            if (hoverDef != null)
                this.DrawScenarioInfo();
        }

        /// <summary>
        /// Sets up a 300x600 panel 25 px from the left edge, centred vertically; at a screen height
        /// of 1080, y = 540 - 300 = 240. After the 25 px title, the 10 px contraction and the 30 px
        /// reserved for the button, the scroll box is 280x525 at (35, 275), and the Back row sits
        /// at y = 275 + 525 + 5 = 805.
        /// </summary>
        public void DoScenarioPicker()
        {
            Rect update = new Rect(25f, 0f, 300f, 600f);
            update.y = UI.screenHeight / 2 - update.height / 2f;

            Widgets.DrawWindowBackground(update);
            Text.Anchor = TextAnchor.MiddleCenter;
            Text.Font = GameFont.Medium;
            Widgets.Label(update.TopPartPixels(25f), PageTitle);
            Text.Anchor = TextAnchor.UpperLeft;
            update.height -= 25f;
            update.y += 25;

            update = update.ContractedBy(Page_SelectLandingSite.GapBetweenBottomButtons);
            update.height -= 30f;

            this.ScrollBox(update, true);
            update.y = update.yMax + 5f;
            update.height = 30f;


            Text.Font = GameFont.Small;
            // Because of &&, CanDoBack is checked only on the frame the button is clicked.
            if (Widgets.ButtonText(update.LeftHalf(), "Back".Translate(), true, true) && this.CanDoBack())
            {
                this.DoBack();
            }
            if (Prefs.DevMode && Find.World != null)
            {
                // In dev mode, shows the selected tile id to the right of the Back button.
                Widgets.Label(new Rect(update.x + 250, update.yMax, Page.BottomButSize.x, Page.BottomButSize.y), Find.WorldSelector.selectedTile.ToString());

            }
        }

        /// <summary>
        /// The scroll view is sized from the previous frame's scrollBoxHeight. With 3 locations,
        /// newrect.y ends at 3 × 104 = 312, yMax is 412, and the next frame uses 512.
        /// </summary>
        public void ScrollBox(Rect canvas, bool drawpics)
        {
            Widgets.DrawMenuSection(canvas);
            canvas = canvas.ContractedBy(4f);
            var slotBox = new Rect(0, 0, canvas.width - 16, scrollBoxHeight);

            Widgets.BeginScrollView(canvas, ref scrollPosition, slotBox, true);
            GUI.BeginGroup(slotBox);

            var planetpart = Current.Game.Scenario.parts.OfType<ScenPart_Planet>().FirstOrDefault();
            y = 0;

            var newrect = slotBox;
            newrect.height = BoxSizeY;

            // Only locations whose Planet matches the scenario's ScenPart_Planet planet are
            // listed.
            foreach (var location in DefDatabase<LocationDef>.AllDefsListForReading.Where(x => x.Planet == planetpart.planet))
            {


                location.Draw(newrect, drawpics);

                newrect.y += BoxSizeY;
                newrect.y += 2;
                GUI.color = Color.grey;
                // Coordinates here are inside the group, so the separator spans from 0 to the
                // canvas width.
                Widgets.DrawLineHorizontal(0, newrect.y, canvas.width);
                GUI.color = Color.white;
                newrect.y += 2;
                y++;
            }

            scrollBoxHeight = newrect.yMax + BoxSizeY;
            GUI.EndGroup();
            Widgets.EndScrollView();

        }

        // don't have a specific picking system as such
        // just entirly mouse drag selection
        // but you select the location by clicking on it

        public bool BehindPlanet(Vector3 pos)
        {
            // Directions are taken from the world origin; if the tile's direction is more than 55
            // degrees from the camera's look point, the tile counts as behind the globe.
            Vector3 posFromCenter = pos.normalized;
            Vector3 currentlyLookingAtPointOnSphere = Find.WorldCameraDriver.CurrentlyLookingAtPointOnSphere;
            return Vector3.Angle(posFromCenter, currentlyLookingAtPointOnSphere) > 55f;
        }

        public void DrawScenarioInfo()
        {


            // Mirrors the left panel on the right, 325 px in from the screen edge.
            Rect scenRect = new Rect(UI.screenWidth - 325, 0f, 300f, 600f);
            scenRect.y = UI.screenHeight / 2 - scenRect.height / 2f;

            // The marker and line are drawn only on Repaint events, and only when a starting tile
            // has been chosen (-1 means none).
            if (Find.GameInitData.startingTile != -1 && Event.current.type == EventType.Repaint)
            {
                Vector3 tilepos = Find.WorldGrid.GetTileCenter(Find.GameInitData.startingTile);
                // Camera screen pixels are divided by UIScale to get UI units, and y is flipped
                // because screen space starts at the bottom and GUI space at the top.
                Vector3 vector = Find.WorldCamera.WorldToScreenPoint(tilepos) / Prefs.UIScale;

                vector.y = (float)UI.screenHeight - vector.y;
                Vector2 vector2 = new Vector2(vector.x, vector.y);
                if (BehindPlanet(tilepos))
                {
                    // For a tile behind the globe, only a thinner line is drawn, with all colour
                    // channels halved, alpha included.
                    Widgets.DrawLine(vector2, scenRect.center, DubGUI.UIblu * (Color.white * .5f), 1.2f);
                }
                else
                {


                    Rect rct = new Rect(0, 0, 50, 50);
                    rct.center = vector2;
                    GUI.color = DubGUI.UIblu;
                    Widgets.DrawTextureFitted(rct, ContentFinder<Texture2D>.Get("UI/Overlays/TargetHighlight_Square"), 1f);
                    GUI.color = Color.white;
                    Widgets.DrawLine(vector2, scenRect.center, DubGUI.UIblu, 1.6f);
                }
            }
            Widgets.DrawMenuSection(scenRect);
            DubGUI.DrawOutline(scenRect);
            // Keeps a 50 px strip at the bottom; the buttons are placed at yMax, inside that
            // strip.
            scenRect.height -= 50;
            if (DoingMapSettings)
            {
                hoverDef.DrawMapSeedPanel(scenRect.ContractedBy(2f));
                if (Widgets.ButtonText(new Rect(scenRect.xMax - Page_SelectLandingSite.GapBetweenBottomButtons - Page.BottomButSize.x, scenRect.yMax,
                    Page.BottomButSize.x, Page.BottomButSize.y),
                    "Start Mission", true, true))
                {
                    if (this.CanDoNext())
                    {
                        this.DoNext();
                        // Returns at once because DoNext moves on to the next page.
                        return;
                    }
                }

            }
            else
            {
                hoverDef.DrawInfoPanel(scenRect.ContractedBy(2f));
                if (Widgets.ButtonText(new Rect(scenRect.x + Page_SelectLandingSite.GapBetweenBottomButtons, scenRect.yMax,
                    Page.BottomButSize.x, Page.BottomButSize.y),
                    "Next", true, true))
                {
                    // Switches the panel to map settings and builds the terrain preview for the
                    // hovered tile.
                    DoingMapSettings = true;
                    ScreenshotUtil.Reroll(hoverDef.Tile);
                }

            }

        }


        public override void DoNext()
        {
            // The tile is written again here because DoNext can also be reached without CanDoNext.
            Find.GameInitData.startingTile = hoverDef.Tile;
            base.DoNext();
        }

        public override bool CanDoNext()
        {
            if (!base.CanDoNext())
            {
                return false;
            }

            // This writes startingTile as a side effect even when the check then fails, so the
            // validation always runs on the hovered location's tile.
            Find.GameInitData.startingTile = hoverDef.Tile;
            int startingTile = Find.GameInitData.startingTile;
            if (startingTile < 0)
            {
                Messages.Message("MustSelectStartingSite".TranslateWithBackup("MustSelectLandingSite"), MessageTypeDefOf.RejectInput, historical: false);
                return false;
            }

            StringBuilder stringBuilder = new StringBuilder();
            // The validator appends its rejection reason to the builder, which becomes the
            // on-screen message.
            if (!TileFinder.IsValidTileForNewSettlement(startingTile, stringBuilder))
            {
                Messages.Message(stringBuilder.ToString(), MessageTypeDefOf.RejectInput, historical: false);
                return false;
            }

            return true;
        }

        
    }
}
