// Stand-in for the game host (Verse.AI): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse.AI
{
    public enum TargetIndex : byte { None, A, B, C }
    public enum PathEndMode : byte { None, OnCell, Touch, ClosestTouch, InteractionCell }
    public enum ToilCompleteMode : byte { Undefined, Instant, PatherArrival, Delay, FinishedBusy, Never }
    public enum LocomotionUrgency { None, Amble, Walk, Jog, Sprint }
    public enum JobTag { Misc, MiscWork, Fieldwork, SatisfyingNeeds }

    public partial class Job : IExposable
    {
        public JobDef def;
        public LocalTargetInfo targetA = LocalTargetInfo.Invalid, targetB = LocalTargetInfo.Invalid, targetC = LocalTargetInfo.Invalid;
        public int count = -1;
        public bool playerForced;
        public LocomotionUrgency locomotionUrgency = LocomotionUrgency.Jog;
        public Job() { }
        public Job(JobDef def) : this(def, null) { }
        public Job(JobDef def, LocalTargetInfo targetA) : this(def, targetA, null) { }
        public Job(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) : this(def, targetA, targetB, null) { }
        public Job(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB, LocalTargetInfo targetC)
        {
            this.def = def; this.targetA = targetA; this.targetB = targetB; this.targetC = targetC;
        }
        public LocalTargetInfo GetTarget(TargetIndex ind) => ind switch { TargetIndex.A => targetA, TargetIndex.B => targetB, TargetIndex.C => targetC, _ => LocalTargetInfo.Invalid };
        public void SetTarget(TargetIndex ind, LocalTargetInfo pack)
        {
            if (ind == TargetIndex.A) targetA = pack; else if (ind == TargetIndex.B) targetB = pack; else if (ind == TargetIndex.C) targetC = pack;
        }
        public JobDriver MakeDriver(Pawn driverPawn)
        {
            var d = (JobDriver)Activator.CreateInstance(def.driverClass);
            d.pawn = driverPawn;
            d.job = this;
            return d;
        }
        /// <summary>
        /// Saves only the def, count and forced flag, unlike RimWorld's Job, which also saves its
        /// targets; a job loaded here keeps Invalid targets.
        /// </summary>
        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref count, "count", -1);
            Scribe_Values.Look(ref playerForced, "playerForced");
        }
        public override string ToString() => def + " (" + targetA + ")";
    }

    public static partial class JobMaker
    {
        public static Job MakeJob(JobDef def) => new Job(def);
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA) => new Job(def, targetA);
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) => new Job(def, targetA, targetB);
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB, LocalTargetInfo targetC) => new Job(def, targetA, targetB, targetC);
    }

    public partial class Toil
    {
        public Pawn actor;
        public Action initAction, tickAction;
        public List<Action> preTickActions, finishActions;
        public List<Func<JobCondition>> endConditions = new List<Func<JobCondition>>();
        public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
        public int defaultDuration;
        public bool handlingFacing, atomicWithPrevious;
        public Func<SkillDef> activeSkill;
        public RandomSocialMode socialMode = RandomSocialMode.Normal;
        public void AddPreTickAction(Action newAct) => (preTickActions ??= new List<Action>()).Add(newAct);
        public void AddFinishAction(Action newAct) => (finishActions ??= new List<Action>()).Add(newAct);
        public void AddEndCondition(Func<JobCondition> newEndCondition) => endConditions.Add(newEndCondition);
        public void AddFailCondition(Func<bool> newFailCondition) => endConditions.Add(() => newFailCondition() ? JobCondition.Incompletable : JobCondition.Ongoing);
    }

    public abstract partial class JobDriver : IExposable
    {
        public Pawn pawn;
        public Job job;
        public List<Toil> toils = new List<Toil>();
        public List<Func<JobCondition>> globalFailConditions = new List<Func<JobCondition>>();
        public List<Action> globalFinishActions = new List<Action>();
        public int curToilIndex = -1;
        public int ticksLeftThisToil = 99999;
        public int startTick = -1;
        public bool ended;
        public Pawn GetActor() => pawn;
        public Map Map => pawn.Map;
        public Toil CurToil => curToilIndex >= 0 && curToilIndex < toils.Count ? toils[curToilIndex] : null;
        public LocalTargetInfo TargetA => job.targetA;
        public LocalTargetInfo TargetB => job.targetB;
        public LocalTargetInfo TargetC => job.targetC;
        public Thing TargetThingA => job.targetA.Thing;
        public IntVec3 TargetLocA => job.targetA.Cell;
        public abstract bool TryMakePreToilReservations(bool errorOnFailed);
        public abstract IEnumerable<Toil> MakeNewToils();
        public virtual void Notify_Starting() { startTick = Find.TickManager.TicksGame; }
        public virtual bool CanBeginNowWhileLyingDown() => false;
        public virtual string GetReport() => JobUtility.GetResolvedJobReportRaw(job.def.reportString, TargetA.Label, TargetA, TargetB.Label, TargetB, TargetC.Label, TargetC);
        public virtual object[] TaleParameters() => new object[] { pawn, TargetA.Thing };
        public virtual void ExposeData()
        {
            Scribe_Values.Look(ref curToilIndex, "curToilIndex");
            Scribe_Values.Look(ref ticksLeftThisToil, "ticksLeftThisToil");
            Scribe_Values.Look(ref startTick, "startTick");
        }
        public void AddFinishAction(Action newAct) => globalFinishActions.Add(newAct);
        public void AddEndCondition(Func<JobCondition> newEndCondition) => globalFailConditions.Add(newEndCondition);
        public void AddFailCondition(Func<bool> newFailCondition) => globalFailConditions.Add(() => newFailCondition() ? JobCondition.Incompletable : JobCondition.Ongoing);
        public Toil finishingToil;
        public void SetupToils()
        {
            foreach (Toil t in MakeNewToils()) { t.actor = pawn; toils.Add(t); }
        }
        public void ReadyForNextToil()
        {
            if (ended) return;
            finishingToil = CurToil;
            if (CurToil != null) foreach (Action a in CurToil.finishActions?.ToList() ?? new List<Action>()) { a(); if (ended) return; }
            curToilIndex++;
            if (curToilIndex >= toils.Count) { EndJobWith(JobCondition.Succeeded); return; }
            Toil t = CurToil;
            ticksLeftThisToil = t.defaultDuration;
            if (CheckEnd()) return;
            t.initAction?.Invoke();
            if (ended || CurToil != t) return;
            // A PatherArrival toil advances right after its init action whenever the pather
            // reports Moved, because StartPath in this stub has already placed the pawn; in
            // RimWorld the toil waits until the pawn arrives.
            if (t.defaultCompleteMode == ToilCompleteMode.Instant || t.defaultCompleteMode == ToilCompleteMode.PatherArrival && pawn.pather.Moved) ReadyForNextToil();
        }
        public void JumpToToil(Toil to)
        {
            curToilIndex = toils.IndexOf(to) - 1;
            ReadyForNextToil();
        }
        public bool CheckEnd()
        {
            foreach (Func<JobCondition> c in globalFailConditions.Concat(CurToil?.endConditions ?? Enumerable.Empty<Func<JobCondition>>()).ToList())
            {
                JobCondition r = c();
                if (r != JobCondition.Ongoing) { EndJobWith(r); return true; }
            }
            return false;
        }
        public void DriverTick()
        {
            if (ended) return;
            Toil t = CurToil;
            if (t == null || CheckEnd()) return;
            t.preTickActions?.ForEach(a => a());
            if (ended || CurToil != t) return;
            t.tickAction?.Invoke();
            if (ended || CurToil != t) return;
            if (t.defaultCompleteMode == ToilCompleteMode.Delay && --ticksLeftThisToil <= 0) ReadyForNextToil();
        }
        public void EndJobWith(JobCondition condition)
        {
            if (ended) return;
            pawn.jobs.EndCurrentJob(condition);
        }
        public void Cleanup(JobCondition condition)
        {
            ended = true;
            foreach (Action a in (CurToil != finishingToil ? CurToil?.finishActions ?? new List<Action>() : new List<Action>()).Concat(globalFinishActions).ToList()) a();
        }
    }

    public partial class Pawn_JobTracker : IExposable
    {
        public Pawn pawn;
        public Job curJob;
        public JobDriver curDriver;
        public JobCondition lastJobEndCondition;
        public Pawn_JobTracker(Pawn newPawn) { pawn = newPawn; }
        public void StartJob(Job newJob)
        {
            if (curJob != null) EndCurrentJob(JobCondition.InterruptForced, false);
            curJob = newJob;
            curDriver = newJob.MakeDriver(pawn);
            if (!curDriver.TryMakePreToilReservations(false)) { EndCurrentJob(JobCondition.Incompletable, false); return; }
            curDriver.Notify_Starting();
            curDriver.SetupToils();
            curDriver.ReadyForNextToil();
        }
        /// <summary>
        /// The tag and requestQueueing arguments are ignored, so the job always replaces the
        /// current one at once, whereas RimWorld can queue it behind the current job.
        /// </summary>
        public bool TryTakeOrderedJob(Job job, JobTag? tag = JobTag.Misc, bool requestQueueing = false)
        {
            job.playerForced = true;
            StartJob(job);
            return curJob == job;
        }
        /// <summary>
        /// startNewJob and canReturnToPool are ignored and no follow-up job is started here, unlike
        /// RimWorld, which looks for the next job when startNewJob is true.
        /// </summary>
        public void EndCurrentJob(JobCondition condition, bool startNewJob = true, bool canReturnToPool = true)
        {
            JobDriver d = curDriver;
            Job j = curJob;
            if (j == null) return;
            lastJobEndCondition = condition;
            d?.Cleanup(condition);
            pawn.MapHeld?.reservationManager.ReleaseClaimedBy(pawn, j);
            if (curJob == j) { curJob = null; curDriver = null; }
        }
        /// <summary>
        /// Empty here, while RimWorld's version re-evaluates the pawn's think tree and may
        /// interrupt the current job.
        /// </summary>
        public void CheckForJobOverride() { }
        public void JobTrackerTick()
        {
            // An idle spawned pawn gets a job from the def named Wait, where RimWorld picks the
            // next job through the pawn's think tree.
            if (curJob == null && pawn.Spawned) StartJob(JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("Wait")));
            curDriver?.DriverTick();
        }
        public void ExposeData()
        {
            // Saves only the job, not its driver or toil progress, unlike RimWorld, which also
            // saves the driver and the job queue.
            Scribe_Deep.Look(ref curJob, "curJob");
        }
    }

    public partial class Pawn_PathFollower
    {
        public Pawn pawn;
        public bool Moved;
        public Pawn_PathFollower(Pawn newPawn) { pawn = newPawn; }
        public void StopDead() => Moved = false;
        /// <summary>
        /// Places the pawn on the arrival cell at once through Notify_Teleported, unlike RimWorld,
        /// where the pather finds a path and walks the pawn along it over many ticks.
        /// </summary>
        public void StartPath(LocalTargetInfo dest, PathEndMode peMode)
        {
            IntVec3 c = ReachabilityUtility.ArrivalCell(pawn, dest, peMode);
            Moved = c.IsValid;
            if (Moved && c != pawn.Position) pawn.Notify_Teleported(c);
        }
    }

    public partial class ReservationManager
    {
        public Map map;
        public List<Reservation> reservations = new List<Reservation>();
        public ReservationManager(Map map) { this.map = map; }
        public partial class Reservation
        {
            public Pawn claimant;
            public Job job;
            public LocalTargetInfo target;
            public int maxPawns, stackCount;
        }
        /// <summary>
        /// stackCount and layer are ignored; only other claimants are counted against the smaller
        /// maxPawns, whereas RimWorld also weighs stack counts and reservation layers.
        /// </summary>
        public bool CanReserve(Pawn claimant, LocalTargetInfo target, int maxPawns = 1, int stackCount = -1, object layer = null, bool ignoreOtherReservations = false)
        {
            if (!target.IsValid || target.HasThing && target.Thing.Destroyed) return false;
            if (ignoreOtherReservations) return true;
            var others = reservations.Where(r => r.target == target && r.claimant != claimant).ToList();
            return others.Count == 0 || others.Count < Math.Min(maxPawns, others.Min(r => r.maxPawns));
        }
        public bool Reserve(Pawn claimant, Job job, LocalTargetInfo target, int maxPawns = 1, int stackCount = -1, object layer = null, bool errorOnFailed = true)
        {
            if (reservations.Any(r => r.claimant == claimant && r.job == job && r.target == target)) return true;
            if (!CanReserve(claimant, target, maxPawns, stackCount, layer))
            {
                if (errorOnFailed) Log.Error("Could not reserve " + target + " for " + claimant);
                return false;
            }
            reservations.Add(new Reservation { claimant = claimant, job = job, target = target, maxPawns = maxPawns, stackCount = stackCount });
            return true;
        }
        public void Release(LocalTargetInfo target, Pawn claimant, Job job) => reservations.RemoveAll(r => r.target == target && r.claimant == claimant && r.job == job);
        public void ReleaseClaimedBy(Pawn claimant, Job job) => reservations.RemoveAll(r => r.claimant == claimant && r.job == job);
    }

    public static partial class ReservationUtility
    {
        public static bool CanReserve(this Pawn p, LocalTargetInfo target, int maxPawns = 1, int stackCount = -1, object layer = null, bool ignoreOtherReservations = false) =>
            p.Spawned && p.Map.reservationManager.CanReserve(p, target, maxPawns, stackCount, layer, ignoreOtherReservations);
        public static bool CanReserveAndReach(this Pawn p, LocalTargetInfo target, PathEndMode peMode, Danger maxDanger, int maxPawns = 1, int stackCount = -1, object layer = null, bool ignoreOtherReservations = false) =>
            p.CanReserve(target, maxPawns, stackCount, layer, ignoreOtherReservations) && p.CanReach(target, peMode, maxDanger);
        public static bool Reserve(this Pawn p, LocalTargetInfo target, Job job, int maxPawns = 1, int stackCount = -1, object layer = null, bool errorOnFailed = true) =>
            p.Spawned && p.Map.reservationManager.Reserve(p, job, target, maxPawns, stackCount, layer, errorOnFailed);
        public static bool CanReserveSittableOrSpot(this Pawn pawn, IntVec3 exactSittingPos, bool ignoreOtherReservations = false) =>
            pawn.CanReserve(exactSittingPos, 1, -1, null, ignoreOtherReservations);
        public static bool ReserveSittableOrSpot(this Pawn pawn, IntVec3 exactSittingPos, Job job, bool errorOnFailed = true) =>
            pawn.Reserve(exactSittingPos, job, 1, -1, null, errorOnFailed);
    }

    public static partial class ReachabilityUtility
    {
        public static IntVec3 ArrivalCell(Pawn pawn, LocalTargetInfo dest, PathEndMode peMode)
        {
            if (!dest.IsValid || !pawn.Spawned) return IntVec3.Invalid;
            Map map = pawn.Map;
            if (dest.HasThing && peMode == PathEndMode.InteractionCell && dest.Thing.def.hasInteractionCell) return dest.Thing.InteractionCell;
            if (!dest.HasThing && (peMode == PathEndMode.OnCell || dest.Cell.Standable(map))) return dest.Cell;
            if (dest.HasThing && dest.Thing.Spawned && dest.Thing.def.passability != Traversability.Impassable) return dest.Cell;
            CellRect rect = dest.HasThing && dest.Thing.Spawned ? dest.Thing.OccupiedRect() : CellRect.SingleCell(dest.Cell);
            foreach (IntVec3 c in rect.AdjacentCells) if (c.InBounds(map) && c.Standable(map)) return c;
            return dest.Cell;
        }
        /// <summary>
        /// maxDanger, door and fence bashing and traverse mode are ignored and no path is searched,
        /// unlike RimWorld, which checks reachability across the map.
        /// </summary>
        public static bool CanReach(this Pawn pawn, LocalTargetInfo dest, PathEndMode peMode, Danger maxDanger, bool canBashDoors = false, bool canBashFences = false, TraverseMode mode = TraverseMode.ByPawn) =>
            pawn.Spawned && (!dest.HasThing || dest.Thing.Spawned && dest.Thing.Map == pawn.Map) && ArrivalCell(pawn, dest, peMode).IsValid;
    }

    public static partial class ToilFailConditions
    {
        static bool Gone(LocalTargetInfo t) => !t.IsValid || t.HasThing && (t.Thing.Destroyed || !t.Thing.Spawned);
        public static T FailOn<T>(this T f, Func<bool> condition) where T : IJobEndable { f.AddEndCondition(() => condition() ? JobCondition.Incompletable : JobCondition.Ongoing); return f; }
        public static T FailOnDespawnedOrNull<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(() => Gone(f.GetActor().jobs.curJob.GetTarget(ind)));
        public static T EndOnDespawnedOrNull<T>(this T f, TargetIndex ind, JobCondition endCondition = JobCondition.Incompletable) where T : IJobEndable
        {
            f.AddEndCondition(() => Gone(f.GetActor().jobs.curJob.GetTarget(ind)) ? endCondition : JobCondition.Ongoing);
            return f;
        }
        public static T FailOnForbidden<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(() =>
        {
            LocalTargetInfo t = f.GetActor().jobs.curJob.GetTarget(ind);
            return t.HasThing && t.Thing.IsForbidden(f.GetActor());
        });
        public static T FailOnDespawnedNullOrForbidden<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOnDespawnedOrNull(ind).FailOnForbidden(ind);
        public static T FailOnDestroyedNullOrForbidden<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(() =>
        {
            LocalTargetInfo t = f.GetActor().jobs.curJob.GetTarget(ind);
            return !t.IsValid || t.HasThing && (t.Thing.Destroyed || t.Thing.IsForbidden(f.GetActor()));
        });
        public static T FailOnCannotTouch<T>(this T f, TargetIndex ind, PathEndMode peMode) where T : IJobEndable => f.FailOn(() =>
            f.GetActor().jobs.curJob.GetTarget(ind) is var t && !(t.HasThing && t.Thing == f.GetActor().carryTracker?.CarriedThing) && !f.GetActor().CanReach(t, peMode, Danger.Deadly));
        public static T FailOnBurningImmobile<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(() => f.GetActor().jobs.curJob.GetTarget(ind).Cell.GetThingList(f.GetActor().Map).Any(t => t is Fire));
        public static T FailOnSomeonePhysicallyInteracting<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(() =>
        {
            Pawn actor = f.GetActor();
            Thing t = actor.jobs.curJob.GetTarget(ind).Thing;
            return t != null && actor.Map.reservationManager.reservations.Any(r => r.target == t && r.claimant != actor && r.claimant.jobs.curJob == r.job);
        });
        public static T FailOnMentalState<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(() => f.GetActor().jobs.curJob.GetTarget(ind).Thing is Pawn p && p.InMentalState);
        public static T FailOnNotAwake<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(() => f.GetActor().jobs.curJob.GetTarget(ind).Thing is Pawn p && !p.Awake());
        public static T FailOnThingMissingDesignation<T>(this T f, TargetIndex ind, DesignationDef desDef) where T : IJobEndable => f.FailOn(() =>
        {
            LocalTargetInfo t = f.GetActor().jobs.curJob.GetTarget(ind);
            return !t.HasThing || f.GetActor().Map.designationManager.DesignationOn(t.Thing, desDef) == null;
        });
    }

    public partial interface IJobEndable
    {
        Pawn GetActor();
        void AddEndCondition(Func<JobCondition> newEndCondition);
    }
    public partial class Toil : IJobEndable { public Pawn GetActor() => actor; }
    public abstract partial class JobDriver : IJobEndable { }

    public static partial class ToilEffects
    {
        /// <summary>
        /// Like the other methods in this class, returns the toil unchanged, so no sound, effecter
        /// or progress bar is attached as RimWorld's versions do.
        /// </summary>
        public static Toil PlaySustainerOrSound(this Toil toil, SoundDef soundDef, float pitchFactor = 1f) => toil;
        public static Toil PlaySustainerOrSound(this Toil toil, Func<SoundDef> soundDefGetter, float pitchFactor = 1f) => toil;
        public static Toil WithEffect(this Toil toil, EffecterDef effectDef, TargetIndex ind) => toil;
        public static Toil WithEffect(this Toil toil, Func<EffecterDef> effecterDefGetter, Func<LocalTargetInfo> effectTargetGetter) => toil;
        public static Toil WithProgressBar(this Toil toil, TargetIndex ind, Func<float> progressGetter) => toil;
        public static Toil WithProgressBarToilDelay(this Toil toil, TargetIndex ind) => toil;
    }

    public static partial class Toils_General
    {
        /// <summary>
        /// The face argument is ignored, so the pawn does not turn toward that target while waiting
        /// as in RimWorld.
        /// </summary>
        public static Toil Wait(int ticks, TargetIndex face = TargetIndex.None) =>
            new Toil { defaultCompleteMode = ToilCompleteMode.Delay, defaultDuration = ticks };
        public static Toil DoAtomic(Action action) => new Toil { initAction = action, atomicWithPrevious = true };
    }

    public static partial class Toils_Goto
    {
        public static Toil GotoThing(TargetIndex ind, PathEndMode peMode) => Goto(ind, peMode);
        public static Toil GotoThing(TargetIndex ind, IntVec3 exactCell)
        {
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.PatherArrival };
            toil.initAction = () => toil.actor.pather.StartPath(exactCell, PathEndMode.OnCell);
            return toil.FailOnDespawnedOrNull(ind);
        }
        public static Toil GotoCell(TargetIndex ind, PathEndMode peMode) => Goto(ind, peMode);
        static Toil Goto(TargetIndex ind, PathEndMode peMode)
        {
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.PatherArrival };
            toil.initAction = () => toil.actor.pather.StartPath(toil.actor.jobs.curJob.GetTarget(ind), peMode);
            return toil.FailOnDespawnedOrNull(ind);
        }
    }

    public static partial class Toils_Reserve
    {
        public static Toil Reserve(TargetIndex ind, int maxPawns = 1, int stackCount = -1, object layer = null)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                if (!toil.actor.Reserve(toil.actor.jobs.curJob.GetTarget(ind), toil.actor.jobs.curJob, maxPawns, stackCount, layer, false))
                    toil.actor.jobs.EndCurrentJob(JobCondition.Incompletable);
            };
            toil.atomicWithPrevious = true;
            return toil;
        }
        public static Toil Release(TargetIndex ind)
        {
            Toil toil = new Toil();
            toil.initAction = () => toil.actor.Map.reservationManager.Release(toil.actor.jobs.curJob.GetTarget(ind), toil.actor, toil.actor.jobs.curJob);
            toil.atomicWithPrevious = true;
            return toil;
        }
    }

    public static partial class Toils_Jump
    {
        public static Toil Jump(Toil jumpTarget)
        {
            Toil toil = new Toil();
            toil.initAction = () => toil.actor.jobs.curDriver.JumpToToil(jumpTarget);
            return toil;
        }
    }

    public static partial class JobUtility
    {
        public static string GetResolvedJobReportRaw(string unresolvedReport, string targetALabel, object targetA, string targetBLabel, object targetB, string targetCLabel = null, object targetC = null) =>
            (unresolvedReport ?? "").Replace("TargetA", targetALabel).Replace("TargetB", targetBLabel).Replace("TargetC", targetCLabel ?? "");
    }

    public static partial class JobFailReason
    {
        public static string lastReason;
        public static void Is(string reason, string jobString = null) => lastReason = reason;
    }
}
