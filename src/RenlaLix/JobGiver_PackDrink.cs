/*
 * Makes a well-hydrated pawn pack drinks into its inventory. It stops early if there is no
 * inventory, packing is disabled, the pawn is unloading everything, or the pawn has no thirst
 * need. It also stops if thirst is below 0.6 or carried drinks already exceed DrinkMin. It then
 * searches for a drink within the configured range and builds either a TakeInventory job or a
 * water-bottle packing job.
 */
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobGiver_PackDrink : ThinkNode_JobGiver
{
    public override Job TryGiveJob(Pawn pawn)
    {
        if (pawn.inventory == null)
        {
            return null;
        }

        if (!RenlaLixMod.Settings.AllowDrinkPacking)
        {
            return null;
        }

        if (pawn.inventory.UnloadEverything)
        {
            return null;
        }

        var thirstneed = pawn.needs?.TryGetNeed<Need_Thirst>();
        if (thirstneed == null)
        {
            return null;
        }

        // Only pawns at 0.6 thirst or above pack; thirstier pawns are left to the drinking givers.
        if (thirstneed.CurLevel < 0.6f)
        {
            return null;
        }

        // Counts every carried unit of water-extension items marked SeekForThirst, summed over
        // stacks.
        var currentDrinks =
            pawn.inventory.GetDirectlyHeldThings().Where(x => isdrinkingextwater(x.def)).Sum(x => x.stackCount);

        if (currentDrinks > RenlaLixMod.Settings.DrinkMin)
        {
            return null;
        }

        LocalTargetInfo bestDrink = null;
        if (RenlaLixMod.Settings.AllowDrinkPacking || RenlaLixMod.Settings.AllowModdedDrinks)
        {
            bestDrink = ClosestSanitation.FindBestDrink(pawn, pawn, false,
                RenlaLixMod.Settings.DrinkPackSearchRange, 60);
        }

        if (bestDrink == null)
        {
            return null;
        }

        if (bestDrink.HasThing)
        {
            if (bestDrink.Thing.def.HasModExtension<WaterExt>())
            {
                var job = JobMaker.MakeJob(JobDefOf.TakeInventory, bestDrink.Thing);
                // Tops up toward DrinkCount without taking more than the stack holds; for example,
                // a stack of 10 with DrinkCount 5 and 2 carried gives a count of 3.
                job.count = Mathf.Min(bestDrink.Thing.stackCount, RenlaLixMod.Settings.DrinkCount - currentDrinks);

                return job;
            }

            // A found Thing without a WaterExt, or a bare cell, gets the packing job instead of
            // TakeInventory.
            return JobMaker.MakeJob(DubDef.DBHPackWaterBottle, bestDrink.Thing);
        }

        return JobMaker.MakeJob(DubDef.DBHPackWaterBottle, bestDrink.Cell);
    }

    internal static bool isdrinkingextwater(ThingDef x)
    {
        var water = x.GetModExtension<WaterExt>();
        return water != null && water.SeekForThirst;
    }
}
