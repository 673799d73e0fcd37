/*
 * A paused window for swapping a member of a ship's crew manifest with any living world pawn. The
 * left column is a scrolling list rebuilt every frame from the world's living pawns; hovering a
 * row makes that pawn the preview, drawn as a portrait and character card to the right. Pressing
 * Choose takes the current crew member off the manifest and puts the new pawn on it.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.AI.Group;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Dialog_PickColonist : Window
    {
        public override Vector2 InitialSize
        {
            get
            {
                return new Vector2(900f, 700f);
            }
        }

        /// <summary>
        /// Set by mouse hover, not by clicking, so the preview shows the most recently hovered row.
        /// </summary>
        protected Pawn SelectedPawn;
        /// <summary>
        /// The manifest entry that the next Choose replaces.
        /// </summary>
        protected Pawn OldPawn;
        protected ShipData ship;
        public Dialog_PickColonist(Pawn p, ShipData ship)
        {
            this.OldPawn = p;
            this.ship = ship;
            this.forcePause = true;
            this.doCloseX = true;
            this.doCloseButton = true;
            this.closeOnClickedOutside = true;
            this.absorbInputAroundWindow = true;
        }
        private Vector2 projectListScrollPosition;
        private static readonly Vector2 PawnPortraitSize = new Vector2(100f, 140f);
        public override void DoWindowContents(Rect outRect)
        {
            // Rebuilt on every frame, so the list follows any change to the world's pawns while
            // the window is open.
            List<Pawn> list = Find.World.worldPawns.AllPawnsAlive.ToList();

            Rect rect = outRect.ContractedBy(10f);
            rect.height -= 60f;
            rect.width = 300f;
            Widgets.DrawMenuSection(rect);
            // 25 pixels per row plus 100, e.g. 12 pawns give 400.
            float height = (25 * list.Count()) + 100;
            // 284 is the 300-pixel column minus 16 pixels for the scroll bar.
            Rect rect3 = new Rect(0f, 0f, 284f, height);
            // The scroll view fills the framed list column.
            Widgets.BeginScrollView(rect, ref this.projectListScrollPosition, rect3, true);
            Rect rect4 = rect3.ContractedBy(10f);
            GUI.BeginGroup(rect4);
            int num = 0;
            for (int i = 0; i < list.Count; i++)
            {
                Rect rect5 = new Rect(0f, (float)num, rect4.width, 25f);
                Rect rect6 = new Rect(rect5);
                rect6.x += 6f;
                rect6.width -= 6f;
                if (rect6.height < 25f)
                {
                    rect6.height = 28f;
                }
                this.DoAreaRow(rect6, list[i]);
                num += 25;
            }
            GUI.EndGroup();
            Widgets.EndScrollView();

            // With no row hovered yet, only the list is drawn.
            if (SelectedPawn != null)
            {
                Texture portrait = PortraitsCache.Get(SelectedPawn, ColonistBarColonistDrawer.PawnTextureSize, Rot4.South, ColonistBarColonistDrawer.PawnTextureCameraOffset, 1.28205f, true, true, true, true, null, null, false);
                // The portrait starts at x 300, just right of the list column, and the card at x
                // 400 beside it.
                GUI.DrawTexture(new Rect(300f, 20f, PawnPortraitSize.x, PawnPortraitSize.y), portrait);
                CharacterCardUtility.DrawCharacterCard(new Rect(400f, 15f, CharacterCardUtility.PawnCardSize(SelectedPawn).x, CharacterCardUtility.PawnCardSize(SelectedPawn).y), SelectedPawn);
            }
        }
        private void DoAreaRow(Rect rect, Pawn newPawn)
        {
            if (Verse.Mouse.IsOver(rect))
            {
                SelectedPawn = newPawn;
                GUI.color = Color.cyan;
                Widgets.DrawHighlight(rect);
                GUI.color = Color.white;
            }

            GUI.BeginGroup(rect);
            WidgetRow widgetRow = new WidgetRow(0f, 0f, UIDirection.RightThenUp, 300f, 4f);
            widgetRow.Gap(4f);
            widgetRow.Label(newPawn.Label, 200f);
            if (widgetRow.ButtonText("Choose", null))
            {
                // After the swap OldPawn becomes the new pawn, so choosing again replaces this
                // pick rather than the first crew member.
                ship.crewManifest.Remove(OldPawn);
                ship.crewManifest.Add(newPawn);
                OldPawn = newPawn;
            }

            GUI.EndGroup();
        }
    }
}
