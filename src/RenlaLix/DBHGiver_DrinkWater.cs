/*
 * Gives a thirsty pawn a job to drink. GetPriority returns 9.6 once the thirst level is at or
 * below MinLevel and the pawn is not to be fed by someone else. TryGiveJob checks that same
 * priority before doing anything. It drinks water already carried in inventory first. Otherwise it
 * asks ClosestSanitation.FindBestDrink, using a search radius that widens as thirst drops, and
 * turns the result into an ingest, basin or ground-drinking job.
 */
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace RenlaLix;

public class JobGiver_DrinkWaterUrgent : JobGiver_DrinkWater
{
    /// <summary>
    /// At zero, priority becomes non-zero only when the thirst level has reached zero or below.
    /// </summary>
    public override float MinLevel => 0;
}

public class JobGiver_DrinkWater : ThinkNode_JobGiver
{
    public override float GetPriority(Pawn pawn)
    {
        var thirstneed = pawn.needs?.TryGetNeed<Need_Thirst>();
        if (thirstneed == null)
        {
            return 0;
        }

        if (FoodUtility.ShouldBeFedBySomeone(pawn))
        {
            return 0.0f;
        }

        if (thirstneed.CurLevel > MinLevel) //Dont need to drink now
        {
            return 0;
        }

        return 9.6f;
    }

    /// <summary>
    /// Thirst level at or below which drinking is wanted; the urgent giver overrides it with zero.
    /// </summary>
    public virtual float MinLevel => 0.3f;

    public override Job TryGiveJob(Pawn pawn)
    {
        var thirstneed = pawn.needs?.TryGetNeed<Need_Thirst>();
        if (thirstneed == null)
        {
            return null;
        }

        if (GetPriority(pawn) <= 0)
        {
            return null;
        }

        LocalTargetInfo bestDrink;
        // Carried water whose extension has SeekForThirst set is drunk first, one unit, with no
        // locomotion urgency set.
        if (pawn.inventory.innerContainer.FirstOrDefault(x => isdrinkingextwater(x.def)) != null)
        {
            var waterJob =
                JobMaker.MakeJob(JobDefOf.Ingest,
                    pawn.inventory.innerContainer.FirstOrDefault(x => isdrinkingextwater(x.def)));
            waterJob.count = 1;
            return waterJob;
        }

        var urgency = LocomotionUrgency.Jog;
        var thirsty = false;
        // Zero thirst or a dehydration hediff makes the pawn sprint and marks the search as
        // thirsty.
        if (thirstneed.CurLevel <= 0 || pawn.health.hediffSet.HasHediff(DubDef.DBHDehydration, true))
        {
            thirsty = true;
            urgency = LocomotionUrgency.Sprint;
        }

        // The later checks overwrite the earlier ones, so a level of 0.15 passes the 0.3 and 0.2
        // tests and ends at 40, while 0.05 ends at 9999.
        var maxDistance = 20f;
        if (thirstneed.CurLevel <= 0.3f)
        {
            maxDistance = 30f;
        }

        if (thirstneed.CurLevel <= 0.2f)
        {
            maxDistance = 40f;
        }

        if (thirstneed.CurLevel <= 0.1f)
        {
            maxDistance = 9999f;
        }

        bestDrink = ClosestSanitation.FindBestDrink(pawn, pawn, thirsty, maxDistance, 300);

        if (bestDrink == null)
        {
            return null;
        }

        // A found Thing with a WaterExt is ingested one unit at a time; any other Thing gets the
        // basin job; a bare cell gets the ground job.
        if (bestDrink.HasThing)
        {
            if (bestDrink.Thing.def.HasModExtension<WaterExt>())
            {
                var waterJob = JobMaker.MakeJob(JobDefOf.Ingest, bestDrink.Thing);
                waterJob.count = 1;
                waterJob.locomotionUrgency = urgency;
                return waterJob;
            }

            var job = JobMaker.MakeJob(DubDef.DBHDrinkFromBasin, bestDrink.Thing);
            job.locomotionUrgency = urgency;
            return job;
        }

        var job1 = JobMaker.MakeJob(DubDef.DBHDrinkFromGround, bestDrink.Cell);
        job1.locomotionUrgency = urgency;
        return job1;
    }

    internal static bool isdrinkingextwater(ThingDef x)
    {
        var water = x.GetModExtension<WaterExt>();
        return water != null && water.SeekForThirst;
    }
}
