/*
 * A paused modal window that lists every thing inside a transporter's container, with an icon, a
 * label and a drop button on each row. Pressing a drop button drops part of that stack near the
 * transporter, then closes this window and opens a fresh one so the list matches the new contents.
 */
using System;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.AI.Group;
using Verse.AI;
using Verse.Sound;
using RimWorld;
using Verse.Noise;
using RimWorld.Planet;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Dialog_PickCargoToExtract : Window
    {

        protected CompTransporter cargy;

        public Dialog_PickCargoToExtract(CompTransporter bc)
        {
            this.cargy = bc;
            this.forcePause = true;
            this.doCloseX = true;
            this.doCloseButton = true;
            this.closeOnClickedOutside = true;
            this.absorbInputAroundWindow = true;
        }
        public override Vector2 InitialSize
        {
            get
            {
                return new Vector2(400f, 400f);
            }
        }
        private Vector2 projectListScrollPosition;

        public override void DoWindowContents(Rect outRect)
        {
            Rect rect = outRect.ContractedBy(10f);
            // Keeps the list clear of the bottom strip where the close button is drawn.
            rect.height -= 60f;
            Widgets.DrawMenuSection(rect);
            // Content height is 25 pixels per row plus 100, e.g. four stored things give 200.
            float height = (25 * cargy.innerContainer.Count) + 100;
            // The width is reduced by 16 pixels, leaving room for the vertical scroll bar.
            Rect rect3 = new Rect(0f, 0f, rect.width - 16f, height);
            Widgets.BeginScrollView(rect, ref this.projectListScrollPosition, rect3, true);
            Rect rect4 = rect3.ContractedBy(10f);
            GUI.BeginGroup(rect4);
            int num = 0;
            for (int i = 0; i < cargy.innerContainer.Count; i++)
            {
                Rect rect5 = new Rect(0f, (float)num, rect4.width, 25f);
                Rect rect6 = new Rect(rect5);
                rect6.x += 6f;
                rect6.width -= 6f;
                if (rect6.height < 25f)
                {
                    rect6.height = 28f;
                }
                this.DoAreaRow(rect6, cargy.innerContainer.ElementAt(i));
                num += 25;
            }
            GUI.EndGroup();
            Widgets.EndScrollView();

        }
        private void DoAreaRow(Rect rect, Thing c)
        {

            GUI.BeginGroup(rect);
            WidgetRow widgetRow = new WidgetRow(0f, 0f, UIDirection.RightThenUp, rect.width, 4f);



            Texture2D whut = c.def.uiIcon;
            // A minified item shows the icon of the thing packed inside it instead of the generic
            // minified icon.
            if (c.def == ThingDef.Named("MinifiedThing"))
            {
                whut = c.GetInnerIfMinified().def.uiIcon;
            }
            widgetRow.Icon(whut);
            widgetRow.Label(c.Label, 170f);
            int tick = 1;
            // A drop takes the whole stack up to 10 items, e.g. a stack of 4 drops 4 and a stack
            // of 37 drops 10.
            if (c.stackCount > 1)
            {
                tick = Mathf.Clamp(c.stackCount, 1, 10);
            }
            if (widgetRow.ButtonText("Drop " + tick.ToString(), null))
            {
                // Drops near the transporter's position on its map.
                this.cargy.GetDirectlyHeldThings().TryDrop(c, this.cargy.parent.Position, this.cargy.Map, ThingPlaceMode.Near, tick, out _, null, null);

                // Reopening with a new dialog redraws the rows from the changed container.
                Close();
                Find.WindowStack.Add(new Dialog_PickCargoToExtract(cargy));
            }
            GUI.EndGroup();
        }
    }
}
