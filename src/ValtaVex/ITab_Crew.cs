/*
 * Draws an inspector tab that lists the pawns held in the selected thing's CompTransporter, one
 * 40-pixel row each with an icon, a label, need bars, an info card button and a drop button.
 * FillTab rebuilds the pawn list and calls DoRows, which draws colonists first and then everyone
 * else, each group under one separator. Hovering a row stores that pawn in
 * specificNeedsTabForPawn. ExtraOnGUI then opens a needs and thoughts card beside the tab until
 * the pawn is gone or the card is closed. Row drawing, the needs count and the mood tooltip all
 * reuse shared static lists, so each use clears and refills them first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace ValtaVex
{
	// TAKEN FROM CARAVAN CREWS
    public class ITab_Crew : ITab
    {
        private Vector2 scrollPosition;
        /// <summary>
        /// Total height of the drawn rows plus padding, measured during the Layout event in DoRows
        /// and used as the scroll view's inner height on later events; it is zero until the first
        /// layout pass.
        /// </summary>
        private float scrollViewHeight;

        /// <summary>
        /// Pawn whose needs card is shown next to the tab; set by hovering a row and cleared when
        /// the pawn is destroyed, dead or no longer held, or when the card is closed.
        /// </summary>
        private Pawn specificNeedsTabForPawn;

        private Vector2 thoughtScrollPosition;

        private const float RowHeight = 40f;

        private const float NeedExtraSize = 5f;

        private const float LabelHeight = 18f;

        private const float LabelColumnWidth = 100f;

        private const float NeedWidth = 100f;

        private const float NeedMargin = 10f;

        public CompTransporter Transporter => SelThing.TryGetComp<CompTransporter>();

        /// <summary>
        /// Builds a new list from the transporter's contents on each access, keeping only pawns in
        /// their held order.
        /// </summary>
        private List<Pawn> Pawns => Transporter.GetDirectlyHeldThings().OfType<Pawn>().ToList();

        private bool doNeeds = true;
        public ITab_Crew()
        {
            // Default size is 560 by 450; DoRows shrinks it by 10 on each side, leaving a 540 by
            // 430 scroll area.
            size = new Vector2(560f, 450f);
            this.labelKey = "Crew";
        }

        private void EnsureSpecificNeedsTabForPawnValid()
        {
	        if (specificNeedsTabForPawn != null && specificNeedsTabForPawn.Destroyed)
	        {
		        specificNeedsTabForPawn = null;
	        }
        }

		/// <summary>
		/// Width of the side card: the needs card's own width for the picked pawn, or zero when
		/// there is none or it is destroyed.
		/// </summary>
		private float SpecificNeedsTabWidth =>
			specificNeedsTabForPawn.DestroyedOrNull()
				? 0f
				: NeedsCardUtility.GetSize(specificNeedsTabForPawn).x;

		public override void FillTab()
        {
			EnsureSpecificNeedsTabForPawnValid();
			DoRows(size, Pawns);
        }

        public override void ExtraOnGUI()
        {
	        EnsureSpecificNeedsTabForPawnValid();
	        base.ExtraOnGUI();
	        // Copies the field into a local so the window delegate keeps the pawn captured now,
	        // even if the close button inside that delegate clears the field.
	        Pawn localSpecificNeedsTabForPawn = specificNeedsTabForPawn;
	        if (localSpecificNeedsTabForPawn != null)
	        {
		        var tabRect = this.TabRect;
		        var needCardDimensions = SpecificNeedsTabWidth;
				// Places the card against the tab's right edge, overlapping it by one pixel, with
				// the tab's top and height.
				Rect rect = new Rect(tabRect.xMax - 1f, tabRect.yMin, needCardDimensions, tabRect.height);
		        // Uses a fixed window id, so each frame draws into the same immediate window
		        // instead of adding a new one.
		        Find.WindowStack.ImmediateWindow(1439870015, rect, WindowLayer.GameUI, delegate
		        {
			        // Checked again because the delegate runs when the window is drawn, after this
			        // method has returned.
			        if (localSpecificNeedsTabForPawn.DestroyedOrNull())
			        {
				        return;
			        }

			        NeedsCardUtility.DoNeedsMoodAndThoughts(rect.AtZero(), localSpecificNeedsTabForPawn, ref thoughtScrollPosition);
			        if ((Widgets.CloseButtonFor(rect.AtZero())))
			        {
				        specificNeedsTabForPawn = null;
				        SoundDefOf.TabClose.PlayOneShotOnCamera();
			        }
		        });
	        }
        }

        public void DoRows(Vector2 size, List<Pawn> pawns)
        {
            // Drops the side card when its pawn has left the transporter or died since the last
            // frame.
            if (specificNeedsTabForPawn != null && (!pawns.Contains(specificNeedsTabForPawn) || specificNeedsTabForPawn.Dead))
            {
                specificNeedsTabForPawn = null;
            }
            Text.Font = GameFont.Small;
            Rect outRect = new Rect(0f, 0f, size.x, size.y).ContractedBy(NeedMargin);
            // Leaves 16 pixels for the vertical scrollbar, so with the default size the rows are
            // 524 wide.
            Rect viewRect = new Rect(0f, 0f, outRect.width - 16f, scrollViewHeight);
            Widgets.BeginScrollView(outRect, ref scrollPosition, viewRect);
            float num = 0f;
            bool flag = false;
            // First pass takes colonists only and writes the separator before the first one; the
            // second loop takes every non-colonist, so each pawn is drawn once.
            for (int i = 0; i < pawns.Count; i++)
            {
                Pawn pawn = pawns[i];
                if (!pawn.IsColonist)
                {
                    continue;
                }
                if (!flag)
                {
                    Widgets.ListSeparator(ref num, viewRect.width, "CaravanColonists".Translate());
                    flag = true;
                }
                DoRow(ref num, viewRect, outRect, scrollPosition, pawn);
            }
            bool flag2 = false;
            for (int j = 0; j < pawns.Count; j++)
            {
                Pawn pawn2 = pawns[j];
                if (!pawn2.IsColonist)
                {
                    if (!flag2)
                    {
                        Widgets.ListSeparator(ref num, viewRect.width, "CaravanPrisonersAndAnimals".Translate());
                        flag2 = true;
                    }
                    DoRow(ref num, viewRect, outRect, scrollPosition, pawn2);
                }
            }
            // Height is taken only on Layout, so it stays fixed for the repaint and input events
            // of the same frame; the extra 30 pixels leave space below the last row.
            if (Event.current.type == EventType.Layout)
            {
                scrollViewHeight = num + 30f;
            }
            Widgets.EndScrollView();
        }
        
        /// <summary>
        /// Width is 103 + 100 + 100 per need of the pawn with the most shown needs + 24 + 16; for 3
        /// needs that is 103 + 424 + 16 = 543. Height is 550, or less when paneTopY - 30 is
        /// smaller.
        /// </summary>
        public Vector2 GetSize(List<Pawn> pawns, float paneTopY, bool doNeeds = true)
        {
            float num = 100f;
            if (doNeeds)
            {
                num += (float)(MaxNeedsCount(pawns) * 100);
            }
            num += 24f;
            return new Vector2(103f + num + 16f, Mathf.Min(550f, paneTopY - 30f));
        }

        /// <summary>
        /// Fills the shared tmpNeeds once per pawn and keeps the largest count; returns 0 for an
        /// empty list.
        /// </summary>
        private int MaxNeedsCount(List<Pawn> pawns)
        {
            int num = 0;
            for (int i = 0; i < pawns.Count; i++)
            {
                GetNeedsToDisplay(pawns[i], tmpNeeds);
                num = Mathf.Max(num, tmpNeeds.Count);
            }
            return num;
        }

        private void DoRow(ref float curY, Rect viewRect, Rect scrollOutRect, Vector2 scrollPosition, Pawn pawn)
        {
            // Draws a row only if its top lies between one row above the scroll position and the
            // bottom of the visible area, but always advances curY by 40 so later rows keep their
            // places; e.g. scrolled to 200 with a 430-high view, rows starting between 160 and 630
            // (exclusive) are drawn.
            float num = scrollPosition.y - 40f;
            float num2 = scrollPosition.y + scrollOutRect.height;
            if (curY > num && curY < num2)
            {
                DoRow(new Rect(0f, curY, viewRect.width, 40f), pawn);
            }
            curY += 40f;
        }

        private void DoRow(Rect rect, Pawn pawn)
        {
            GUI.BeginGroup(rect);
            Rect rect2 = rect.AtZero();
            // Puts the info card button in the rightmost 24 pixels and the drop button in the 24
            // pixels to its left, both centred vertically.
            Widgets.InfoCardButton(rect2.width - 24f, (rect.height - 24f) / 2f, pawn);
            if (Widgets.ButtonImage(new Rect(rect2.width - 48f - 0f, (rect.height - 24f) / 2f, 24f, 24f), CaravanThingsTabUtility.AbandonButtonTex))
            {
	            // Splits one off the pawn and tries to spawn it near the selected thing on its
	            // map; the out result is ignored.
	            GenDrop.TryDropSpawn(pawn.SplitOff(1), SelThing.Position, SelThing.Map, ThingPlaceMode.Near, out _);
            }
            // The hover area leaves out the info card column but still covers the drop button.
            rect2.width -= 24f;
            if (!pawn.Dead && Mouse.IsOver(rect2))
            {
                // Dead pawns are never picked, matching the check in DoRows.
                specificNeedsTabForPawn = pawn;
            }
            Widgets.DrawHighlightIfMouseover(rect2);
            Rect iconArea = new Rect(4f, (rect.height - 27f) / 2f, 27f, 27f);
            Widgets.ThingIcon(iconArea, pawn);
            Rect rect3 = new Rect(iconArea.xMax + 4f, 11f, 100f, 18f);
            GenMapUI.DrawPawnLabel(pawn, rect3);
            if (doNeeds)
            {
                GetNeedsToDisplay(pawn, tmpNeeds);
                // Need bars start at the label's right edge, 135 pixels in (4 + 27 + 4 + 100), and
                // each takes the next 100 pixels.
                float num = rect3.xMax;
                for (int i = 0; i < tmpNeeds.Count; i++)
                {
                    Need need = tmpNeeds[i];
                    int plusIconsToDraw = 0;
                    bool drawArrows = true;
                    Rect rect4 = new Rect(num, 0f, 100f, 40f);
                    // The mood bar gets one plus icon, no trend arrows, and a tooltip from
                    // CustomMoodNeedTooltip only while the mouse is over it.
                    if (need is Need_Mood mood)
                    {
	                    plusIconsToDraw = 1;
	                    drawArrows = false;
	                    if (Mouse.IsOver(rect4))
	                    {
		                    // The tooltip text is built lazily through the delegate, and the tip
		                    // id is the rectangle's hash.
		                    TooltipHandler.TipRegion(rect4, new TipSignal(() => CustomMoodNeedTooltip(mood), rect4.GetHashCode()));
	                    }
                    }
                    Rect rect5 = rect4;
                    // The bar is drawn 5 pixels taller at the top and bottom than its 40-pixel
                    // slot, while rect4 stays the unexpanded area passed alongside it.
                    rect5.yMin -= 5f;
                    rect5.yMax += 5f;
                    need.DrawOnGUI(rect5, plusIconsToDraw, NeedMargin, false, drawArrows, rect4);
                    num = rect4.xMax;
                }
            }
            // A downed pawn gets a half-transparent red line through the middle of its row; the
            // colour is then reset to white so later drawing is not tinted.
            if (pawn.Downed)
            {
                GUI.color = new Color(1f, 0f, 0f, 0.5f);
                Widgets.DrawLineHorizontal(0f, rect.height / 2f, rect.width);
                GUI.color = Color.white;
            }
            GUI.EndGroup();
        }

        /// <summary>
        /// Shared scratch list, also filled by MaxNeedsCount; every caller refills it through
        /// GetNeedsToDisplay, which clears it first.
        /// </summary>
        private static List<Need> tmpNeeds = new List<Need>();

        /// <summary>
        /// Keeps only needs whose def has showForCaravanMembers set, then sorts them into the
        /// standard display order.
        /// </summary>
        private static void GetNeedsToDisplay(Pawn p, List<Need> outNeeds)
        {
            outNeeds.Clear();
            List<Need> allNeeds = p.needs.AllNeeds;
            for (int i = 0; i < allNeeds.Count; i++)
            {
                Need need = allNeeds[i];
                if (need.def.showForCaravanMembers)
                {
                    outNeeds.Add(need);
                }
            }
            PawnNeedsUIUtility.SortInDisplayOrder(outNeeds);
        }

        private static List<Thought> thoughtGroupsPresent = new List<Thought>();

        private static List<Thought> thoughtGroup = new List<Thought>();

        /// <summary>
        /// Starts from the mood's own tip, then adds one line per thought group whose leading
        /// thought shows in the needs tab: the label, an " xN" count when the group holds several
        /// thoughts, and the group's mood offset as a whole number. For example, three thoughts
        /// worth -12 in total give "Label x3: -12". A line break separates the base tip from the
        /// first such line. Both scratch lists are static and reused on every call.
        /// </summary>
        private static string CustomMoodNeedTooltip(Need_Mood mood)
        {
	        StringBuilder stringBuilder = new StringBuilder();
	        stringBuilder.Append(mood.GetTipString());
	        PawnNeedsUIUtility.GetThoughtGroupsInDisplayOrder(mood, thoughtGroupsPresent);
	        bool flag = false;
	        for (int i = 0; i < thoughtGroupsPresent.Count; i++)
	        {
		        Thought thoughtGroup = thoughtGroupsPresent[i];
		        mood.thoughts.GetMoodThoughts(thoughtGroup, ITab_Crew.thoughtGroup);
		        Thought thought = PawnNeedsUIUtility.GetLeadingThoughtInGroup(ITab_Crew.thoughtGroup);
		        if (thought.VisibleInNeedsTab)
		        {
			        if (!flag)
			        {
				        flag = true;
				        stringBuilder.AppendLine();
			        }
			        stringBuilder.Append(thought.LabelCap);
			        if (ITab_Crew.thoughtGroup.Count > 1)
			        {
				        stringBuilder.Append(" x");
				        stringBuilder.Append(ITab_Crew.thoughtGroup.Count);
			        }
			        stringBuilder.Append(": ");
			        stringBuilder.AppendLine(mood.thoughts.MoodOffsetOfGroup(thoughtGroup).ToString("##0"));
		        }
	        }
	        return stringBuilder.ToString();
        }
    }
}
