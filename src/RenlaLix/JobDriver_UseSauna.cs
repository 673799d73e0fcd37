/*
 * Runs a pawn's sauna session. The pawn walks to sauna A and spends a 60-tick steam phase that
 * marks A's heater steamy and adds a Washing hediff. It then walks to seat cell B and sits for the
 * job's joy duration. Each sitting tick marks every sauna heater in the room as used, rests the
 * pawn, applies hydrotherapy and gains joy, and the session ends early if A lacks fuel or power. A
 * job-level finish action removes the Washing hediff however the job ends.
 */
using RimWorld;
using Verse;
using Verse.AI;
using System.Collections.Generic;
using UnityEngine;

namespace RenlaLix
{
    public class JobDriver_UseSauna : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            // Up to joyMaxParticipants pawns may share A. Seat B is reserved as a sittable thing
            // or spot, and a bed in C is reserved for all its sleeping slots; any failed
            // reservation returns false.
            if (!pawn.Reserve(job.targetA, job, job.def.joyMaxParticipants, 0, null, errorOnFailed))
            {
                return false;
            }
            if (!pawn.ReserveSittableOrSpot(job.targetB.Cell, job, errorOnFailed))
            {
                return false;
            }
            if (TargetC.HasThing)
            {
                if (TargetC.Thing is Building_Bed building_Bed)
                {
                    if (!pawn.Reserve(job.targetC, job, building_Bed.SleepingSlotsCount, 0, null, errorOnFailed))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only a bed in C lets the pawn begin while lying down, and then only if it is in that bed
        /// or rest spot now.
        /// </summary>
        public override bool CanBeginNowWhileLyingDown()
        {
            if (TargetC.HasThing && TargetC.Thing is Building_Bed)
            {
                return JobInBedUtility.InBedOrRestSpotNow(pawn, TargetC);
            }
            return false;
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            // A despawned sauna ends the job rather than failing it.
            this.EndOnDespawnedOrNull(TargetIndex.A);
            // Added to the job rather than to a toil, so it runs on every ending, including an
            // interruption mid-session; it removes only the first Washing hediff.
            AddFinishAction(() =>
            {
                if (pawn.health.hediffSet.HasHediff(DubDef.Washing))
                {
                    pawn.health.RemoveHediff(pawn.health.hediffSet.GetFirstHediffOfDef(DubDef.Washing));
                }
            });
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
            Toil sauna = new Toil();
            sauna.PlaySustainerOrSound(DubDef.shower_Ambience);
            sauna.defaultDuration = 60;
            sauna.defaultCompleteMode = ToilCompleteMode.Delay;
            sauna.FailOnDestroyedNullOrForbidden(TargetIndex.A);

            sauna.tickAction = delegate
            {
                heater.UsedNow();
            };
            // Runs once at the toil's start; the hediff it adds is the one the job's finish action
            // removes.
            sauna.initAction = delegate
            {
                heater.SteamyNow();
                pawn.health.hediffSet.AddDirect(HediffMaker.MakeHediff(DubDef.Washing, pawn));
            };
            yield return sauna;
            Toil sauna2 = Toils_Goto.GotoCell(TargetIndex.B, PathEndMode.OnCell);
            // The heater keeps being marked used on every tick of the walk to the seat.
            sauna2.AddPreTickAction(heater.UsedNow);
            yield return sauna2;
            Toil toil = new Toil();
            toil.AddPreTickAction(WatchTickAction);
            toil.AddFinishAction(delegate
            {
                // The def may be null, so it is checked before the hediff lookup. Each sitting
                // toil that ends cuts severity by 0.025, so a severity of 0.3 takes twelve
                // sessions to clear.
                if(DubDef.HeartArteryBlockage != null)
                    if (pawn.health.hediffSet.HasHediff(DubDef.HeartArteryBlockage, true))
                {
                     HealthUtility.AdjustSeverity(pawn, DubDef.HeartArteryBlockage, -0.025f);
                }
                // Rebuilds the apparel graphics that WatchTickAction clears on every tick.
                pawn.Drawer.renderer.graphics.ResolveApparelGraphics();
                JoyUtility.TryGainRecRoomThought(pawn);
            });
            toil.defaultCompleteMode = ToilCompleteMode.Delay;
            // joyDuration caps the sitting, though JoyTickCheckEnd in the tick action can end it
            // sooner.
            toil.defaultDuration = job.def.joyDuration;
            toil.handlingFacing = true;
            if (TargetA.Thing.def.building != null && TargetA.Thing.def.building.effectWatching != null)
            {
                toil.WithEffect(() => TargetA.Thing.def.building.effectWatching, EffectTargetGetter);
            }
            yield return toil;
        }

        /// <summary>
        /// Picks a random cell of A's footprint shifted one cell toward the building's facing. For
        /// an East-facing sauna, North rotated becomes East, so the point is one cell east of a
        /// random footprint cell.
        /// </summary>
        internal LocalTargetInfo EffectTargetGetter()
        {
            return TargetA.Thing.OccupiedRect().RandomCell + IntVec3.North.RotatedBy(TargetA.Thing.Rotation);
        }

        public override object[] TaleParameters()
        {
            return new object[2]
            {
                pawn,
                TargetA.Thing.def
            };
        }

        /// <summary>
        /// Looked up afresh from target A on each access.
        /// </summary>
        public Comp_SaunaHeater heater => (job.GetTarget(TargetIndex.A).Thing as ThingWithComps)
            .GetComp<Comp_SaunaHeater>();

        /// <summary>
        /// Walks every region of A's room and every def in SaunaDefs, calling UsedNow on each
        /// heater comp found, so all heaters in the room count as used, not just A's.
        /// </summary>
        public void UseAllHeaters()
        {
            var thing = job.GetTarget(TargetIndex.A);
            var room = (thing.Thing as ThingWithComps).GetRoom();
            foreach (Region region in room.Regions)
            {
                foreach (ThingDef saunaDef in DefExtensions.SaunaDefs)
                {
                    foreach (Thing thing2 in region.ListerThings.ThingsOfDef(saunaDef))
                    {
                        var comp = thing2.TryGetComp<Comp_SaunaHeater>();
                        if (comp != null)
                        {
                            comp.UsedNow();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fuel is checked before power. A lack of either ends the job as incompletable before any
        /// heater, rest or joy work is done that tick.
        /// </summary>
        public void WatchTickAction()
        {
            if (TargetA.Thing is Building building)
            {
                var comp = building.GetComp<CompRefuelable>();
                var comp2 = building.GetComp<CompPowerTrader>();
                if (comp != null && !comp.HasFuel)
                {
                    EndJobWith(JobCondition.Incompletable);
                    return;
                }
                else if (comp2 != null && !comp2.PowerOn)
                {
                    EndJobWith(JobCondition.Incompletable);
                    return;
                }
            }

            UseAllHeaters();
            var actor = GetActor();
            // Apparel graphics are cleared on every tick while sitting and are restored by the
            // sitting toil's finish action.
            actor.Drawer.renderer.graphics.ClearCache();
            actor.Drawer.renderer.graphics.apparelGraphics.Clear();
            // Rest uses A's BedRestEffectiveness when A's def lists that stat, otherwise 0.8.
            var num = job.targetA.Thing != null &&
                              job.targetA.Thing.def.statBases.StatListContains(StatDefOf.BedRestEffectiveness)
                ? job.targetA.Thing.GetStatValue(StatDefOf.BedRestEffectiveness)
                : 0.8f;
            Pawn_NeedsTracker needs = actor.needs;
            needs?.rest?.TickResting(num);

            SanitationUtil.Hydrotherapy(pawn, heater.parent, true);
            pawn.rotationTracker.FaceCell(TargetA.Cell);
            PawnUtility.GainComfortFromCellIfPossible(pawn);
            JoyUtility.JoyTickCheckEnd(pawn, JoyTickFullJoyAction.None, 1f, (Building)TargetThingA);
        }

    }
}
