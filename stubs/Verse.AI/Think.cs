// Stand-in for the game host (Verse.AI): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse.AI
{
    public partial struct JobIssueParams { }

    public partial struct ThinkResult
    {
        public Job job;
        public ThinkNode sourceNode;
        public JobTag? tag;
        public ThinkResult(Job job, ThinkNode sourceNode, JobTag? tag = null) { this.job = job; this.sourceNode = sourceNode; this.tag = tag; }
        public static ThinkResult NoJob => new ThinkResult(null, null);
        public bool IsValid => job != null;
    }

    public abstract partial class ThinkNode
    {
        public List<ThinkNode> subNodes = new List<ThinkNode>();
        public float priority = -1f;
        public virtual float GetPriority(Pawn pawn) => priority < 0f ? 0f : priority;
        public abstract ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams);
        public virtual ThinkNode DeepCopy(bool resolve = true)
        {
            var n = (ThinkNode)Activator.CreateInstance(GetType());
            n.priority = priority;
            n.subNodes = subNodes.Select(s => s.DeepCopy(resolve)).ToList();
            return n;
        }
    }

    public abstract partial class ThinkNode_JobGiver : ThinkNode
    {
        public abstract Job TryGiveJob(Pawn pawn);
        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            Job job = TryGiveJob(pawn);
            return job == null ? ThinkResult.NoJob : new ThinkResult(job, this);
        }
    }

    public abstract partial class ThinkNode_Conditional : ThinkNode
    {
        public abstract bool Satisfied(Pawn pawn);
        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            if (!Satisfied(pawn)) return ThinkResult.NoJob;
            foreach (ThinkNode n in subNodes)
            {
                ThinkResult r = n.TryIssueJobPackage(pawn, jobParams);
                if (r.IsValid) return r;
            }
            return ThinkResult.NoJob;
        }
    }

    public partial class MentalBreaker
    {
        public Pawn pawn;
        public MentalBreaker(Pawn pawn) { this.pawn = pawn; }
        public float CurMood => pawn.needs?.mood?.CurLevel ?? 0.5f;
        /// <summary>
        /// Mood cutoffs are fixed here at 0.05, 0.15 and 0.35, whereas the game reads them from the
        /// pawn's mental break threshold stat.
        /// </summary>
        public MentalBreakIntensity CurrentDesiredMoodBreakIntensity => CurMood < 0.05f ? MentalBreakIntensity.Extreme : CurMood < 0.15f ? MentalBreakIntensity.Major : CurMood < 0.35f ? MentalBreakIntensity.Minor : MentalBreakIntensity.None;
        public IEnumerable<MentalBreakDef> CurrentPossibleMoodBreaks => DefDatabase<MentalBreakDef>.AllDefs.Where(d => d.intensity == CurrentDesiredMoodBreakIntensity && d.Worker.BreakCanOccur(pawn));
    }

    public partial class MentalStateHandler
    {
        /// <summary>
        /// Always false in this stub, so no pawn is ever seen as in a mental state; the game
        /// returns true while one is active.
        /// </summary>
        public bool InMentalState => false;
    }

    public partial class Pawn_MindState
    {
        public Pawn pawn;
        public MentalStateHandler mentalStateHandler = new MentalStateHandler();
        public MentalBreaker mentalBreaker;
        public InspirationHandler inspirationHandler;
        public int canSleepTick = -99999, lastAssignedInteractTime = -99999;
        public bool WildManEverReachedOutside;
        public Pawn_MindState(Pawn pawn) { this.pawn = pawn; mentalBreaker = new MentalBreaker(pawn); inspirationHandler = new InspirationHandler(pawn); }
    }

    public static partial class Toils_Haul
    {
        public static Toil StartCarryThing(TargetIndex haulableInd, bool putRemainderInQueue = false, bool subtractNumTakenFromJobCount = false, bool failIfStackCountLessThanJobCount = false)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                Pawn actor = toil.actor;
                Job job = actor.jobs.curJob;
                Thing thing = job.GetTarget(haulableInd).Thing;
                int num = Math.Min(job.count < 0 ? thing.stackCount : job.count, thing.stackCount);
                if (num <= 0 || failIfStackCountLessThanJobCount && thing.stackCount < job.count) { actor.jobs.EndCurrentJob(JobCondition.Incompletable); return; }
                // putRemainderInQueue is ignored here; the game uses it to queue a further haul of
                // whatever part of the stack was left behind.
                num = actor.carryTracker.TryStartCarry(thing, num);
                if (num == 0) { actor.jobs.EndCurrentJob(JobCondition.Incompletable); return; }
                if (subtractNumTakenFromJobCount) job.count -= num;
                job.SetTarget(haulableInd, actor.carryTracker.CarriedThing);
            };
            return toil;
        }
        /// <summary>
        /// Returns a toil with no action in this stub, while the game's version looks for more of
        /// the same thing nearby to pick up before carrying on.
        /// </summary>
        public static Toil CheckForGetOpportunityDuplicate(Toil getHaulTargetToil, TargetIndex haulableInd, TargetIndex storeCellInd, bool takeFromValidStorage = false, Predicate<Thing> extraValidator = null) => new Toil();
        public static Toil TakeToInventory(TargetIndex ind, int count)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                Pawn actor = toil.actor;
                Thing thing = actor.jobs.curJob.GetTarget(ind).Thing;
                int n = Math.Min(count, thing.stackCount);
                Thing taken = n < thing.stackCount ? thing.SplitOff(n) : thing;
                if (taken.Spawned) taken.DeSpawn();
                actor.inventory.GetDirectlyHeldThings().TryAdd(taken);
            };
            return toil;
        }
        public static Toil CarryHauledThingToCell(TargetIndex squareIndex, PathEndMode pathEndMode = PathEndMode.ClosestTouch) => Toils_Goto.GotoCell(squareIndex, pathEndMode);
        public static Toil PlaceHauledThingInCell(TargetIndex cellInd, Toil nextToilOnPlaceFailOrIncomplete, bool storageMode, bool tryStoreInSameStorageIfSpotCantHoldWholeStack = false)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                Pawn actor = toil.actor;
                IntVec3 cell = actor.jobs.curJob.GetTarget(cellInd).Cell;
                Thing carried = actor.carryTracker.CarriedThing;
                if (carried == null || !actor.carryTracker.innerContainer.TryDrop(carried, cell, actor.Map, ThingPlaceMode.Direct, carried.stackCount, out Thing _))
                    actor.jobs.curDriver.JumpToToil(nextToilOnPlaceFailOrIncomplete);
            };
            return toil;
        }
    }

    public static partial class Toils_Misc
    {
        public static Toil TakeItemFromInventoryToCarrier(Pawn pawn, TargetIndex itemInd)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                Job job = pawn.jobs.curJob;
                Thing item = job.GetTarget(itemInd).Thing;
                int n = Math.Min(job.count < 0 ? item.stackCount : job.count, item.stackCount);
                Thing taken = n < item.stackCount ? item.SplitOff(n) : item;
                pawn.inventory.innerContainer.Remove(taken);
                pawn.carryTracker.innerContainer.TryAdd(taken);
                job.SetTarget(itemInd, pawn.carryTracker.CarriedThing);
            };
            return toil;
        }
        public static Toil FindRandomAdjacentReachableCell(TargetIndex adjacentToInd, TargetIndex cellInd)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                Pawn actor = toil.actor;
                LocalTargetInfo t = actor.jobs.curJob.GetTarget(adjacentToInd);
                CellRect rect = t.HasThing ? t.Thing.OccupiedRect() : CellRect.SingleCell(t.Cell);
                if (rect.AdjacentCells.Where(c => c.InBounds(actor.Map) && c.Standable(actor.Map)).TryRandomElement(out IntVec3 cell)) actor.jobs.curJob.SetTarget(cellInd, cell);
                else actor.jobs.curDriver.EndJobWith(JobCondition.Incompletable);
            };
            return toil;
        }
    }
}
