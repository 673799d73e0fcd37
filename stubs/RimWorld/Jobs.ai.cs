// Stand-in for the game host (RimWorld): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RimWorld
{
    [DefOf]
    public static partial class JobDefOf
    {
        public static JobDef AttackMelee, AttackStatic, BeatFire, FinishFrame, HaulToCell, HaulToContainer, HaulToTransporter, Ingest, Mine, TakeInventory;
    }

    [DefOf]
    public static partial class WorkTypeDefOf
    {
        public static WorkTypeDef Handling, Hunting, Warden;
    }

    public partial class WorkTypeDef : Def { }

    public partial class WorkGiverDef : Def
    {
        public Type giverClass;
        public WorkTypeDef workType;
        public WorkGiver workerInt;
        public WorkGiver Worker => workerInt ??= MakeWorker();
        WorkGiver MakeWorker() { var w = (WorkGiver)Activator.CreateInstance(giverClass); w.def = this; return w; }
    }

    public abstract partial class WorkGiver
    {
        public WorkGiverDef def;
        public virtual Job NonScanJob(Pawn pawn) => null;
    }

    public abstract partial class WorkGiver_Scanner : WorkGiver
    {
        public virtual ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.Undefined);
        public virtual PathEndMode PathEndMode => PathEndMode.Touch;
        public virtual int MaxRegionsToScanBeforeGlobalSearch => -1;
        public virtual Danger MaxPathDanger(Pawn pawn) => pawn.NormalMaxDanger();
        public virtual IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn) => null;
        public virtual IEnumerable<IntVec3> PotentialWorkCellsGlobal(Pawn pawn) => Enumerable.Empty<IntVec3>();
        public virtual bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false) => JobOnThing(pawn, t, forced) != null;
        public virtual Job JobOnThing(Pawn pawn, Thing t, bool forced = false) => null;
        public virtual bool HasJobOnCell(Pawn pawn, IntVec3 c, bool forced = false) => JobOnCell(pawn, c, forced) != null;
        public virtual Job JobOnCell(Pawn pawn, IntVec3 c, bool forced = false) => null;
        public Job TryGiveJob(Pawn pawn)
        {
            IEnumerable<Thing> things = PotentialWorkThingsGlobal(pawn) ?? pawn.Map.listerThings.ThingsMatching(PotentialWorkThingRequest);
            foreach (Thing t in things.Where(t => t.Spawned).OrderBy(t => (t.Position - pawn.Position).LengthHorizontalSquared).ToList())
                if (pawn.CanReach(t, PathEndMode, MaxPathDanger(pawn)) && HasJobOnThing(pawn, t)) { Job j = JobOnThing(pawn, t); if (j != null) return j; }
            foreach (IntVec3 c in PotentialWorkCellsGlobal(pawn).OrderBy(c => (c - pawn.Position).LengthHorizontalSquared).ToList())
                if (HasJobOnCell(pawn, c)) { Job j = JobOnCell(pawn, c); if (j != null) return j; }
            return null;
        }
    }

    public abstract partial class WorkGiver_ConstructAffectFloor : WorkGiver_Scanner
    {
        public abstract DesignationDef DesDef { get; }
        public override PathEndMode PathEndMode => PathEndMode.Touch;
        public override IEnumerable<IntVec3> PotentialWorkCellsGlobal(Pawn pawn) => pawn.Map.designationManager.SpawnedDesignationsOfDef(DesDef).Select(d => d.target.Cell);
        public override bool HasJobOnCell(Pawn pawn, IntVec3 c, bool forced = false) =>
            !c.IsForbidden(pawn) && pawn.Map.designationManager.DesignationAt(c, DesDef) != null && pawn.CanReserve(c, 1, -1, null, forced);
    }

    public partial class WorkGiver_PatientGoToBedTreatment : WorkGiver
    {
        public override Job NonScanJob(Pawn pawn) => HealthAIUtility.ShouldSeekMedicalRest(pawn) && RestUtility.FindPatientBedFor(pawn) is Thing bed ? JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("LayDown"), bed) : null;
    }

    public static partial class WorkGiver_Tend
    {
        public static bool GoodLayingStatusForTend(Pawn patient, Pawn doctor) => patient == doctor || patient.InBed() || patient.Downed;
    }

    public partial class JoyKindDef : Def { }

    public partial class JoyGiverDef : Def
    {
        public Type giverClass;
        public JobDef jobDef;
        public JoyKindDef joyKind;
        public List<ThingDef> thingDefs;
        public JoyGiver workerInt;
        public JoyGiver Worker => workerInt ??= MakeWorker();
        JoyGiver MakeWorker() { var w = (JoyGiver)Activator.CreateInstance(giverClass); w.def = this; return w; }
    }

    public abstract partial class JoyGiver
    {
        public JoyGiverDef def;
        public virtual bool CanDoDuringGathering => false;
        public virtual Job TryGiveJob(Pawn pawn) => null;
        public IEnumerable<Thing> GetSearchSet(Pawn pawn) => def.thingDefs?.SelectMany(d => pawn.Map.listerThings.ThingsOfDef(d)) ?? Enumerable.Empty<Thing>();
    }

    public abstract partial class JoyGiver_InteractBuilding : JoyGiver
    {
        public override Job TryGiveJob(Pawn pawn)
        {
            Thing t = GetSearchSet(pawn).Where(x => CanInteractWith(pawn, x, false)).OrderBy(x => (x.Position - pawn.Position).LengthHorizontalSquared).FirstOrDefault();
            return t == null ? null : TryGivePlayJob(pawn, t);
        }
        public virtual bool CanInteractWith(Pawn pawn, Thing t, bool inBed) =>
            pawn.CanReserve(t, def.jobDef.joyMaxParticipants) && !t.IsForbidden(pawn) && t.Spawned && pawn.CanReach(t, PathEndMode.Touch, Danger.None);
        public abstract Job TryGivePlayJob(Pawn pawn, Thing t);
    }

    public partial class JobDriver_WatchBuilding : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) =>
            pawn.Reserve(job.targetA, job, job.def.joyMaxParticipants, 0, null, errorOnFailed) && (!job.targetB.IsValid || pawn.ReserveSittableOrSpot(job.targetB.Cell, job, errorOnFailed));
        public override IEnumerable<Toil> MakeNewToils()
        {
            this.EndOnDespawnedOrNull(TargetIndex.A);
            yield return job.targetB.IsValid ? Toils_Goto.GotoCell(TargetIndex.B, PathEndMode.OnCell) : Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
            Toil watch = new Toil { defaultCompleteMode = ToilCompleteMode.Delay, defaultDuration = job.def.joyDuration, handlingFacing = true };
            watch.tickAction = WatchTickAction;
            watch.AddFinishAction(() => JoyUtility.TryGainRecRoomThought(pawn));
            yield return watch;
        }
        public virtual void WatchTickAction()
        {
            pawn.rotationTracker.FaceCell(TargetA.Cell);
            JoyUtility.JoyTickCheckEnd(pawn, JoyTickFullJoyAction.EndJob, 1f, (Building)TargetThingA);
        }
    }

    public abstract partial class JobDriver_AffectFloor : JobDriver
    {
        public float workLeft = -1000f;
        public abstract int BaseWorkAmount { get; }
        public abstract DesignationDef DesDef { get; }
        public virtual StatDef SpeedStat => null;
        public abstract void DoEffect(IntVec3 c);
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
        public override IEnumerable<Toil> MakeNewToils()
        {
            this.FailOn(() => Map.designationManager.DesignationAt(TargetLocA, DesDef) == null);
            yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.Touch);
            Toil doWork = new Toil { defaultCompleteMode = ToilCompleteMode.Never };
            doWork.initAction = () => workLeft = BaseWorkAmount;
            doWork.tickAction = () =>
            {
                workLeft -= SpeedStat != null ? pawn.GetStatValue(SpeedStat) * 1.7f : 1.7f;
                if (workLeft > 0f) return;
                DoEffect(TargetLocA);
                Map.designationManager.DesignationAt(TargetLocA, DesDef)?.Delete();
                ReadyForNextToil();
            };
            yield return doWork;
        }
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref workLeft, "workLeft");
        }
    }

    // Member order matters: MakeNewToils is member 4 and its tick action is <>c__DisplayClass4_0.<MakeNewToils>b__1.
    public partial class JobDriver_ConstructFinishFrame : JobDriver
    {
        public const float WorkPerTick = 1.7f;
        public Frame Frame => (Frame)job.GetTarget(TargetIndex.A).Thing;
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
        public override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
            Toil build = new Toil { defaultCompleteMode = ToilCompleteMode.Never };
            build.initAction = () => Log.Message(build.actor + " starts " + Frame);
            // The tick only adds construction speed times 1.7 and completes the frame once enough
            // work is done. The game's driver also rolls a skill-based chance for the construction
            // to fail and grants construction experience; neither happens here.
            build.tickAction = () =>
            {
                Frame.workDone += pawn.GetStatValue(StatDefOf.ConstructionSpeed) * WorkPerTick;
                if (Frame.workDone >= Frame.WorkToBuild) { Frame.CompleteConstruction(pawn); ReadyForNextToil(); }
            };
            yield return build;
        }
    }

    public partial class JobDriver_HaulToTransporter : JobDriver
    {
        public Thing ThingToCarry => job.targetA.Thing;
        public CompTransporter Transporter => (job.targetB.Thing as ThingWithComps)?.GetComp<CompTransporter>();
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
        public override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch);
            yield return Toils_Haul.StartCarryThing(TargetIndex.A);
            // The job ends on arrival at the transporter with the thing still carried, and nothing
            // is loaded into it. The game's driver deposits the carried thing into the
            // transporter.
            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.Touch);
        }
    }

    public partial class JobDriver_TakeInventory : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job, 1, job.count, null, errorOnFailed);
        public override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnDespawnedNullOrForbidden(TargetIndex.A);
            yield return new Toil { initAction = () => pawn.inventory.innerContainer.TryAdd(TargetThingA.SplitOff(Math.Min(job.count, TargetThingA.stackCount))) };
        }
    }

    public partial class JobDriver_Wait : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => true;
        public override IEnumerable<Toil> MakeNewToils() { yield return new Toil { defaultCompleteMode = ToilCompleteMode.Never }; }
    }

    public partial class JobDriver_LayDown : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job, 1, -1, null, errorOnFailed);
        public override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.OnCell);
            Toil lay = new Toil { defaultCompleteMode = ToilCompleteMode.Never };
            lay.tickAction = () =>
            {
                pawn.needs.rest.TickResting(TargetThingA?.GetStatValue(StatDefOf.BedRestEffectiveness) ?? 1f);
                if (pawn.needs.rest.CurLevel >= 1f) ReadyForNextToil();
            };
            yield return lay;
        }
    }

    public partial class JobDriver_Ingest : JobDriver
    {
        public bool usingNutrientPasteDispenser;
        public Thing IngestibleSource => job.GetTarget(TargetIndex.A).Thing;
        public override bool TryMakePreToilReservations(bool errorOnFailed) =>
            pawn.Reserve(job.targetA, job, 10, job.count < 0 ? -1 : job.count, null, errorOnFailed);
        public override void Notify_Starting()
        {
            base.Notify_Starting();
            usingNutrientPasteDispenser = IngestibleSource is Building_NutrientPasteDispenser;
        }
        public override string GetReport() => usingNutrientPasteDispenser ? job.def.reportString.Replace("TargetA", ThingDefOf.MealNutrientPaste.label) : base.GetReport();
        public override IEnumerable<Toil> MakeNewToils()
        {
            if (usingNutrientPasteDispenser)
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell).FailOnDespawnedNullOrForbidden(TargetIndex.A);
                yield return Toils_Ingest.TakeMealFromDispenser(TargetIndex.A, pawn);
            }
            else if (!pawn.inventory.Contains(IngestibleSource))
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnDespawnedNullOrForbidden(TargetIndex.A);
                yield return Toils_Ingest.PickupIngestible(TargetIndex.A, pawn);
            }
            else yield return Toils_Misc.TakeItemFromInventoryToCarrier(pawn, TargetIndex.A);
            yield return Toils_Ingest.ChewIngestible(pawn, 1f, TargetIndex.A, TargetIndex.B);
            yield return Toils_Ingest.FinalizeIngest(pawn, TargetIndex.A);
        }
    }

    public partial class JobDriver_FoodDeliver : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetB, job, 1, -1, null, errorOnFailed);
        public override string GetReport() => base.GetReport();
        public override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch);
            yield return Toils_Ingest.PickupIngestible(TargetIndex.A, (Pawn)job.targetB.Thing);
            // The job ends once the carrier stands on target C, and the food is never put down
            // there. The game drops the carried food at that cell.
            yield return Toils_Goto.GotoThing(TargetIndex.C, PathEndMode.OnCell);
        }
    }

    public partial class JobDriver_FoodFeedPatient : JobDriver
    {
        public Thing Food => job.targetA.Thing;
        public Pawn Deliveree => (Pawn)job.targetB.Thing;
        public override string GetReport() => base.GetReport();
        public override bool TryMakePreToilReservations(bool errorOnFailed) =>
            pawn.Reserve(Deliveree, job, 1, -1, null, errorOnFailed) && (pawn.inventory.Contains(Food) || pawn.Reserve(Food, job, 10, FoodUtility.GetMaxAmountToPickup(Food, pawn, job.count), null, errorOnFailed));
        public override IEnumerable<Toil> MakeNewToils()
        {
            this.FailOnDespawnedNullOrForbidden(TargetIndex.B);
            this.FailOn(() => !FoodUtility.ShouldBeFedBySomeone(Deliveree));
            if (pawn.inventory.Contains(Food)) yield return Toils_Misc.TakeItemFromInventoryToCarrier(pawn, TargetIndex.A);
            else
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnForbidden(TargetIndex.A);
                yield return Toils_Ingest.PickupIngestible(TargetIndex.A, Deliveree);
            }
            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.Touch);
            yield return Toils_Ingest.ChewIngestible(Deliveree, 1.5f, TargetIndex.A, TargetIndex.None).FailOnCannotTouch(TargetIndex.B, PathEndMode.Touch);
            yield return Toils_Ingest.FinalizeIngest(Deliveree, TargetIndex.A);
        }
    }

    public static partial class Toils_Ingest
    {
        public static Toil PickupIngestible(TargetIndex ind, Pawn eater)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                Pawn actor = toil.actor;
                Job job = actor.jobs.curJob;
                Thing thing = job.GetTarget(ind).Thing;
                int n = job.count < 0 ? FoodUtility.GetMaxAmountToPickup(thing, eater, job.count) : Math.Min(job.count, thing.stackCount);
                if (n <= 0 || actor.carryTracker.TryStartCarry(thing, n) <= 0) { actor.jobs.EndCurrentJob(JobCondition.Incompletable); return; }
                job.SetTarget(ind, actor.carryTracker.CarriedThing);
            };
            return toil;
        }
        public static Toil TakeMealFromDispenser(TargetIndex ind, Pawn eater)
        {
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.Delay, defaultDuration = Building_NutrientPasteDispenser.CollectDuration };
            toil.initAction = () =>
            {
                Pawn actor = toil.actor;
                var d = actor.jobs.curJob.GetTarget(ind).Thing as Building_NutrientPasteDispenser;
                Thing meal = d?.TryDispenseFood();
                if (meal == null) { actor.jobs.curDriver.EndJobWith(JobCondition.Incompletable); return; }
                actor.carryTracker.TryStartCarry(meal);
                actor.jobs.curJob.SetTarget(ind, actor.carryTracker.CarriedThing);
            };
            return toil;
        }
        /// <summary>
        /// The eat-surface index is accepted but ignored here. The game uses it to face the surface
        /// the pawn is eating at.
        /// </summary>
        public static Toil ChewIngestible(Pawn chewer, float durationMultiplier, TargetIndex ingestibleInd, TargetIndex eatSurfaceInd = TargetIndex.None)
        {
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.Delay };
            toil.initAction = () =>
            {
                Thing thing = toil.actor.jobs.curJob.GetTarget(ingestibleInd).Thing;
                toil.actor.jobs.curDriver.ticksLeftThisToil = (int)((thing?.def.ingestible?.baseIngestTicks ?? 500) * durationMultiplier);
            };
            return toil.FailOnDestroyedNullOrForbidden(ingestibleInd);
        }
        public static Toil FinalizeIngest(Pawn ingester, TargetIndex ingestibleInd)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                Thing thing = toil.actor.jobs.curJob.GetTarget(ingestibleInd).Thing;
                float wanted = ingester.needs?.food?.NutritionWanted ?? 1f;
                float got = thing.Ingested(ingester, wanted);
                if (ingester.needs?.food != null) ingester.needs.food.CurLevel += got;
            };
            return toil;
        }
    }

    public static partial class Toils_Interpersonal
    {
        /// <summary>
        /// Returns an empty toil that does nothing. The game's toil holds the actor until it is
        /// able to interact.
        /// </summary>
        public static Toil WaitToBeAbleToInteract(Pawn pawn) => new Toil();
        public static Toil SetLastInteractTime(TargetIndex targetInd)
        {
            Toil toil = new Toil();
            // The target index is ignored and the time is stamped on the actor. The game records
            // it on the target pawn.
            toil.initAction = () => toil.actor.mindState.lastAssignedInteractTime = Find.TickManager.TicksGame;
            return toil;
        }
    }

    public partial class JobGiver_GetRest : ThinkNode_JobGiver
    {
        public RestCategory minCategory;
        public override float GetPriority(Pawn pawn) => pawn.needs.rest == null || pawn.needs.rest.CurCategory < minCategory ? 0f : pawn.needs.rest.CurLevel < RestUtility.FallAsleepMaxLevel(pawn) ? 8f : 0f;
        public override Job TryGiveJob(Pawn pawn) => pawn.needs.rest == null ? null : JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("LayDown"), RestUtility.FindBedFor(pawn) is Thing bed ? bed : pawn.Position);
    }

    public partial class JobGiver_Work : ThinkNode
    {
        /// <summary>
        /// Fixed at 5.5 whenever the pawn can work. The game raises or lowers this according to the
        /// pawn's timetable, for instance higher during work hours.
        /// </summary>
        public override float GetPriority(Pawn pawn) => pawn.workSettings == null || !pawn.workSettings.EverWork ? 0f : 5.5f;
        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            // Givers are tried in list order and the first job returned wins. The game's work
            // giver groups them by priority and skips givers that report they should be skipped.
            foreach (WorkGiver g in pawn.workSettings.WorkGiversInOrderNormal)
            {
                Job j = g.NonScanJob(pawn) ?? (g as WorkGiver_Scanner)?.TryGiveJob(pawn);
                if (j != null) return new ThinkResult(j, this);
            }
            return ThinkResult.NoJob;
        }
    }

    public partial class ThinkNode_Priority_GetJoy : ThinkNode
    {
        /// <summary>
        /// Only the fixed 0.35 threshold is checked. The game varies this by timetable assignment
        /// and uses a higher threshold during joy hours.
        /// </summary>
        public override float GetPriority(Pawn pawn) => pawn.needs.joy == null || pawn.needs.joy.CurLevel >= 0.35f ? 0f : 6f;
        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            // Joy givers are tried in definition order and the first job found is taken. The game
            // picks a joy giver at random, weighted by the pawn's need for each kind of joy.
            foreach (JoyGiverDef d in DefDatabase<JoyGiverDef>.AllDefs)
            {
                Job j = d.Worker.TryGiveJob(pawn);
                if (j != null) return new ThinkResult(j, this);
            }
            return ThinkResult.NoJob;
        }
    }

    public partial class JobGiver_Binge : ThinkNode_JobGiver
    {
        /// <summary>
        /// Never gives a job, so no binge takes place. The game's giver produces drug or alcohol
        /// binge jobs during a binge mental state.
        /// </summary>
        public override Job TryGiveJob(Pawn pawn) => null;
    }

    public partial class JobGiver_SelfTend : ThinkNode_JobGiver
    {
        /// <summary>
        /// Only whether the pawn needs tending is checked. The game also requires self-tending to
        /// be allowed in the pawn's settings.
        /// </summary>
        public override Job TryGiveJob(Pawn pawn) => HealthAIUtility.ShouldBeTendedNowByPlayer(pawn) ? JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("TendPatient"), pawn) : null;
    }

    public partial class JobGiver_DropUnusedInventory : ThinkNode_JobGiver
    {
        public override Job TryGiveJob(Pawn pawn)
        {
            foreach (Thing t in pawn.inventory.innerContainer.ToList()) if (!t.def.IsNutritionGivingIngestible) Drop(pawn, t);
            return null;
        }
        public void Drop(Pawn pawn, Thing thing) => pawn.inventory.innerContainer.TryDrop(thing, pawn.Position, pawn.Map, ThingPlaceMode.Near, thing.stackCount, out Thing _);
    }
}
