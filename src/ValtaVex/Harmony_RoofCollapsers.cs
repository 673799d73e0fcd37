/*
 * Harmony patches tied to a per-map dust grid and to map rendering. Finishing a terrain frame,
 * spawning a building that cannot share a cell with snow, and any cell an explosion reaches all
 * set the dust there to zero. Explosions also spawn smoke that shrinks with distance. Footprints
 * appear on terrain that takes them or on cells with enough dust. While the onboard camera is
 * active, every map section is drawn, because the visible-sections patch widens its result to the
 * whole map. The gameplay tip window and water splash flecks are suppressed.
 */
using HarmonyLib;
using RimWorld;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    [HarmonyPatch]
    public static class H_JobDriver_ConstructFinishFrame
    {
        /// <summary>
        /// Set by TargetMethod, which Harmony runs before patching, so Prefix can read the owning
        /// driver from the closure object.
        /// </summary>
        private static FieldInfo FI;

        private static MethodBase TargetMethod()
        {
            // The method and the field are found by name strings, so both lookups depend on those
            // names matching the game's types.
            var td = AccessTools.Method("RimWorld.JobDriver_ConstructFinishFrame+<>c__DisplayClass4_0:<MakeNewToils>b__1");
            foreach (var item in AccessTools.TypeByName("RimWorld.JobDriver_ConstructFinishFrame+<>c__DisplayClass4_0").GetFields())
            {
                if (item.Name.Contains("4__this"))
                    FI = item;
            }
            return td;
        }

        public static void Prefix(object __instance)
        {
            var driver = (JobDriver_ConstructFinishFrame)FI.GetValue(__instance);
            // Only terrain builds, such as floors, clear the dust under the finished frame.
            if (driver.Frame.def.entityDefToBuild is TerrainDef)
            {
                DubUtils.DustComp(driver.Map).DustGrid.SetAt(driver.Frame.Position, 0f, true, true, Verse.MapMeshFlag.Snow);
            }
        }
    }

    [HarmonyPatch(typeof(Building))]
    [HarmonyPatch("SpawnSetup")]
    public static class H_SpawnSetup
    {
        public static void Postfix(Building __instance)
        {
            var occupiedRect = __instance.OccupiedRect();
            // Every cell of the building's rect is visited at y 0. Meshes and glow are marked
            // dirty for all of them, but dust is cleared only when the def cannot coexist with
            // snow.
            for (var z = occupiedRect.minZ; z <= occupiedRect.maxZ; z++)
            {
                for (var x4 = occupiedRect.minX; x4 <= occupiedRect.maxX; x4++)
                {
                    var bIV = new IntVec3(x4, 0, z);
                    __instance.Map.mapDrawer.MapMeshDirty(bIV, MapMeshFlag.Buildings);
                    __instance.Map.glowGrid.MarkGlowGridDirty(bIV);
                    if (!SnowGrid.CanCoexistWithSnow(__instance.def))
                    {
                        DubUtils.DustComp(__instance.Map).DustGrid.SetAt(bIV, 0f, true, true, Verse.MapMeshFlag.Snow);
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(GameplayTipWindow))]
    [HarmonyPatch("DrawWindow")]
    public static class H_GameplayTipWindow
    {
        public static bool Prefix()
        {
            // Returning false skips drawing the tip window entirely.
            return false;
        }
    }

    [HarmonyPatch(typeof(FleckMaker))]
    [HarmonyPatch("WaterSplash")]
    public static class H_WaterSplash
    {
        public static bool Prefix()
        {
            // Returning false means no water splash fleck is made.
            return false;
        }
    }

    [HarmonyPatch(typeof(Explosion))]
    [HarmonyPatch("AffectCell")]
    public static class H_ExplosionAffectCell
    {
        public static void Postfix(Explosion __instance, IntVec3 c)
        {
            if (c.InBounds(__instance.Map))
            {
                var radius = __instance.radius;
                // Maps distance from 0 to the radius onto 1 down to 0.1. With radius 5, a cell 2.5
                // away gives 0.55, so the smoke scale falls between 0.825 and 1.375.
                float newSpeed = GenMath.LerpDouble(0f, radius, 1f, 0.1f, __instance.Position.DistanceTo(c));
                var FCD = FleckMaker.GetDataStatic(c.ToVector3Shifted() + Gen.RandomHorizontalVector(0.4f), __instance.Map, FleckDefOf.Smoke, Rand.Range(1.5f, 2.5f) * newSpeed);
                {
                    FCD.rotationRate = Rand.Range(-30f, 30f);
                    FCD.velocityAngle = Rand.Range(30f, 40f);
                    FCD.velocitySpeed = Rand.Range(0.5f, 0.7f);
                }
                __instance.Map.flecks.CreateFleck(FCD);
                DubUtils.DustComp(__instance.Map).DustGrid.SetAt(c, 0f, true, true, Verse.MapMeshFlag.Snow);
            }
        }
    }

    // RimWorld.PawnFootprintMaker
    [HarmonyPatch(typeof(PawnFootprintMaker))]
    [HarmonyPatch("TryPlaceFootprint")]
    public static class H_TryPlaceFootprint
    {
        public static bool Prefix(PawnFootprintMaker __instance)
        {
            Vector3 drawPos = __instance.pawn.Drawer.DrawPos;
            Vector3 dir = (drawPos - __instance.lastFootprintPlacePos).normalized;
            float rot = dir.AngleFlat();
            float num = (__instance.lastFootprintRight ? 90 : -90);
            // Footprints alternate 90 degrees left and right of the direction of travel. They are
            // offset by 0.17 scaled by the square root of body size: size 1 gives 0.17, and size 4
            // gives 0.34.
            Vector3 b = dir.RotatedBy(num) * 0.17f * Mathf.Sqrt(__instance.pawn.BodySize);
            Vector3 loc = drawPos + PawnFootprintMaker.FootprintOffset + b;
            IntVec3 c = loc.ToIntVec3();
            if (c.InBounds(__instance.pawn.Map))
            {
                TerrainDef terrain = c.GetTerrain(__instance.pawn.Map);
                if (terrain != null && __instance.pawn.RaceProps.makesFootprints)
                {
                    // Dust above 0.2 lets footprints appear even on terrain that does not take
                    // them.
                    if (terrain.takeFootprints || DubUtils.DustComp(__instance.pawn.Map).DustGrid.ValueAt(c) > 0.2f)
                    {
                        FleckMaker.PlaceFootprint(loc, __instance.pawn.Map, rot);
                    }
                }
            }
            // Position and side update even when nothing was placed, so the direction and the
            // left-right alternation stay correct for the next step.
            __instance.lastFootprintPlacePos = drawPos;
            __instance.lastFootprintRight = !__instance.lastFootprintRight;

            return false;
        }
    }

    //  RimWorld.MapDrawer

    [HarmonyPatch(typeof(MapDrawer))]
    [HarmonyPatch("DrawMapMesh")]
    public static class H_MapDrawerDrawMapMesh
    {
        public static bool Prefix(MapDrawer __instance)
        {
            if (OnboardCam.ViewingOnboard)
            {
                var var = Find.CameraDriver.CurrentViewRect;
                var.minX = var.minX - 17;
                var.minZ = var.minZ - 17;
                // While onboard, VisibleSections goes through the patch below, so every section of
                // the map is drawn.
                foreach (IntVec3 var2 in __instance.VisibleSections)
                {
                    __instance.sections[var2.x, var2.z].DrawSection(false);
                }
                return false;
            }

            return true;
        }
    }

    [HarmonyPatch(typeof(MapDrawer))]
    [HarmonyPatch("VisibleSections", MethodType.Getter)]
    public static class H_MapDrawerVisibleSections
    {
        public static bool Prefix(MapDrawer __instance, ref CellRect __result)
        {
            if (OnboardCam.ViewingOnboard)
            {
                __result = CellRect.WholeMap(__instance.map);
                IntVec2 intVec = __instance.SectionCoordsAt(__result.BottomLeft);
                IntVec2 intVec2 = __instance.SectionCoordsAt(__result.TopRight);
                // If the top-right section lies below or left of the bottom-left one, the range is
                // empty and CellRect.Empty is returned.
                if (intVec2.x < intVec.x || intVec2.z < intVec.z)
                {
                    __result = CellRect.Empty;
                    return false;
                }
                __result = CellRect.FromLimits(intVec.x, intVec.z, intVec2.x, intVec2.z);
                return false;
            }
            return true;
        }
    }
}
