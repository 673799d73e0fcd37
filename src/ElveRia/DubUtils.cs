/*
 * Static helpers shared by the mod: pawn rendering with a temporary flag, a wiki gizmo and float
 * menu, a cached lookup of each map's pipe component, float interpolation, a case-aware substring
 * test and mesh drawing for LEDs and pulsing overlays. The pipe lookup shares one static cached
 * component across calls, so repeated calls on the same map skip the dictionary and component
 * search.
 */
using System;
using RenlaLix;
using UnityEngine;
using Verse;

namespace ElveRia
{
    public static class DubUtils
    {
        /// <summary>
        /// Raised only for the duration of RenderPawnWithY, so code that reads it while a pawn is
        /// rendering can tell this call apart from normal rendering.
        /// </summary>
        public static bool AltYPawnRender = false;

        public static void RenderPawnWithY(Pawn p, Vector3 pos, float offset)
        {
            if (p == null)
                return;

            // The flag must be set before the render call and cleared after it; the height offset
            // only changes the local copy of pos.
            DubUtils.AltYPawnRender = true;
            pos.y += offset;
            p.Drawer.renderer.RenderPawnAt(pos, null, true);
            DubUtils.AltYPawnRender = false;
        }

        /// <summary>
        /// Builds a gizmo whose click opens the wiki float menu from WikiLink, drawn at half icon
        /// scale with an empty description.
        /// </summary>
        public static Command_Action Command_Wikilink()
        {
            Command_Action command_alter = new Command_Action()
            {
                action = WikiLink
            };

            command_alter.defaultLabel = "HygieneWiki".Translate();
            command_alter.defaultDesc = "";
            command_alter.icon = TexButton.Info;
            command_alter.iconDrawScale = 0.5f;
            return command_alter;
        }

        public static void WikiLink()
        {
            var floatoptions = new System.Collections.Generic.List<FloatMenuOption>
            {
                new FloatMenuOption("HygieneWikiDesc".Translate(), () =>
                    Application.OpenURL("https://wiki.example/hygiene"),
                    MenuOptionPriority.Default)
            };

            Find.WindowStack.Add(new FloatMenu(floatoptions));
        }

        /// <summary>
        /// Checks the last returned component first, matched by map uniqueID, then the DBHComps
        /// dictionary, then the map's own component list; whichever succeeds becomes the new cache.
        /// </summary>
        public static HygienePipeMapComp PipeNet(this Map map)
        {
            if (HygienePipeMapComp.loccachecomp != null)
            {
                //they are in the same map
                if (HygienePipeMapComp.loccachecomp.map.uniqueID == map.uniqueID)
                    return HygienePipeMapComp.loccachecomp;
            }

            if (HygienePipeMapComp.DBHComps.TryGetValue(map.uniqueID, out HygienePipeMapComp cachedMap))
            {
                HygienePipeMapComp.loccachecomp = cachedMap;
            }
            else
            {
                HygienePipeMapComp.loccachecomp = map.GetComponent<HygienePipeMapComp>();
            }

            return HygienePipeMapComp.loccachecomp;
        }

        static float SMALL_NUMBER = 1e-5f;
        /// <summary>
        /// Moves Current toward Target by the fraction DeltaTime*InterpSpeed, clamped to 0..1. For
        /// example Current 0, Target 10, DeltaTime 0.1, InterpSpeed 5 gives fraction 0.5 and
        /// returns 5. A non-positive speed snaps straight to Target.
        /// </summary>
        public static float FInterpTo(float Current, float Target, float DeltaTime, float InterpSpeed)
        {
            if (InterpSpeed <= 0.0)
                return Target;

            float delta = Target - Current;

            if (Math.Sqrt(delta) < SMALL_NUMBER)
                return Target;

            float moveAlpha = delta * Mathf.Clamp((float)(DeltaTime * InterpSpeed), 0f, 1f);
            return Current + moveAlpha;
        }

        /// <summary>
        /// With a null source the null-propagated index makes the comparison false, so null never
        /// contains anything.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source?.IndexOf(toCheck, comp) >= 0;
        }

        /// <summary>
        /// Same as DrawLED but draws a faded copy of the material at the given alpha.
        /// </summary>
        public static void DrawLEDfade(Vector3 pos, Vector3 s, Quaternion q, Material mat, float alpha)
        {
            Matrix4x4 result = default(Matrix4x4);
            result.SetTRS(pos, q, s);
            Graphics.DrawMesh(MeshPool.plane10, result, FadedMaterialPool.FadedVersionOf(mat, alpha), 0);
        }
        public static void DrawLED(Vector3 pos, Vector3 s, Quaternion q, Material mat)
        {
            Matrix4x4 result = default(Matrix4x4);
            result.SetTRS(pos, q, s);
            Graphics.DrawMesh(MeshPool.plane10, result, mat, 0);
        }
        /// <summary>
        /// Gives each thing its own pulse phase from its ID, or from the cell hash when no thing is
        /// given, so neighbouring overlays do not blink in step.
        /// </summary>
        public static void RenderPulsingOverlay(Thing thing, Material mat, Vector3 drawPos, Mesh mesh, Quaternion rot)
        {
            float num = 0f;
            if (thing == null)
            {
                num = (float)drawPos.ToIntVec3().UniqueHashCode();
            }
            else
            {
                num = (float)thing.thingIDNumber;
            }
            // The sine is mapped from -1..1 to 0..1, then to 0.3..1.0 below: sine -1 gives alpha
            // 0.3, sine 1 gives alpha 1.0, so the overlay never fully disappears.
            float num2 = ((float)Math.Sin((double)((Time.realtimeSinceStartup + 397f * (float)(num % 571f)) * 4f)) + 1f) * 0.5f;
            num2 = 0.3f + num2 * 0.7f;
            Material material = FadedMaterialPool.FadedVersionOf(mat, num2);
            Graphics.DrawMesh(mesh, drawPos, rot, material, 0);
        }
    }
}
