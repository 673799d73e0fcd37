/*
 * Harmony prefixes that replace which mental breaks a pawn may have, trim the extra info shown for
 * transferables, and redraw the bottom buttons and window contents of the transporter loading
 * dialog. Every prefix except H_DrawExtraInfo returns false, so the original method is skipped and
 * the prefix does all the work. H_DrawExtraInfo only narrows its argument and lets the original
 * run. The window-contents prefix calls DoBottomButtons, which is itself replaced by the
 * bottom-buttons prefix here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace ValtaVex
{
	[HarmonyPatch(typeof(MentalBreaker))]
	[HarmonyPatch("CurrentPossibleMoodBreaks", MethodType.Getter)]
	public static class Harmony_CurrentPossibleMoodBreaks
	{
		/// <summary>
		/// Starts from every break def at or below the current desired intensity that the pawn can
		/// have. It then drops Extreme unless some thought group's mood offset is -20 or lower,
		/// Major unless one reaches -15, and Minor unless one reaches -10. For example, a worst
		/// group of -16 keeps Major and Minor but drops Extreme.
		/// </summary>
		public static bool Prefix(MentalBreaker __instance, ref IEnumerable<MentalBreakDef> __result)
		{
			MentalBreakIntensity cur = __instance.CurrentDesiredMoodBreakIntensity;
			// The query is deferred: BreakCanOccur and the intensity filters run each time the
			// result is enumerated, including by the god mode log below. The thought groups are
			// gathered once.
			__result = from d in DefDatabase<MentalBreakDef>.AllDefsListForReading
			           where d.intensity <= cur && d.Worker.BreakCanOccur(__instance.pawn)
			           select d;
			List<Thought> list = new List<Thought>();
			__instance.pawn.needs.mood.thoughts.GetDistinctMoodThoughtGroups(list);
			if (!list.Any((Thought x) => __instance.pawn.needs.mood.thoughts.MoodOffsetOfGroup(x) <= -20f))
			{
				__result = __result.Where((MentalBreakDef x) => x.intensity != MentalBreakIntensity.Extreme);
			}

			if (!list.Any((Thought x) => __instance.pawn.needs.mood.thoughts.MoodOffsetOfGroup(x) <= -15f))
			{
				__result = __result.Where((MentalBreakDef x) => x.intensity != MentalBreakIntensity.Major);
			}

			if (!list.Any((Thought x) => __instance.pawn.needs.mood.thoughts.MoodOffsetOfGroup(x) <= -10f))
			{
				__result = __result.Where((MentalBreakDef x) => x.intensity != MentalBreakIntensity.Minor);
			}

			// make sure we announce this code when the devs need to debug mentalbreaks
			if (DebugSettings.godMode)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("(godMode) break attempt " + __instance.pawn.Label);
				foreach (var result in __result)
				{
					stringBuilder.AppendLine(result.defName + " " + result.intensity);
				}

				Log.Message(stringBuilder.ToString());
			}

			return false;
		}
	}

	[HarmonyPatch(typeof(TransferableUIUtility))]
	[HarmonyPatch("DrawExtraInfo")]
	public static class H_DrawExtraInfo
	{
		public static bool Prefix(
			ref List<TransferableUIUtility.ExtraInfo> info,
			Rect rect)
		{
			// Swaps in a new list holding only the first entry, or the type's default value when
			// the list is empty, so the original draws just that one; the caller's list object
			// itself is not modified.
			info = new List<TransferableUIUtility.ExtraInfo>()
			{
				info.FirstOrDefault()
			};
			return true;
		}
	}
	
	[HarmonyPatch(typeof(Dialog_LoadTransporters))]
	[HarmonyPatch("DoBottomButtons")]
	public static class H_Dialog_DoBottomButtons
	{
		public static bool Prefix(Dialog_LoadTransporters __instance, Rect rect)
		{
			// Centres the Accept button 55 pixels above the bottom; Reset sits 10 pixels to its
			// left and Cancel 10 pixels to its right, all at the dialog's bottom button size.
			Rect rect2 = new Rect(rect.width / 2f - __instance.BottomButtonSize.x / 2f, rect.height - 55f, __instance.BottomButtonSize.x, __instance.BottomButtonSize.y);
			// TryAccept is called only on a click. With autoLoot the label is LoadSelected, and a
			// successful accept also loads everything at once before closing.
			if (Widgets.ButtonText(rect2, (__instance.autoLoot ? "LoadSelected" : "AcceptButton").Translate()) && __instance.TryAccept())
			{
				if (__instance.autoLoot)
				{
					__instance.LoadInstantly();
				}
				SoundDefOf.Tick_High.PlayOneShotOnCamera();
				((Window)__instance).Close(false);
			}
			if (Widgets.ButtonText(new Rect(rect2.x - 10f - __instance.BottomButtonSize.x, rect2.y, __instance.BottomButtonSize.x, __instance.BottomButtonSize.y), "ResetButton".Translate()))
			{
				SoundDefOf.Tick_Low.PlayOneShotOnCamera();
				__instance.CalculateAndRecacheTransferables();
			}
			if (Widgets.ButtonText(new Rect(rect2.xMax + 10f, rect2.y, __instance.BottomButtonSize.x, __instance.BottomButtonSize.y), "CancelButton".Translate()))
			{
				((Window)__instance).Close();
			}
			if (Prefs.DevMode)
			{
				// Dev buttons are 200 wide and half a button high, stacked at the left edge;
				// instant loading is hidden once loading is in progress or the transporters are
				// ready to launch.
				float num = 200f;
				float num2 = __instance.BottomButtonSize.y / 2f;
				if (!__instance.LoadingInProgressOrReadyToLaunch && Widgets.ButtonText(new Rect(0f, rect.height - 55f, num, num2), "Dev: Load instantly", true, true))
				{
					if ((__instance.DebugTryLoadInstantly()))
					{
						SoundDefOf.Tick_High.PlayOneShotOnCamera();
						((Window)__instance).Close(false);
					}
				}
				if (Widgets.ButtonText(new Rect(0f, rect.height - 55f + num2, num, num2), "Dev: Select everything", true, true))
				{
					SoundDefOf.Tick_High.PlayOneShotOnCamera();
					__instance.SetToLoadEverything();
				}
			}
			return false;
		}
	}
	
	[HarmonyPatch(typeof(Dialog_LoadTransporters))]
	[HarmonyPatch("DoWindowContents")]
	public static class H_Dialog_LoadTransporters
	{
		public static bool Prefix(Dialog_LoadTransporters __instance, Rect inRect)
		{
			Rect rect = new Rect(0f, 0f, inRect.width, 35f);
			Text.Font = GameFont.Medium;
			Text.Anchor = TextAnchor.MiddleCenter;
			Widgets.Label(rect, "LoadTransporters".Translate(__instance.TransportersLabel));
			Text.Font = GameFont.Small;
			Text.Anchor = TextAnchor.UpperLeft;
			// Only the first transporter decides whether stats are shown and which tabs exist, so
			// the dialog needs at least one; showing stats pushes the content down 52 pixels.
			if (__instance.transporters[0].Props.showOverallStats)
			{
				CaravanUIUtility.DrawCaravanInfo(new CaravanUIUtility.CaravanInfo(__instance.MassUsage, __instance.MassCapacity, "", __instance.TilesPerDay, __instance.cachedTilesPerDayExplanation, __instance.DaysWorthOfFood, __instance.ForagedFoodPerDay, __instance.cachedForagedFoodPerDayExplanation, __instance.Visibility, __instance.cachedVisibilityExplanation, __instance.CaravanMassUsage, __instance.CaravanMassCapacity, __instance.cachedCaravanMassCapacityExplanation), null, __instance.map.Tile, null, __instance.lastMassFlashTime, new Rect(12f, 35f, inRect.width - 24f, 40f), false, null, false);
				inRect.yMin += 52f;
			}
			Dialog_LoadTransporters.tabsList.Clear();
			// The pawn tab is offered only when the first transporter belongs to a
			// Fleet_ShipBuilding; otherwise the tab is forced back to Items every frame.
			if (__instance.transporters[0].parent is Fleet_ShipBuilding)
			{
				Dialog_LoadTransporters.tabsList.Add(new TabRecord("ColonistsToLoad".Translate(), delegate()
				{
					__instance.tab = Dialog_LoadTransporters.Tab.Pawns;
				}, __instance.tab == Dialog_LoadTransporters.Tab.Pawns));
			}
			else
			{
				__instance.tab = Dialog_LoadTransporters.Tab.Items;
			}
			Dialog_LoadTransporters.tabsList.Add(new TabRecord("ItemsTab".Translate(), delegate()
			{
				__instance.tab = Dialog_LoadTransporters.Tab.Items;
			}, __instance.tab == Dialog_LoadTransporters.Tab.Items));
			// Moves the section down 67 pixels to make room for the tab row drawn along its top.
			inRect.yMin += 67f;
			Widgets.DrawMenuSection(inRect);
			TabDrawer.DrawTabs<TabRecord>(inRect, Dialog_LoadTransporters.tabsList, 200f);
			inRect = inRect.ContractedBy(17f);
			GUI.BeginGroup(inRect);
			Rect rect2 = inRect.AtZero();
			// Drawn in group coordinates; the transfer list below stops 59 pixels short of the
			// bottom so the buttons stay clear.
			__instance.DoBottomButtons(rect2);
			Rect outRect = rect2;
			outRect.yMax -= 59f;
			bool flag2 = false;
			switch (__instance.tab)
			{
				case Dialog_LoadTransporters.Tab.Pawns:
					__instance.pawnsTransfer.OnGUI(outRect, ref flag2);
					break;
				case Dialog_LoadTransporters.Tab.Items:
					__instance.itemsTransfer.OnGUI(outRect, ref flag2);
					break;
			}
			// The transfer widget sets flag2 when any count changed, and that change is passed on
			// through CountToTransferChanged.
			if (flag2)
			{
				__instance.CountToTransferChanged();
			}
			GUI.EndGroup();
			
			return false;
		}
	}
}
