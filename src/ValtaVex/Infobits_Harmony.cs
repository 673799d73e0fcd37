/*
 * Rendering and inspect-pane patches. A pawn in an EVA suit gets a helmet drawn in place of its
 * hair. When such a pawn faces north, its head draws lower in the layer order. For a selected
 * pawn, the inspect pane is rebuilt: a top row with a time assignment selector and the pawn's
 * timetable, then the health, mood, timetable and area widgets, then the inspect string. Any other
 * selection gets the original pane.
 */
using HarmonyLib;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace ValtaVex
{
    /// <summary>
    /// The empty static constructor runs at startup, as StaticConstructorOnStartup requires, and
    /// does nothing.
    /// </summary>
    [StaticConstructorOnStartup]
    class Harmony_UI
    {
        static Harmony_UI()
        {
        }
    }

    [HarmonyPatch(typeof(PawnRenderer))]
    [HarmonyPatch("DrawHeadHair")]
    public static class Harmony_DrawHeadHair
    {
        public static bool Prefix(PawnRenderer __instance, Vector3 rootLoc, Vector3 headOffset, float angle, Rot4 bodyFacing, Rot4 headFacing, RotDrawMode bodyDrawType, PawnRenderFlags flags)
        {
            Apparel_EVAsuit item;
            // Invisible pawns and pawns without a suit fall through to the original hair drawing.
            // Otherwise the helmet replaces the hair and the original is skipped.
            if (!flags.FlagSet(PawnRenderFlags.Invisible) && __instance.pawn.SuitedUp(out item))
            {
                Quaternion quat = Quaternion.AngleAxis(angle, Vector3.up);
                Vector3 b = quat * __instance.BaseHeadOffsetAt(headFacing);
                Vector3 a = rootLoc + b;
                // Raising y by 0.03125 puts the helmet above the head in draw altitude.
                a.y += 0.03125f;
                Mesh mesh = MeshPool.humanlikeHairSetAverage.MeshAt(headFacing);
                Material mat = GraphicsCache.helmet.MatAt(headFacing);
                // The flasher can swap in its damage material, so hits still flash on the helmet.
                mat = __instance.graphics.flasher.GetDamagedMat(mat);
                GenDraw.DrawMeshNowOrLater(mesh, a, quat, mat, flags.FlagSet(PawnRenderFlags.DrawNow));
                return false;
            }

            return true;
        }
    }
    // RimWorld.PawnRenderer

    [HarmonyPatch(typeof(PawnRenderer))]
    [HarmonyPatch("BaseHeadOffsetAt")]
    public static class Harmony_BaseHeadOffsetAt
    {
        /// <summary>
        /// Tweakable between 0 and -0.05. It is added to the head offset's y when a suited pawn
        /// faces north, which lowers the head in draw order.
        /// </summary>
        [TweakValue("MARS", 0f, -0.05f)]
        public static float BaseHeadOffsetAt = -0.02784375f;

        public static void Postfix(PawnRenderer __instance, ref Rot4 rotation, ref Vector3 __result)
        {
            if(__instance.pawn.SuitedUp() && rotation == Rot4.North)
            {
                __result.y += BaseHeadOffsetAt;
            }
        }
    }


    [HarmonyPatch]
    static class H_InspectPaneFiller
    {
        // RimWorld.InspectPaneFiller
        static MethodBase TargetMethod()
        {
            return AccessTools.Method(typeof(RimWorld.InspectPaneFiller), "DoPaneContentsFor", null, null);
        }
        /// <summary>
        /// A single timetable column worker, shared by every pane draw, renders the pawn's schedule
        /// cell and header.
        /// </summary>
        static PawnColumnWorker_Timetable farce = new PawnColumnWorker_Timetable();

        // Verse.TimetableUIUtility
        static void DrawTimeAssignmentSelectorFor(Rect rect, RimWorld.TimeAssignmentDef ta)
        {
            // Draws the assignment swatch and label. Clicking opens a menu of every time
            // assignment, and picking one sets the global selected assignment.
            rect = rect.ContractedBy(2f);
            GUI.DrawTexture(rect, ta.ColorTexture);
            if (Widgets.ButtonInvisible(rect))
            {
                List<FloatMenuOption> list = new List<FloatMenuOption>();
                using (List<RimWorld.TimeAssignmentDef>.Enumerator enumerator = DefDatabase<RimWorld.TimeAssignmentDef>.AllDefsListForReading.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        RimWorld.TimeAssignmentDef def = enumerator.Current;
                        list.Add(new FloatMenuOption(def.LabelCap, delegate ()
                        {
                            RimWorld.TimeAssignmentSelector.selectedAssignment = def;
                        }, MenuOptionPriority.Default, null, null, 0f, null, null));
                    }
                }
                Find.WindowStack.Add(new FloatMenu(list));
            }
            GUI.color = Color.white;

            if (Mouse.IsOver(rect))
            {
                Widgets.DrawHighlight(rect);
            }
            Text.Font = GameFont.Tiny;
            Text.Anchor = TextAnchor.MiddleCenter;
            GUI.color = Color.white;
            Widgets.Label(rect, ta.LabelCap);
            // The anchor goes back to upper left so later labels are not centered.
            Text.Anchor = TextAnchor.UpperLeft;
            UIHighlighter.HighlightOpportunity(rect, ta.cachedHighlightNotSelectedTag);
        }

        static bool Prefix(ISelectable sel, Rect rect)
        {
            var pawn = sel as Pawn;

            if(pawn != null)
            {
                try
                {
                    GUI.BeginGroup(rect);
                    var num = 0f;
                    // The selector takes the first 60 pixels of the 20-pixel top row and the
                    // timetable takes the rest. The widget row then starts at y 23, and the
                    // inspect string starts at 41.
                    var controlRect = rect.AtZero().TopPartPixels(20f);
                    DrawTimeAssignmentSelectorFor(controlRect.LeftPartPixels(60), RimWorld.TimeAssignmentSelector.selectedAssignment);
                    controlRect.x += 60;
                    controlRect.width -= 60;
                    farce.DoCell(controlRect, pawn, null);
                    // The column header appears over the top 15 pixels only while the mouse is
                    // over the row.
                    if (Mouse.IsOver(controlRect))
                        farce.DoHeader(controlRect.TopPartPixels(15), null);

                    num += 20;
                    num += 3f;

                    var ses = new WidgetRow(0f, num, UIDirection.RightThenUp, 99999f, 4f);
                    RimWorld.InspectPaneFiller.DrawHealth(ses, pawn);
                    if (pawn != null)
                    {
                        RimWorld.InspectPaneFiller.DrawMood(ses, pawn);
                        if (pawn.timetable != null)
                        {
                            RimWorld.InspectPaneFiller.DrawTimetableSetting(ses, pawn);
                        }
                        RimWorld.InspectPaneFiller.DrawAreaAllowed(ses, pawn);
                    }
                    num += 18f;
                    var rect2 = rect.AtZero();
                    rect2.yMin = num;
                    RimWorld.InspectPaneFiller.DrawInspectStringFor(sel, rect2);
                }
                catch (Exception ex)
                {
                    // Errors are logged once under a fixed key. The EndGroup in finally keeps the
                    // GUI group balanced, and the original is skipped either way.
                    Log.ErrorOnce(string.Concat(new object[]
                    {
                        "Error in DoPaneContentsFor ",
                        Find.Selector.FirstSelectedObject,
                        ": ",
                        ex.ToString()
                    }), 754672);
                }
                finally
                {
                    GUI.EndGroup();
                }
                return false;
            }

            return true;
        }
    }
}
