/*
 * Harmony patches that change how the game treats a pawn wearing an EVA suit, plus a replacement
 * date readout and a suit status gizmo. The suit check comes from DubUtils.SuitedUp and cell
 * safety from the map's air component. A suited pawn is kept out of medical rest and self-tending
 * and never drops blood filth. A suited pawn also never reads an ambient temperature below 18. Two
 * commands send the selected colonists to equip or remove suits at the best station found. The
 * date patch replaces the vanilla drawing completely. evaGizmo draws the suit's air, food and
 * power levels inside an immediate window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;
using Verse.Sound;
using RimWorld;
using RimWorld.Planet;
using HarmonyLib;
using UnityEngine;

namespace ValtaVex {

  [HarmonyPatch(typeof(RCellFinder))]
  [HarmonyPatch("CanWanderToCell")]
  public static class Harmony_CanWanderToCell {
      /// <summary>
      /// Runs only when the vanilla check has already allowed the cell, so it can narrow the choice
      /// but never widen it.
      /// </summary>
      public static void Postfix(ref IntVec3 c, ref Pawn pawn, ref bool __result) {
          // Of the four combinations, only suited-and-unsafe and unsuited-and-safe stay allowed. A
          // suited pawn on a safe-air cell is refused, and so is an unsuited pawn on an unsafe
          // one.
          if (__result) {
              var suited = DubUtils.SuitedUp(pawn);
              var safe = DubUtils.AirComp(pawn.Map).safeAir(c);
              // Uses the non-short-circuit '&', so both booleans are always evaluated first. That
              // makes no difference here because both are plain locals.
              if (suited & safe)
                  __result = false;
              if (!safe && !suited)
                  __result = false;
          }
      }
  }

[HarmonyPatch(typeof(HealthAIUtility))]
[HarmonyPatch("ShouldSeekMedicalRest")]
    public static class Harmony_ShouldSeekMedicalRest {
        /// <summary>
        /// A suited pawn never seeks medical rest, whatever the vanilla health test decided.
        /// </summary>
        public static void Postfix(Pawn pawn, ref bool __result) {
            if (DubUtils.SuitedUp(pawn))
                __result = false;
        }
    }
[HarmonyPatch(typeof(WorkGiver_PatientGoToBedTreatment))]
[HarmonyPatch("NonScanJob")]
    public static class Harmony_WorkGiver_PatientGoToBedTreatment {
        /// <summary>
        /// Returning a null job means suited pawns are never handed a walk-to-bed treatment job.
        /// </summary>
        public static void Postfix(Pawn pawn, ref Job __result) {
            if (DubUtils.SuitedUp(pawn))
                __result = null;
        }
    }
[HarmonyPatch(typeof(JobGiver_SelfTend))]
[HarmonyPatch("TryGiveJob")]
    public static class Harmony_JobGiver_SelfTend {
        /// <summary>
        /// A null result stops suited pawns from starting a self-tend job.
        /// </summary>
        public static void Postfix(Pawn pawn, ref Job __result) {
            if (DubUtils.SuitedUp(pawn))
                __result = null;
        }
    }
[HarmonyPatch(typeof(Thing))]
[HarmonyPatch("AmbientTemperature", MethodType.Getter)]
    public static class Harmony_AmbientTemperature {
        /// <summary>
        /// Raises readings below 18 to 18 for spawned, suited pawns only. For example, -40 becomes
        /// 18, while 25 passes through unchanged.
        /// </summary>
        public static void Postfix(Thing __instance, ref float __result) {
            if (__result < 18f)
                if (__instance is Pawn pawn)
                    if (__instance.Spawned)
                        if (DubUtils.SuitedUp(pawn))
                            __result = 18f;
        }
    }
[HarmonyPatch(typeof(Pawn_HealthTracker))]
[HarmonyPatch("DropBloodFilth")]
    public static class Harmony_DropBloodFilth {
        /// <summary>
        /// A suited pawn leaves no blood filth. Instead the suit is flagged as bloody, and
        /// returning false skips the vanilla method.
        /// </summary>
        public static bool Prefix(Pawn_HealthTracker __instance) {
            if (DubUtils.SuitedUp(__instance.pawn, out var suit)) {
                suit.Bloody = true;
                return false;
            }
            return true;
        }
    }
[HarmonyPatch(typeof(Pawn))]
[HarmonyPatch("GetGizmos")]
    public static class Harmony_Pawn_GetGizmos {
        public static void Postfix(Pawn __instance, ref System.Collections.Generic.IEnumerable<Gizmo> __result) {
            // Both commands are added only to player-controlled colonists. Each command acts on
            // every selected pawn, not just the pawn that produced the gizmo.
            if (__instance.IsColonistPlayerControlled) {

                var command_Action = new Command_Action {
                    action = delegate {
                        SoundDefOf.Click.PlayOneShotOnCamera();
                        foreach (var pawn in Find.Selector.SelectedObjects.OfType<Pawn>()) {

                            // A station is searched only for pawns whose outfit status is anything
                            // other than noneNeeded. The search uses the map of the pawn whose
                            // gizmo was clicked.
                            if (EVAUtil.outfitNeeded(pawn) != outfitStatus.noneNeeded) {
                                var best = EVAUtil.FindBestEVA(pawn, __instance.Map);
                                if (best != null) {
                                    var job = new Job(DefDatabase<JobDef>.GetNamed("startEVA", true), best);
                                    pawn.jobs.TryTakeOrderedJob(job);
                                }
                            }
                        }
                    },
                    icon = GraphicsCache.evaon,
                    defaultLabel = "start EVA",
                    defaultDesc = "Command all selected pawns to equip an EVA suit at the nearest station"
                };
                // The gizmo list is lazy, so the command is appended by concatenation rather than
                // by changing a collection.
                __result = __result.Concat(command_Action);
                var command_Action2 = new Command_Action {
                    action = delegate {
                        SoundDefOf.Click.PlayOneShotOnCamera();
                        foreach (var pawn in Find.Selector.SelectedObjects.OfType<Pawn>()) {
                            // End EVA skips pawns whose status is Full and queues an endEVA job at
                            // the chosen station for all the others.
                            if (EVAUtil.outfitNeeded(pawn) != outfitStatus.Full) {
                                var best = EVAUtil.FindBestEVA(pawn, __instance.Map);

                                if (best != null) {
                                    var job = new Job(DefDatabase<JobDef>.GetNamed("endEVA", true), best);
                                    pawn.jobs.TryTakeOrderedJob(job);
                                }
                            }
                        }
                    },
                    icon = GraphicsCache.evaoff,
                    defaultLabel = "end EVA",
                    defaultDesc = "Command all selected pawns to remove their EVA suit at the nearest station"
                };
                __result = __result.Concat(command_Action2);
            }
        }
    }

[HarmonyPatch(typeof(DateReadout))]
[HarmonyPatch("DateOnGUI")]
    public static class Harmony_DateOnGUI {
        /// <summary>
        /// Always returns false, so the vanilla date readout never draws while this patch is
        /// active.
        /// </summary>
        public static bool Prefix(ref Rect dateRect) {
            Vector2 vector;
            // Longitude comes from the selected world tile first, then from the first selected
            // world object, then from the current map. With none of these, nothing is drawn.
            if (WorldRendererUtility.WorldRenderedNow && Find.WorldSelector.selectedTile >= 0)
                vector = Find.WorldGrid.LongLatOf(Find.WorldSelector.selectedTile);
            else if (WorldRendererUtility.WorldRenderedNow && Find.WorldSelector.NumSelectedObjects > 0)
                vector = Find.WorldGrid.LongLatOf(Find.WorldSelector.FirstSelectedObject.Tile);
            else {
                if (Find.CurrentMap == null)
                    return false;
                vector = Find.WorldGrid.LongLatOf(Find.CurrentMap.Tile);
            }
            Text.Font = GameFont.Small;
            GUI.BeginGroup(dateRect);
            Text.Font = GameFont.Small;
            Text.Anchor = TextAnchor.UpperRight;
            var rect = dateRect.AtZero();
            rect.xMax -= 7f;
            // HourFloat gives the local hour for that longitude, and its ticks build a DateTime
            // that is used only for formatting. The 'hh' pattern is a 12-hour clock, so an hour
            // value of 13.5 shows as "01:30".
            var ts = TimeSpan.FromHours(GenDate.HourFloat(Find.TickManager.TicksAbs, vector.x));
            Widgets.Label(rect, new DateTime(ts.Ticks).ToString("hh':'mm") ?? "");
            rect.yMin += 26f;

            var dg = "Day " + GenDate.DaysPassed.ToString();
            Widgets.Label(rect, dg);
            rect.yMin += 26f;
            // Text.Anchor is global GUI state, so it is reset before the group closes to avoid
            // skewing later labels.
            Text.Anchor = TextAnchor.UpperLeft;
            GUI.EndGroup();
            return false;
        }
    }

    /// <summary>
    /// The attribute runs the static initialisers on the main thread at startup, which the
    /// solid-colour texture fields below need.
    /// </summary>
    [StaticConstructorOnStartup]
    class evaGizmo : Gizmo {
        public Apparel_EVAsuit suit;

        public evaGizmo() {
            // A low order value sorts this gizmo ahead of gizmos with higher orders.
            this.order = -100f;
        }

        public override float GetWidth(float maxWidth) {
            return 260f;
        }

        public override GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parm) {
            // Fixed 260 by 75 area. Each half is shrunk by 5 on every side and split into three
            // rows of about 21.7 each.
            Rect overRect = new Rect(topLeft.x, topLeft.y, this.GetWidth(maxWidth), 75f);
            Find.WindowStack.ImmediateWindow(984822, overRect, WindowLayer.GameUI, delegate {
                // The gizmo can exist without a suit assigned, in which case only a placeholder
                // label is drawn.
                if (this.suit == null) {
                    Widgets.Label(overRect.AtZero(), "No EVA Suit");
                    return;
                }
                Rect rect = overRect.AtZero().LeftHalf().ContractedBy(5f);
                Rect rect2 = overRect.AtZero().RightHalf().ContractedBy(5f);
                Text.Font = GameFont.Tiny;
                Text.Anchor = TextAnchor.UpperLeft;
                rect.height /= 3f;
                rect2.height /= 3f;
                // Temperature goes in the first right-hand row and is skipped when nobody wears
                // the suit. Setting y to yMax afterwards moves down exactly one row.
                if (this.suit.Wearer != null) {
                    Widgets.Label(rect2, this.suit.Wearer.AmbientTemperature.ToStringTemperature("F1"));
                }
                rect2.y = rect2.yMax;
                Widgets.FillableBar(rect2.BottomPartPixels(8f), this.suit.nutrients, nutrienttex, Texture2D.blackTexture, true);
                Widgets.Label(rect2, "Food " + this.suit.nutrients.ToStringPercent("0.00"));

                rect2.y = rect2.yMax;
                Widgets.FillableBar(rect2.BottomPartPixels(8f), this.suit.Battery.ChargePct, batterytex, Texture2D.blackTexture, true);
                Widgets.Label(rect2, "Power " + this.suit.Battery.ChargePct.ToStringPercent("0.00"));

                // The left column shows O2, CO2 and pressure, each bar taking the bottom 8 pixels
                // of its row with the label drawn over it.
                Widgets.FillableBar(rect.BottomPartPixels(8f), this.suit.getPercentO2, o2text, Texture2D.blackTexture, true);
                Widgets.Label(rect, "O2 " + this.suit.getPercentO2.ToStringPercent("0.00"));

                rect.y = rect.yMax;
                Widgets.FillableBar(rect.BottomPartPixels(8f), this.suit.getPercentCO2, co2tex, Texture2D.blackTexture, true);
                Widgets.Label(rect, "CO2 " + this.suit.getPercentCO2.ToStringPercent("0.00"));

                rect.y = rect.yMax;
                Widgets.FillableBar(rect.BottomPartPixels(8f), this.suit.getPercentPSI, pressuretex, Texture2D.blackTexture, true);
                Widgets.Label(rect, "PRESS " + string.Format("{0:0.0} PSI", this.suit.getPSI));
                Text.Anchor = TextAnchor.UpperLeft;
            }, true, false, 1f);
            return new GizmoResult(GizmoState.Clear);
        }
        public static readonly Texture2D o2text = SolidColorMaterials.NewSolidColorTexture(new Color32(0, 109, 202, byte.MaxValue));

        public static readonly Texture2D co2tex = SolidColorMaterials.NewSolidColorTexture(new Color32(138, 0, 202, byte.MaxValue));

        public static readonly Texture2D pressuretex = SolidColorMaterials.NewSolidColorTexture(new Color32(231, 71, 0, byte.MaxValue));

        public static readonly Texture2D toxictex = SolidColorMaterials.NewSolidColorTexture(new Color32(0, 157, 70, byte.MaxValue));

        public static readonly Texture2D batterytex = SolidColorMaterials.NewSolidColorTexture(new Color32(184, 184, 80, byte.MaxValue));

        public static readonly Texture2D nutrienttex = SolidColorMaterials.NewSolidColorTexture(new Color32(70, 150, 78, byte.MaxValue));
    }
}
