/*
 * Harmony patches that tie a thirst need into vanilla eating and inventory handling. The postfix
 * on ShouldHaveNeed is always applied; the others are applied only when the thirst setting is on.
 * They let ingested things quench thirst and let water items be eaten from inventory. They also
 * keep water items from being dropped as unused or counted as unfit for a title, and pick
 * stack-count graphics for a custom graphic class.
 */
using System;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;



namespace RenlaLix.Patches
{
	[StaticConstructorOnStartup]
	internal static class HarmonyPatches_Thirst
	{
		static HarmonyPatches_Thirst()
		{
			RenlaLixMod.harmony.Patch(AccessTools.Method(typeof(Pawn_NeedsTracker), "ShouldHaveNeed", null, null), null, new HarmonyMethod(typeof(HarmonyPatches_Thirst), "ShouldHaveNeedPostfix", null), null, null);
			// When the thirst need is off in settings, none of the patches below are applied, so
			// vanilla ingestion, dropping and graphics stay untouched.
			if (!Settings.ThirstNeed)
            {
				return;
			}
			RenlaLixMod.harmony.Patch(AccessTools.Method(typeof(GraphicUtility), "ExtractInnerGraphicFor", null, null), new HarmonyMethod(typeof(HarmonyPatches_Thirst), "ExtractInnerGraphicFor_Prefix", null), null, null, null);
			RenlaLixMod.harmony.Patch(AccessTools.Method(typeof(FoodUtility), "WillIngestFromInventoryNow", null, null), null, new HarmonyMethod(typeof(HarmonyPatches_Thirst), "WillIngestFromInventoryNow_Postfix", null), null, null);
			RenlaLixMod.harmony.Patch(AccessTools.Method(typeof(Thing), "Ingested", null, null), null, new HarmonyMethod(typeof(HarmonyPatches_Thirst), "IngestedPostfix", null), null, null);
			RenlaLixMod.harmony.Patch(AccessTools.Method(typeof(FoodUtility), "InappropriateForTitle", null, null), null, new HarmonyMethod(typeof(HarmonyPatches_Thirst), "InappropriateForTitlePostfix", null), null, null);
			HarmonyMethod harmonyMethod = new HarmonyMethod(typeof(HarmonyPatches_Thirst), "DropPrefix", null);
			// Harmony runs higher priorities first and its default is 400, so this prefix runs
			// after default-priority prefixes on Drop.
			harmonyMethod.priority = 90;
			RenlaLixMod.harmony.Patch(AccessTools.Method(typeof(JobGiver_DropUnusedInventory), "Drop", null, null), harmonyMethod, null, null, null);
		}

		public static void ShouldHaveNeedPostfix(Pawn ___pawn, NeedDef nd, ref bool __result)
		{
			// Only hygiene needs the game would already grant are checked again; other needs, and
			// results that are already false, pass through unchanged.
			if (__result && NeedsUtil.IsHygieneNeed(nd))
			{
				__result = NeedsUtil.ShouldHaveNeed(___pawn, nd);
			}
		}

		public static bool ExtractInnerGraphicFor_Prefix(Graphic outerGraphic, Thing thing, ref Graphic __result)
		{
			// Returning false skips the vanilla method, so this graphic class picks its
			// sub-graphic itself; any other graphic goes on to vanilla.
			Graphic_StackCountTech graphic_StackCountTech = outerGraphic as Graphic_StackCountTech;
			bool result;
			if (graphic_StackCountTech != null)
			{
				__result = graphic_StackCountTech.SubGraphicFor(thing);
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		public static bool DropPrefix(Thing thing)
        {
			// Returning false skips Drop, so water items stay in the pawn's inventory.
			if (thing.def.HasModExtension<WaterExt>())
			{
				return false;
			}
			return true;
        }

		private static void IngestedPostfix(Thing __instance, Pawn ingester, float __result)
		{
			if (__instance.def.HasModExtension<WaterExt>())
            {
                // An exception during water handling is caught and ignored, so the ingestion still
                // completes.
                try
                {
					WaterExt modExtension = __instance.def.GetModExtension<WaterExt>();
					// Pawns without a thirst need are passed over by the null check.
					ingester.needs.TryGetNeed<Need_Thirst>()?.Drink(modExtension.water);
					CompContamination comp = __instance.TryGetComp<CompContamination>();
					if (comp != null)
					{
						SanitationUtil.ContaminationCheckDrinking(ingester, comp.level);
					}
					return;
				}
				catch (Exception)
				{
				}
			}
			else
			{
				// Other food quenches thirst by a fifth of the nutrition Ingested returns; 0.5
				// nutrition gives 0.1.
				ingester.needs.TryGetNeed<Need_Thirst>()?.Drink(__result * 0.2f);
			}
		}

		private static void InappropriateForTitlePostfix(ThingDef food, ref bool __result)
		{
			if (food.HasModExtension<WaterExt>())
			{
				// Water items never count as inappropriate for a pawn's title.
				__result = false;
			}
		}

		public static void WillIngestFromInventoryNow_Postfix(Thing inv, ref bool __result)
		{
			if (inv.def.HasModExtension<WaterExt>())
			{
                // Forcing true makes pawns willing to drink water items straight from their
                // inventory.
                __result = true;
			}
		}
	}
}
