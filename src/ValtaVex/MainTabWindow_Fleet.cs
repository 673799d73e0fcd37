/*
 * Draws a main-tab window for managing the fleet of ships held by the world component
 * WorldComp_Fleet. The window has a ship list at top left, a detail panel for the selected ship
 * below it, a mission-status banner across the top right, and a large right panel whose content
 * depends on the ship's configuration. DoWindowContents runs every GUI frame, picks a default
 * selection and calls the Draw* helpers, which all read the shared selectedShip field. Cargo is
 * edited through DrawCargoRect and DoAreaRow, which change selectedShip.cargoManifest directly and
 * check mass with GetCargoMass and TotalCargoMass. Hovering a cargo row stores it in HoverItem so
 * the right-hand detail list can show it. PostOpen must set Fleet before anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Verse;
using Verse.Sound;
using RimWorld;
using UnityEngine;
using RimWorld.Planet;

namespace ValtaVex
{
    /// <summary>
    /// The attribute makes the game run the static initializers during startup, so the
    /// ContentFinder texture lookups below happen on the main thread while loading rather than at
    /// first use.
    /// </summary>
    [StaticConstructorOnStartup]
	public class MainTabWindow_Fleet : MainTabWindow
	{
        /// <summary>
        /// Size in pixels used to request the portrait from PortraitsCache and to place it in
        /// DrawCrewRect; its width is also the width of the "Swap crew" button under the portrait.
        /// </summary>
        private static readonly Vector2 PawnPortraitSize = new Vector2(100f, 140f);
        /// <summary>
        /// DrawShipRect draws cargobooster for Cargo-config ships and Booster for every other
        /// config.
        /// </summary>
        private static readonly Texture2D Booster = ContentFinder<Texture2D>.Get("UI/booster", true);
        private static readonly Texture2D cargobooster = ContentFinder<Texture2D>.Get("UI/cargobooster", true);
        private static readonly Texture2D Rename = ContentFinder<Texture2D>.Get("UI/Buttons/Rename", true);
        /// <summary>
        /// Label colour for ships flagged retired in the ship list.
        /// </summary>
        private static readonly Color retiredCol = Color.red;
        /// <summary>
        /// The ship whose details the window shows; every Draw* helper reads it, and
        /// DoWindowContents sets it to the first ship when it is null.
        /// </summary>
        public ShipData selectedShip;
        public WorldComp_Fleet Fleet;
        /// <summary>
        /// Crew member shown in the crew tab; set when a ship is picked in the list or a crew tab
        /// is clicked, and null when the picked ship has no crew.
        /// </summary>
        public Pawn selectPawn;
        /// <summary>
        /// For Crew-config ships, true shows the cargo editor and false shows selectPawn; the Cargo
        /// tab sets it true and each crew tab sets it false.
        /// </summary>
        public bool cargoSelected = true;

        private Vector2 scrollPosition = Vector2.zero;

        public override void PostOpen()
        {
            base.PostOpen();
            // DoWindowContents dereferences Fleet on its first frame, so it has to be fetched
            // here; it is fetched again on each opening, so it follows the current world.
            this.Fleet = Find.World.GetComponent<WorldComp_Fleet>();
        }
        /// <summary>
        /// Scroll offsets are fields so each list keeps its position between frames: this one for
        /// the cargo list, projectListScrollPosition for the ship list.
        /// </summary>
        private Vector2 CargoRectScrollPosition;
        private Vector2 projectListScrollPosition;
        /// <summary>
        /// Filter text read by Shist.
        /// </summary>
        public string searchString;
        /// <summary>
        /// Height of the cargo list content, measured while the rows are laid out and used as the
        /// scroll view height on the following frame, because the row count is only known after
        /// drawing.
        /// </summary>
        public float scrollHeight;
        /// <summary>
        /// Last cargo row under the mouse, set in DoAreaRow; nothing here clears it when the mouse
        /// leaves, so the right panel keeps showing the last hovered row.
        /// </summary>
        public ThingManifest HoverItem;

        /// <summary>
        /// Draws a centred yellow placeholder inside a menu section, then puts the text anchor,
        /// colour and font back, because Verse keeps these as static state that every later draw
        /// call inherits.
        /// </summary>
        public void noCrew(Rect emptyRect)
        {
            Widgets.DrawMenuSection(emptyRect);
            Text.Anchor = TextAnchor.MiddleCenter;
            GUI.color = Color.yellow;
            Text.Font = GameFont.Medium;
            Widgets.Label(new Rect(0f, 0f, emptyRect.width, emptyRect.height), "No Crew");
            Text.Anchor = TextAnchor.UpperLeft;
            GUI.color = Color.white;
            Text.Font = GameFont.Small;
        }
        /// <summary>
        /// Same placeholder as noCrew with a different text; DoWindowContents calls it when the
        /// fleet is empty and then returns.
        /// </summary>
        public void noShips(Rect emptyRect)
        {
            Widgets.DrawMenuSection(emptyRect);
            Text.Anchor = TextAnchor.MiddleCenter;
            GUI.color = Color.yellow;
            Text.Font = GameFont.Medium;
            Widgets.Label(new Rect(0f, 0f, emptyRect.width, emptyRect.height), "No Ships");
            Text.Anchor = TextAnchor.UpperLeft;
            GUI.color = Color.white;
            Text.Font = GameFont.Small;
        }
        public override void DoWindowContents(Rect inRect)
        {
            // The ship list is a fixed 250x320 box below the 45px button row, and the detail box
            // fills the rest of the left column after a 10px gap. Everything on the right starts
            // at x 260. Example: with an inRect height of 700, the detail box starts at y 330 and
            // is 700 - 55 - 320 = 325 tall.
            Rect LeftListboxRect = new Rect(0f, 45f, 250f, 320f);
            Rect LeftListboxORect = new Rect(0f, LeftListboxRect.yMax + 10, LeftListboxRect.width, inRect.height - 55 - 320);
            Rect topRightRect = new Rect(LeftListboxORect.xMax + 10, 0f, inRect.width - LeftListboxRect.width-30, 45);

            // Both rects start at y 75. The crew tabs are drawn along the top of launchstatusRect,
            // and the panel content uses launchstatusRect2, whose height is reduced by 30 more to
            // end at the window bottom.
            Rect launchstatusRect = new Rect(LeftListboxORect.xMax + 10, 75, inRect.width - LeftListboxRect.width - 10, inRect.height - 45);
            Rect launchstatusRect2 = new Rect(LeftListboxORect.xMax + 10, 75, inRect.width - LeftListboxRect.width - 10, inRect.height -75);
            Rect RightMostPanel = new Rect(LeftListboxORect.xMax + 10, 45, inRect.width - LeftListboxRect.width - 10, inRect.height - 45);
            Rect RightMostPanel2 = new Rect(LeftListboxORect.xMax + 10, 45, inRect.width - LeftListboxRect.width - 10, inRect.height - 45);


            // The Build Ship button only appears while no ship is in the Building state.
            // doMouseoverSound is off, and the click sound is played by hand once the dialog is
            // queued.
            if (Fleet.Ships.All(s => s.missionState != missionStatus.Building) && Widgets.ButtonText(new Rect(0, 0, 150, 35), "Build Ship",doMouseoverSound:false))
            {
                Find.WindowStack.Add(new Dialog_PickShipBuildConfig(Fleet));
                SoundDefOf.Click.PlayOneShotOnCamera();
            }
            // With nothing selected, the first ship is picked. With an empty fleet the right side
            // shows "No Ships" and the method stops before any helper that dereferences
            // selectedShip.
            if (this.selectedShip == null)
            {
                if(Fleet.Ships.Any())
                selectedShip = Fleet.Ships.FirstOrDefault();
                else
                {
                    noShips(RightMostPanel2);
                    return;
                }
            }


            Widgets.DrawMenuSection(LeftListboxRect);
            Widgets.DrawMenuSection(LeftListboxORect);
            // Filled only for Crew-config ships that have crew.
            List<TabRecord> tabs = new List<TabRecord>();
            
            DrawListboxRect(LeftListboxRect);
            DrawShipRect(LeftListboxORect);
            DrawLaunchRect(topRightRect);
            // The right panel depends on ShipConfig: Cargo ships get the full cargo editor, Crew
            // ships get a Cargo tab plus one tab per crew member, and Rescue ships get only a
            // label.
            if(this.selectedShip.ShipConfig == shipConfig.Cargo)
            {
                Widgets.DrawMenuSection(RightMostPanel);
                DrawCargoRect(RightMostPanel);
            }

            if (this.selectedShip.ShipConfig == shipConfig.Crew)
            {
                Widgets.DrawMenuSection(launchstatusRect2);
                // A Crew ship with nobody aboard shows "No Crew" and no tabs.
                if (selectedShip.crewManifest.NullOrEmpty())
                {
                    Text.Anchor = TextAnchor.MiddleCenter;
                    GUI.color = Color.yellow;
                    Text.Font = GameFont.Medium;
                    Widgets.Label(RightMostPanel2, "No Crew");
                    Text.Anchor = TextAnchor.UpperLeft;
                    GUI.color = Color.white;
                    Text.Font = GameFont.Small;
                }
                else
                {
                    // The content is drawn before the tabs are built, so a tab click changes what
                    // is shown on the next frame.
                    if (cargoSelected)
                    {
                        DrawCargoRect(launchstatusRect2);
                    }
                    else
                    {
                        DrawCrewRect(launchstatusRect2);
                    }
                    // A member tab is highlighted only when cargo is not shown and that pawn is
                    // selectPawn, so if selectPawn is not aboard this ship no member tab is
                    // highlighted until one is clicked.
                    tabs.Add(new TabRecord("Cargo", delegate {
                        this.cargoSelected = true;
                    }, cargoSelected));
                    // Each delegate captures its own pawn, because the C# foreach variable is new
                    // on each iteration.
                    foreach (var pawn in selectedShip.crewManifest)
                    {
                        tabs.Add(new TabRecord(pawn.LabelShort, delegate
                        {
                            this.selectPawn = pawn;
                            cargoSelected = false;
                        }, !cargoSelected && selectPawn == pawn));
                    }
                    // 200f is the maximum width of a single tab.
                    TabDrawer.DrawTabs(launchstatusRect, tabs, 200f);
                }
            }
            if(this.selectedShip.ShipConfig == shipConfig.Rescue)
            {
                Widgets.DrawMenuSection(RightMostPanel2);
                Text.Anchor = TextAnchor.MiddleCenter;
                GUI.color = Color.yellow;
                Text.Font = GameFont.Medium;
                Widgets.Label(RightMostPanel2, "Rescue Ship");
                Text.Anchor = TextAnchor.UpperLeft;
                GUI.color = Color.white;
                Text.Font = GameFont.Small;
            }

            // Reset the global text state once more in case a branch above left it changed.
            Text.Anchor = TextAnchor.UpperLeft;
            GUI.color = Color.white;
            Text.Font = GameFont.Small;
        }
        /// <summary>
        /// Shows one status line for the selected ship in green medium text, centred in the
        /// top-right strip; mission states without a branch here leave the strip empty.
        /// </summary>
        private void DrawLaunchRect(Rect OutRect)
        {

            if (selectedShip == null)
            {
                return;
            }
            GUI.BeginGroup(OutRect);
            Text.Anchor = TextAnchor.MiddleCenter;
            GUI.color = Color.green;
            Text.Font = GameFont.Medium;
            Rect rect = new Rect(0f, 0f, OutRect.width, OutRect.height);
            if (selectedShip.missionState == missionStatus.Fueling)
            {
                Widgets.Label(rect, "Fueling");
            }
            if (selectedShip.missionState == missionStatus.Landed)
            {
                Widgets.Label(rect, "Landed");
            }
            if (selectedShip.missionState == missionStatus.OnRoute)
            {
                // For timed states the remaining timer (in ticks) is turned into seconds and shown
                // as the TimeSpan's hours, minutes and seconds parts, followed by the game's own
                // period text. Example: 3600 ticks is 60 seconds and reads "00h:01m:00s".
                TimeSpan t = TimeSpan.FromSeconds(GenTicks.TicksToSeconds(selectedShip.timer));
                string answer = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                                t.Hours,
                                t.Minutes,
                                t.Seconds);
                Widgets.Label(rect, "On Route : " + answer + " (" + selectedShip.timer.ToStringTicksToPeriod() + ")");
            }
            if (selectedShip.missionState == missionStatus.Preparing)
            {
                TimeSpan t = TimeSpan.FromSeconds(GenTicks.TicksToSeconds(selectedShip.timer));
                string answer = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                                t.Hours,
                                t.Minutes,
                                t.Seconds);
                Widgets.Label(rect, "Preparing : " + answer + " (" + selectedShip.timer.ToStringTicksToPeriod() + ")");
            }
            if (selectedShip.missionState == missionStatus.Returning)
            {
                TimeSpan t = TimeSpan.FromSeconds(GenTicks.TicksToSeconds(selectedShip.timer));
                string answer = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                                t.Hours,
                                t.Minutes,
                                t.Seconds);
                Widgets.Label(rect, "Returning : " + answer + " (" + selectedShip.timer.ToStringTicksToPeriod() + ")");
            }
            if (selectedShip.missionState == missionStatus.EntryPhase)
            {
                TimeSpan t = TimeSpan.FromSeconds(GenTicks.TicksToSeconds(selectedShip.timer));
                string answer = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                                t.Hours,
                                t.Minutes,
                                t.Seconds);
                Widgets.Label(rect, "Entry Phase : " + answer + " (" + selectedShip.timer.ToStringTicksToPeriod() + ")");
            }

            if (selectedShip.missionState == missionStatus.Landing)
            {
                Widgets.Label(rect, "Landing");
            }
            if (selectedShip.missionState == missionStatus.Launching)
            {
                TimeSpan t = TimeSpan.FromSeconds(GenTicks.TicksToSeconds(selectedShip.timer));
                string answer = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                                t.Hours,
                                t.Minutes,
                                t.Seconds);
                // Launching uses the same format with a leading minus, so it reads as a countdown.
                Widgets.Label(rect, "Launch : -" + answer + " (" + selectedShip.timer.ToStringTicksToPeriod() + ")");
            }
            if (selectedShip.missionState == missionStatus.Destroyed)
            {
                // Destroyed and GoForLaunch replace the green with their own colour; white is
                // restored before EndGroup.
                GUI.color = Color.red;
                Widgets.Label(rect, "Vehicle Lost");
            }
            if (selectedShip.missionState == missionStatus.GoForLaunch)
            {
                GUI.color = Color.cyan;
                Widgets.Label(rect, "Go For Launch");
            }

            Text.Anchor = TextAnchor.UpperLeft;
            GUI.color = Color.white;
            Text.Font = GameFont.Small;
            GUI.EndGroup();
        }
        /// <summary>
        /// Draws the selected crew member's portrait and character card inside a 10px margin; when
        /// selectPawn is null, only the empty group is drawn.
        /// </summary>
        private void DrawCrewRect(Rect OutRect)
        {
            if (selectedShip == null)
            {
                return;
            }
            GUI.BeginGroup(OutRect.ContractedBy(10f));
            if (selectPawn != null)
            {
                // The portrait comes from PortraitsCache at PawnPortraitSize, facing south, with
                // the colonist bar camera offset.
                var tex = PortraitsCache.Get(selectPawn, PawnPortraitSize, Rot4.South, ColonistBarColonistDrawer.PawnTextureCameraOffset, 1.28205f, true, true, true, true, null, null, false);
                GUI.DrawTexture(new Rect(0, 20f, PawnPortraitSize.x, PawnPortraitSize.y), tex);

                // The card sits to the right of the portrait at x 150 and takes its size from
                // PawnCardSize, with 15px of extra height.
                CharacterCardUtility.DrawCharacterCard(new Rect(150f, 15f, CharacterCardUtility.PawnCardSize(selectPawn).x, CharacterCardUtility.PawnCardSize(selectPawn).y+15f), selectPawn);
                // Crew can only be swapped while the ship is Building, Suspended or Preparing; the
                // same three states also gate cargo editing in DrawCargoRect and DoAreaRow.
                if ((selectedShip.missionState == missionStatus.Building || selectedShip.missionState == missionStatus.Suspended || selectedShip.missionState == missionStatus.Preparing) && Widgets.ButtonText(new Rect(0, 170f, PawnPortraitSize.x, 30f), "Swap crew"))
                {
                    Find.WindowStack.Add(new Dialog_PickColonist(selectPawn, selectedShip));
                }
            }
            GUI.EndGroup();
        }
        /// <summary>
        /// From top to bottom, draws a colour legend, the mass summary with an add button, then a
        /// scrolling list of cargoManifest rows on the left and the contents of the hovered row on
        /// the right.
        /// </summary>
        private void DrawCargoRect(Rect inrect)
        {
            Rect listingRectInner = new Rect(inrect.x + 20f, inrect.y + 5f, inrect.width - 60, 30f);
            // The legend has one 10px box per CargoCodeDef in its colour, with its label as
            // tooltip; x advances 20px per box (10px width plus a 10px gap).
            foreach (CargoCodeDef def in DefDatabase<CargoCodeDef>.AllDefsListForReading)
            {
                listingRectInner.width = 10f;
                Widgets.DrawBoxSolid(listingRectInner, def.Color);
                TooltipHandler.TipRegion(listingRectInner, def.LabelCap);
                listingRectInner.x = listingRectInner.xMax + 10f;
            }
            // TotalCargoMass includes the crew's body mass, so crew count against the
            // transporter's massCapacity.
            float totalMass = TotalCargoMass();
            listingRectInner.width = 200f;
            Text.Anchor = TextAnchor.MiddleCenter;
            Widgets.Label(listingRectInner, "Cargo: "+totalMass.ToStringMass()+ " / "+ selectedShip.shipDef.GetCompProperties<CompProperties_Transporter>().massCapacity);
            Text.Anchor = TextAnchor.UpperLeft;
       
            // The add button sits to the right of the 200px mass label.
            listingRectInner.x = listingRectInner.xMax + 10f;
            if (selectedShip.missionState == missionStatus.Building || selectedShip.missionState == missionStatus.Suspended || selectedShip.missionState == missionStatus.Preparing)
            {
                // The button is hidden once the total mass reaches capacity.
                if (totalMass < selectedShip.shipDef.GetCompProperties<CompProperties_Transporter>().massCapacity)
                {
                    if (Widgets.ButtonText(listingRectInner, "Add cargo", true, true, true))
                    {
                        List<FloatMenuOption> list = new List<FloatMenuOption>();
                        foreach (CargoContentsDef cargoDef in DefDatabase<CargoContentsDef>.AllDefsListForReading)
                        {
                            // When picked, each option re-checks mass, the per-ship limit and
                            // acceptance. Because num is only cleared and not returned early,
                            // every failing check shows its own message. The mass check uses the
                            // totalMass captured when the menu was drawn.
                            list.Add(new FloatMenuOption(cargoDef.label, delegate ()
                            {
                                bool num = true;
                                if ((GetCargoMass(cargoDef) + totalMass < selectedShip.shipDef.GetCompProperties<CompProperties_Transporter>().massCapacity) == false)
                                {
                                    num = false;
                                    Messages.Message("Overweight", MessageTypeDefOf.RejectInput, true);
                                }
                                // A MaxPerShip of zero or less means no limit. Otherwise the
                                // summed count of this def over all manifest entries must stay
                                // below the limit before one more is added. Example: with
                                // MaxPerShip 2 and two units aboard, the sum 2 >= 2 rejects the
                                // addition.
                                if (cargoDef.MaxPerShip > 0)
                                {
                                    if (selectedShip.cargoManifest.Where(x => x.thing == cargoDef).Sum(z => z.count) >= cargoDef.MaxPerShip)
                                    {
                                        num = false;
                                        Messages.Message("Maximum of " + cargoDef.MaxPerShip + " per flight", MessageTypeDefOf.RejectInput, true);
                                    }
                                }
                                // Acceptance is a per-def report; when it rejects, its Reason is
                                // shown as the message.
                                AcceptanceReport acceptance = cargoDef.Acceptance;
                                if (acceptance.Accepted == false)
                                {
                                    num = false;
                                    Messages.Message(acceptance.Reason, MessageTypeDefOf.RejectInput, true);
                                }
                                if (num)
                                {
                                    // Picking a def already in the manifest raises that entry's
                                    // count; otherwise a new entry from toManifest is appended.
                                    var ttt = selectedShip.cargoManifest.Where(x => x.thing == cargoDef).FirstOrDefault();
                                    if (ttt != null)
                                        ttt.count++;
                                    else
                                        selectedShip.cargoManifest.Add(cargoDef.toManifest());
                                }
                            }, MenuOptionPriority.Default, null, null, 29f, null, null));
                        }
                        Find.WindowStack.Add(new FloatMenu(list));
                    }

                }
            }
            // Move the list area below the 30px header row.
            inrect.y += listingRectInner.height;
            inrect.height -= listingRectInner.height;
            


            // The remaining area is split into two halves, each rounded and inset by 10px.
            Rect LeftListboxRect = (inrect.LeftPart(0.5f)).Rounded().ContractedBy(10f);
            Rect RightListbocRect = (inrect.RightPart(0.5f)).Rounded().ContractedBy(10f);

            Widgets.DrawMenuSection(LeftListboxRect);
            // The view height comes from scrollHeight as measured on the previous frame; the width
            // leaves 16px for the scrollbar.
            Rect viewRect = new Rect(0, 0, LeftListboxRect.width - 16f, this.scrollHeight);
            Widgets.BeginScrollView(LeftListboxRect, ref this.CargoRectScrollPosition, viewRect,true);
            Rect rect = viewRect.ContractedBy(10);
            GUI.BeginGroup(rect);
            Rect rect1 = new Rect(0f, 0f, rect.width, 30f);
            // Iterates over a copy because DoAreaRow can remove the current entry from
            // cargoManifest when its close button is clicked.
            foreach (var item in selectedShip.cargoManifest.ToList())
            {
                this.DoAreaRow(rect1, item);
                rect1.y = (rect1.yMax + 1f);
            }
            // Keeps 50px of spare space below the last row; the value sizes the next frame's
            // scroll view.
            this.scrollHeight = (rect1.yMax + 50f);
            GUI.EndGroup();
            Widgets.EndScrollView();



            Widgets.DrawMenuSection(RightListbocRect);
            GUI.BeginGroup(RightListbocRect);
            // For a CargoContentsDef, each contained thing gets its own row with icon, line mass,
            // label and count. Clicking a row opens that thing's info card.
            if(HoverItem != null)
            {
                Rect listingRectInner2 = new Rect(5, 5, RightListbocRect.width, 35);
                if(HoverItem.thing is CargoContentsDef cargo)
                {
                    foreach(var item in cargo.Things)
                    {
                        TooltipHandler.TipRegionByKey(listingRectInner2,"DefInfoTip");
                        Widgets.DrawHighlightIfMouseover(listingRectInner2);
                        if (Widgets.ButtonInvisible(listingRectInner2,true))
                        {
                            Find.WindowStack.Add(new Dialog_InfoCard(item.thing));
                        }
                        GUI.color = item.thing.uiIconColor;
                        Widgets.DrawTextureFitted(listingRectInner2.LeftPart(0.2f), item.thing.uiIcon, 1);
                        GUI.color = Color.white;
                        // The line mass is the unit mass with its stuff times the count; for
                        // example, three things of 2 kg show 6 kg.
                        float totalmass = item.thing.GetStatValueAbstract(StatDefOf.Mass, item.stuff) * (item.count);
                        Text.Anchor = TextAnchor.MiddleLeft;

                        Widgets.Label(listingRectInner2.RightPart(0.8f), totalmass.ToStringMass() + " " + item.thing.LabelCap + " x" + item.count);
                        Text.Anchor = TextAnchor.UpperLeft;
                        listingRectInner2.y = listingRectInner2.yMax + 1;
                    }
                }
                else
                {
                    // Any other def gets a single row with its icon and label, and clicking it
                    // opens its info card.
                    GUI.color = HoverItem.thing.uiIconColor;
                    Widgets.DrawTextureFitted(listingRectInner2.LeftPart(0.2f), HoverItem.thing.uiIcon, 1);
                    GUI.color = Color.white;
                    Text.Anchor = TextAnchor.MiddleLeft;

                    Widgets.Label(listingRectInner2.RightPart(0.8f),  " " + HoverItem.thing.LabelCap);
                    Text.Anchor = TextAnchor.UpperLeft;
                    TooltipHandler.TipRegionByKey(listingRectInner2, "DefInfoTip");
                    Widgets.DrawHighlightIfMouseover(listingRectInner2);
                    if (Widgets.ButtonInvisible(listingRectInner2, true))
                    {
                        Find.WindowStack.Add(new Dialog_InfoCard(HoverItem.thing));
                    }
                }
            }
            GUI.EndGroup();
        }

        /// <summary>
        /// Mass of one manifest entry is the unit mass times count. For a CargoContentsDef the unit
        /// mass is the container's own Mass stat plus its contents; other defs use their Mass stat
        /// with the entry's stuff. Example: a 5 kg container holding three 2 kg things is 11 kg per
        /// unit, so a count of 2 gives 22 kg.
        /// </summary>
        public float GetCargoMass(ThingManifest thingManifest)
        {
            float totalMass = 0;
            if (thingManifest.thing is CargoContentsDef cargo)
            {
                totalMass += GetCargoMass(cargo);
            }else
            totalMass += thingManifest.thing.GetStatValueAbstract(StatDefOf.Mass, thingManifest.stuff);

            return totalMass * thingManifest.count;
        }
        /// <summary>
        /// The container's own Mass stat (without stuff) plus each contained line at unit mass
        /// times its count; the manifest entry's count is applied by the caller.
        /// </summary>
        public float GetCargoMass(CargoContentsDef cargo)
        {
            float totalMass = 0;
            totalMass += cargo.GetStatValueAbstract(StatDefOf.Mass);
            foreach (var item in cargo.Things)
            {
                totalMass += item.thing.GetStatValueAbstract(StatDefOf.Mass, item.stuff) * item.count;
            }
            return totalMass;
        }

        /// <summary>
        /// Sums the Mass stat of every crew pawn and the mass of every cargo entry; it feeds the
        /// capacity label and the plus-button check in DoAreaRow.
        /// </summary>
        public float TotalCargoMass()
        {
            float totalMass = 0;
            foreach(var item in selectedShip.crewManifest)
            {
                totalMass += item.GetStatValue(StatDefOf.Mass);
            }
            foreach (var item in selectedShip.cargoManifest)
            {
                totalMass += GetCargoMass(item);
            }
            return totalMass;
        }

        /// <summary>
        /// Draws one cargo row: an icon tinted with the cargo code colour for CargoContentsDef,
        /// then line mass, label and count. On hover it highlights the row, records it in HoverItem
        /// and, in editable states, shows remove and plus buttons at the right edge.
        /// </summary>
        private void DoAreaRow( Rect rect, ThingManifest thingManifest)
        {
            rect = rect.ContractedBy(4);
            // Hover is read once and used for both the highlight and the buttons.
            bool isovver = Mouse.IsOver(rect);
            if (isovver)
            {
                HoverItem = thingManifest;
                GUI.color=Color.grey;
                Widgets.DrawHighlight(rect);
                GUI.color = Color.white;
            }
            Text.Font = GameFont.Small;
            GUI.color = Color.white;
            // A square icon, as wide as the row is tall, at the left end; the label takes the rest
            // of the row.
            Rect rect2 = rect.LeftPartPixels(rect.height);
            Color? color = null;
            if(thingManifest.thing is CargoContentsDef cargo)
            {
                color = cargo.CargoCode.Color;
            }
            Widgets.ThingIcon(rect2, thingManifest.thing, null, null, 1f, color);
            GUI.color = Color.white;
            
            rect2 = rect;
            rect2.width -= rect2.height;
            rect2.x += rect2.height;
           
            // Gives the same value as GetCargoMass(thingManifest), computed inline.
            float totalMass = 0;
            if (thingManifest.thing is CargoContentsDef cargo2)
            {
                totalMass += GetCargoMass(cargo2) * thingManifest.count;
            }
            else
                totalMass += thingManifest.thing.GetStatValueAbstract(StatDefOf.Mass, thingManifest.stuff) * (thingManifest.count);


            Widgets.Label(rect2, "  " + totalMass.ToStringMass() + " " + thingManifest.thing.LabelCap + " x" + thingManifest.count);
            // Word wrap is turned off for the tiny-font buttons and turned back on at the end and
            // before each early return below.
            Text.WordWrap = false;
            Text.Font = GameFont.Tiny;
            if (isovver)
            {
                if (selectedShip.missionState == missionStatus.Building || selectedShip.missionState == missionStatus.Suspended || selectedShip.missionState == missionStatus.Preparing)
                {
                    // The close button takes the rightmost 24px, and the plus button sits 24px to
                    // the left of it.
                    Rect PlusRect = rect.RightPartPixels(24);
                    GUI.color = Color.white;
                    if (Widgets.CloseButtonFor(PlusRect))
                    {
                        // Close lowers the count by one and removes the entry when the count is 1.
                        // The caller loops over a copy of the manifest, so a removal here does not
                        // affect its loop.
                        if(thingManifest.count > 1)
                        {
                            thingManifest.count--;
                        }else
                        selectedShip.cargoManifest.Remove(thingManifest);
                    }
                    GUI.color = Color.white;
                    PlusRect.x -= 24;
                    if (Widgets.ButtonImageFitted(PlusRect, TexButton.Plus))
                    {
                        // Plus raises the count first, then checks the new state in order:
                        // acceptance, per-ship limit, mass. Each failing check shows a message,
                        // undoes the increment, restores font and word wrap, and returns.
                        thingManifest.count++;
                        ThingDef thingDef = thingManifest.thing;
                        if (thingDef is CargoContentsDef cargoDef)
                        {
                            AcceptanceReport acceptance = cargoDef.Acceptance;
                            if (acceptance.Accepted == false)
                            {
                                Messages.Message(acceptance.Reason, MessageTypeDefOf.RejectInput, true);
                                thingManifest.count--;
                                Text.Font = GameFont.Small;
                                Text.WordWrap = true;
                                return;
                            }
                            if (cargoDef.MaxPerShip > 0)
                            {
                                // The sum already includes the new unit, so the test is > rather
                                // than the >= used in the add menu. Example: with MaxPerShip 2 and
                                // a count that went from 2 to 3, 3 > 2 rolls it back to 2.
                                if (selectedShip.cargoManifest.Where(x => x.thing == cargoDef).Sum(z => z.count) > cargoDef.MaxPerShip)
                                {
                                    Messages.Message("Maximum of " + cargoDef.MaxPerShip + " per flight", MessageTypeDefOf.RejectInput, true);
                                    thingManifest.count--;
                                    Text.Font = GameFont.Small;
                                    Text.WordWrap = true;
                                    return;
                                }
                            }
                        }
                        // Mass is re-measured with the raised count, crew included; a total equal
                        // to capacity is still allowed.
                        if(TotalCargoMass() > selectedShip.shipDef.GetCompProperties<CompProperties_Transporter>().massCapacity)
                        {
                            Messages.Message("Overweight", MessageTypeDefOf.RejectInput);
                            thingManifest.count--;
                            Text.Font = GameFont.Small;
                            Text.WordWrap = true;
                            return;
                        }
                    }
                }
            }
            Text.Font = GameFont.Small;
            Text.WordWrap = true;
        }
        /// <summary>
        /// Search filter: pawns never match, and an empty search matches every other thing.
        /// Otherwise a thing matches when its label, or the label of anything it directly holds as
        /// an IThingHolder, contains the text, ignoring case.
        /// </summary>
        public bool Shist(Thing item)
        {
            if (item is Pawn)
            {
                return false;
            }
            if (searchString == "")
            {
                return true;
            }
            if (item.Label.Contains(this.searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (item is IThingHolder thingHolder && thingHolder.GetDirectlyHeldThings().Any(x => x.Label.Contains(this.searchString, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        private void DrawListboxRect(Rect OutRect)
        {
			Rect ListChoiceRect = OutRect.ContractedBy(10f);
			// The content height is 25px per ship plus 100px spare; for example, 4 ships give
			// 200px.
			float height = 25f*Fleet.Ships.Count + 100;
			Rect viewRect = new Rect(0f, 0f, ListChoiceRect.width - 16f, height);
            Widgets.BeginScrollView(ListChoiceRect, ref this.projectListScrollPosition, viewRect, true);
            Rect rect = viewRect.ContractedBy(10f);
            GUI.BeginGroup(rect);
            int zoffset = 0;
            Text.Anchor = TextAnchor.MiddleLeft;
            GUI.color = Color.white;
            Text.Font = GameFont.Small;
            foreach (var ship in Fleet.Ships)
            {
                Rect rect2 = new Rect(0f, zoffset, rect.width, 25f);
				if (selectedShip == ship)
				{
					GUI.DrawTexture(rect2, TexUI.HighlightTex);
				}
				// The row text is the ship name followed by the mission state's enum name.
				string str = ship.shipName + "  (" + ship.missionState + ")";
				Rect rect3 = new Rect(rect2);
				rect3.x += 6;
				rect3.width -= 6;
				// When the text needs more height than the row, the button rect grows, but rows
				// still advance by 25px.
				float height2 = Text.CalcHeight(str, rect3.width);
				if (rect3.height < height2)
				{
					rect3.height = height2 + 3f;
				}
				Color color = Widgets.NormalOptionColor;
                if (ship.retired)
                {
                    color = retiredCol;
                }
				// Clicking selects the ship and its first crew member, or null when it has no
				// crew, so the crew panel opens on a pawn from that ship.
				if (Widgets.ButtonText(rect3, str, false, true, color))
				{
					SoundDefOf.Click.PlayOneShotOnCamera();
					this.selectedShip = ship;
                    this.selectPawn = this.selectedShip.crewManifest.FirstOrDefault();
				}
                zoffset += 25;
            }
            Text.Anchor = TextAnchor.UpperLeft;
            GUI.color = Color.white;
            Text.Font = GameFont.Small;
            GUI.EndGroup();
            Widgets.EndScrollView();
        }

        /// <summary>
        /// Draws the detail panel for the selected ship: booster image, name, state, fuel and
        /// storage while Landed or Fueling, the schedule while Building, a rename button, and
        /// buttons that move the ship between mission states.
        /// </summary>
        private void DrawShipRect(Rect OutRect)
        {
            Rect rect = OutRect.ContractedBy(10f);
            if (selectedShip == null)
            {
                return;
            }
            GUI.BeginGroup(rect);
            if (selectedShip.ShipConfig == shipConfig.Cargo)
            {
                // The image takes a 100x380 strip at the left; text and buttons start at x 100.
                Widgets.DrawTextureFitted(new Rect(0, 0, 100, 380), cargobooster, 1);
            }
            else
            {
                Widgets.DrawTextureFitted(new Rect(0, 0, 100, 380), Booster, 1);
            }
            Text.Font = GameFont.Medium;
            Text.Anchor = TextAnchor.MiddleCenter;
            Widgets.Label(new Rect(0,0, rect.width-40, 30f), selectedShip.shipName);
            Text.Anchor = TextAnchor.UpperLeft;
            Text.Font = GameFont.Small;
            Widgets.Label(new Rect(100, 40, rect.width-100, 30f), selectedShip.missionState.ToString());
            if (selectedShip.missionState == missionStatus.Landed || selectedShip.missionState == missionStatus.Fueling)
            {
                var butrect = new Rect(100, 70, rect.width - 100, 300);

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("Fuel:");
                // The fuel and storage values are fractions, shown as percentages with one
                // decimal.
                stringBuilder.AppendLine("CH4: "+selectedShip.LCH4pc.ToStringPercent("0.0"));
                stringBuilder.AppendLine("O2: "+selectedShip.LO2pc.ToStringPercent("0.0"));
                stringBuilder.AppendLine();
                // Storage is listed only when the ship has a landedShipRef.
                if (selectedShip.landedShipRef != null)
                {
                    stringBuilder.AppendLine("Storage:");
                    stringBuilder.AppendLine("O2: "+selectedShip.landedShipRef.O2pc.ToStringPercent("0.0"));
                    stringBuilder.AppendLine("N2: "+ selectedShip.landedShipRef.N2pc.ToStringPercent("0.0"));
                    stringBuilder.AppendLine("H2O: "+ selectedShip.landedShipRef.H2Opc.ToStringPercent("0.0"));
                }
                Widgets.Label(butrect, stringBuilder.ToString());
            }
            if (selectedShip.missionState == missionStatus.Building)
            {
                var butrect = new Rect(100, 70, rect.width - 100, 100);

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("Schedule:");
                // While Building, the timer is shown as the build schedule.
                stringBuilder.AppendLine(selectedShip.timer.ToStringTicksToPeriod());
                Widgets.Label(butrect, stringBuilder.ToString());
            }
            // A 30px square rename button sits in the top-right corner, 10px in from the edge.
            Rect butrect2 = new Rect(rect.xMax-40, 0, 30, 30);
            TooltipHandler.TipRegion(butrect2, new TipSignal("Rename Ship"));
            if (Widgets.ButtonImage(butrect2, Rename))
            {
                Find.WindowStack.Add(new Dialog_RenameShip(selectedShip));
            }
            
            if (true)
            {
                // bottommost sits above second on the right; bottommost2 lies under the image and
                // holds the god-mode debug buttons.
                Rect bottommost = new Rect(100, rect.height - 70, rect.width - 100, 35f);
                Rect bottommost2 = new Rect(0, rect.height - 35, 100, 35f);
                Rect second = new Rect(100, rect.height - 35, rect.width-100, 35f);
                Text.Anchor = TextAnchor.MiddleCenter;
                // Player transitions are Landed to Fueling and Preparing to Suspended and back,
                // with a Configuration dialog in both of the latter. The other buttons appear only
                // in god mode.
                switch (selectedShip.missionState)
                {
                    case missionStatus.Fueling:
                        if (DebugSettings.godMode && Widgets.ButtonText(bottommost2, "max fuel", true, false, true))
                        {
                            // Sets the raw fuel amounts directly.
                            selectedShip.LO2 = 760000f;
                            selectedShip.LCH4 = 200000f;
                        }
                        break;
                    case missionStatus.Landed:
                        if (Widgets.ButtonText(second, "Start Fueling", true, false, true))
                        {
                            selectedShip.missionState = missionStatus.Fueling;
                        }
                        break;
                    case missionStatus.OnRoute:
                        if (DebugSettings.godMode && Widgets.ButtonText(bottommost2, "Skip", true, false, true))
                        {
                            // Skip leaves 100 ticks on the timer.
                            selectedShip.timer = 100;
                        }
                        break;
                    case missionStatus.Suspended:
                        if (Widgets.ButtonText(second, "Configuration", true, false, true))
                        {
                            SoundDefOf.Click.PlayOneShotOnCamera();
                            Find.WindowStack.Add(new Dialog_PickShipConfig(selectedShip));
                        }
                        if (Widgets.ButtonText(bottommost, "Continue", true, false, true))
                        {
                            // Continue sets Preparing and flips paused; Suspend below sets
                            // Suspended and flips paused the same way.
                            selectedShip.missionState = missionStatus.Preparing;

                            selectedShip.paused = !selectedShip.paused;
                            SoundDefOf.Click.PlayOneShotOnCamera();
                        }
                        if (DebugSettings.godMode && Widgets.ButtonText(bottommost2, "Skip", true, false, true))
                        {
                            selectedShip.timer = 100;
                        }
                        break;
                    case missionStatus.Preparing:
                        if (Widgets.ButtonText(second, "Configuration", true, false, true))
                        {
                            SoundDefOf.Click.PlayOneShotOnCamera();
                            Find.WindowStack.Add(new Dialog_PickShipConfig(selectedShip));
                        }
                        if (Widgets.ButtonText(bottommost, "Suspend", true, false, true))
                        {
                            
                            selectedShip.missionState = missionStatus.Suspended;

                            selectedShip.paused = !selectedShip.paused;
                            SoundDefOf.Click.PlayOneShotOnCamera();
                        }
                        if (DebugSettings.godMode && Widgets.ButtonText(bottommost2, "Skip", true, false, true))
                        {
                            selectedShip.timer = 100;
                        }
                        break;
                    case missionStatus.Returning:
                        if (DebugSettings.godMode && Widgets.ButtonText(bottommost2, "Skip", true, false, true))
                        {
                            selectedShip.timer = 100;
                        }
                        break;
                    case missionStatus.Destroyed:
                        if(DebugSettings.godMode && Widgets.ButtonText(bottommost2, "Revive", true, false, true))
                        {
                            // Revive puts a destroyed ship back into Preparing and changes nothing
                            // else.
                            selectedShip.missionState = missionStatus.Preparing;
                        }
                        break;
                    case missionStatus.Building:
                        if (DebugSettings.godMode && Widgets.ButtonText(bottommost2, "Skip", true, false, true))
                        {
                            selectedShip.timer = 100;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Restore text state before closing the group.
            Text.Anchor = TextAnchor.UpperLeft;
            Text.Font = GameFont.Small;
            GUI.EndGroup();
        }
    }
}
