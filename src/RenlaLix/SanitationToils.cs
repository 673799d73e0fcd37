/*
 * Builds the toils that fill water bottles, either from a water-source building or from a map
 * cell. Each toil waits 60 ticks and does its work in a finish action. It creates DBH_WaterBottle
 * items stamped with a contamination level, then either puts one in the pawn's carry slot or tops
 * up the inventory to the DrinkCount setting, pointing the job's target slot at a new bottle.
 * phantomBottle skips item creation.
 */
using Verse;
using RimWorld;
using Verse.AI;
using System.Linq;
using Verse.Sound;

namespace RenlaLix
{
    public class SanitationToils
    {
        public static Toil FillBottleFromThing(TargetIndex ind, bool carryBottle = false,
            ContaminationLevel contam = ContaminationLevel.Untreated, bool phantomBottle = false)
        {
            Toil toil = new Toil();
            toil.defaultDuration = 60;
            toil.defaultCompleteMode = ToilCompleteMode.Delay;

            toil.PlaySustainerOrSound(DubDef.shower_Ambience);
            toil.FailOnDestroyedNullOrForbidden(ind);
            toil.AddFinishAction(delegate
            {
                // The building is read from targetA regardless of ind. Without a CompPipe no water
                // is drawn and contam keeps its passed-in value; with one, each bottle draws 0.5
                // from the pipe net, takes its contamination from it, and a failed draw ends the
                // job as incompletable.
                var comp = toil.actor.CurJob.targetA.Thing.TryGetComp<CompPipe>();
                
                if (comp != null && !comp.pipeNet.PullWater(0.5f, out contam))
                {
                    toil.actor.jobs.curDriver.EndJobWith(JobCondition.Incompletable);
                    return;
                }

                var bucket = (toil.actor.CurJob.targetA.Thing as Building_washbucket);



                bucket?.UseBucket();




                // Phantom fills still draw water and use the bucket before stopping here.
                if (phantomBottle) return;
                Thing thing = ThingMaker.MakeThing(DubDef.DBH_WaterBottle);
                if (thing == null)
                {
                    Log.Error("Couldnt create water");
                    return;
                }
                thing.TryGetComp<CompContamination>().level = contam;
                if (carryBottle)
                {
                    toil.actor.carryTracker.TryStartCarry(thing);
                }
                else
                {

                    toil.actor.inventory.GetDirectlyHeldThings().TryAdd(thing);
                }
                thing.def.soundPickup.PlayOneShot(new TargetInfo(toil.actor.Position, toil.actor.Map));
                // The ind slot now points at the bottle, so later toils act on it instead of the
                // building.
                toil.actor.CurJob.SetTarget(ind, thing);
                if (!carryBottle)
                {
                    // i counts held items whose WaterExt marks them as drinks, computed once; with
                    // DrinkCount 3 and a count of 1 the loop adds 2 bottles, each drawing water
                    // again, and none once the count meets DrinkCount.
                    for (int i = toil.actor.inventory.GetDirectlyHeldThings().Where(x => x.def.GetModExtension<WaterExt>()?.SeekForThirst == true).Sum(x => x.stackCount), j = 0; j < RenlaLixMod.Settings.DrinkCount - i; j++)
                    {
                        if (comp != null && !comp.pipeNet.PullWater(0.5f, out contam))
                        {
                            toil.actor.jobs.curDriver.EndJobWith(JobCondition.Incompletable);
                            return;
                        }




                        bucket?.UseBucket();




                        thing = ThingMaker.MakeThing(DubDef.DBH_WaterBottle);
                        thing.TryGetComp<CompContamination>().level = contam;




                        toil.actor.inventory.GetDirectlyHeldThings().TryAdd(thing);
                    }
                }
            });
            return toil;
        }


        public static Toil FillBottleFromCell(TargetIndex ind, bool carryBottle = false, bool phantomBottle = false)
        {
            Toil toil = new Toil();
            toil.defaultDuration = 60;
            toil.defaultCompleteMode = ToilCompleteMode.Delay;

            toil.WithEffect(DubDef.WashingEffect, ind);
            toil.AddFinishAction(delegate
            {
                if (phantomBottle) return;
                // Contamination comes from the target cell, and no water is taken from any
                // network.
                ContaminationLevel contam = toil.actor.CurJob.GetTarget(ind).Cell.CheckContaminationCell(toil.actor.Map);

                if (carryBottle)
                {
                    Thing thing = ThingMaker.MakeThing(DubDef.DBH_WaterBottle);
                    thing.TryGetComp<CompContamination>().level = contam;
                    toil.actor.carryTracker.TryStartCarry(thing);
                    thing.def.soundPickup.PlayOneShot(new TargetInfo(toil.actor.Position, toil.actor.Map));
                    toil.actor.CurJob.SetTarget(ind, thing);
                    return;
                }

                for (int i = toil.actor.inventory.GetDirectlyHeldThings().Where(x => x.def.GetModExtension<WaterExt>()?.SeekForThirst == true).Sum(x => x.stackCount), j = 0; j < RenlaLixMod.Settings.DrinkCount - i; j++)
                {
                    Thing thing = ThingMaker.MakeThing(DubDef.DBH_WaterBottle);
                    thing.TryGetComp<CompContamination>().level = contam;
                    toil.actor.inventory.GetDirectlyHeldThings().TryAdd(thing);
                    // Each pass retargets ind, so the last bottle made ends as the target; if no
                    // bottle is needed the target stays the cell.
                    toil.actor.CurJob.SetTarget(ind, thing);
                }
            });
            return toil;
        }
    }
}
