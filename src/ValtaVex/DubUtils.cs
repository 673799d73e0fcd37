/*
 * Gathers extension methods and helpers used across the code base. They cover map-component
 * lookups, EVA-suit checks, cell queries, and several random cell searches that each test a
 * thing's footprint with their own rules. Some of those searches also place the thing. The class
 * also holds easing and interpolation maths and a custom fillable-bar drawer. The helpers share no
 * state, apart from the public static fields at the end.
 */
using System;
using System.Linq;
using System.Reflection;
using Verse;
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse.Sound;
using Verse.Noise;
using ValtaVex;
using Verse.AI;
using Verse.AI.Group;

namespace ValtaVex
{
    public static class DubUtils
    {
        /// <summary>
        /// Compares against the planet stored statically by ScenPart_Planet, so the result depends
        /// on that field having been set for the current game.
        /// </summary>
        public static bool CurrentPlanet(this PlanetDef d)
        {
            return ScenPart_Planet.GamePlanet == d;
        }

        public static bool SuitedUp(this Pawn pawn)
        {
            // Counts any worn apparel whose type is, or derives from, Apparel_EVAsuit.
            return pawn.apparel.WornApparel.OfType<Apparel_EVAsuit>().Any();
        }

        public static bool SuitedUp(this Pawn pawn, out Apparel_EVAsuit suit)
        {
            // FirstOrDefault gives null when no suit is worn, so the returned bool and the out
            // value always agree.
            suit = pawn.apparel.WornApparel.OfType<Apparel_EVAsuit>().FirstOrDefault();
            return suit != null;
        }

        public static Building GetShip(this IntVec3 c, Map map)
        {
            // Returns the first Fleet_ShipBuilding found at the cell, as a Building. Returns null
            // if the cell holds none.
            var thingList = map.thingGrid.ThingsListAt(c);
            for (var i = 0; i < thingList.Count; i++)
                if (thingList[i] is Fleet_ShipBuilding)
                    return (Building)thingList[i];
            return null;
        }

        public static MapComponent_Air AirComp(this Map map)
        {
            // GetComponent returns null if the map has no such component, so callers must handle a
            // missing component.
            return map.GetComponent<MapComponent_Air>();
        }

        public static MapComp_Dust DustComp(this Map map)
        {
            return map.GetComponent<MapComp_Dust>();
        }


        /// <summary>
        /// Picks a random anchor cell x for a footprint of the given size. If nearLocMaxDist is
        /// positive, the search stays within that radius of nearLoc. Otherwise it runs anywhere on
        /// the map at least minDistToEdge from the edge.
        /// </summary>
        public static bool TryFindSpawnRect(IntVec2 size, Map map, out IntVec3 cell, int minDistToEdge = 10, IntVec3 nearLoc = default, int nearLocMaxDist = -1, int margin = 0, bool allowRoofedCells = false,
            bool allowCellsWithItems = false, bool allowCellsWithBuildings = false, bool colonyReachable = true,
            bool avoidColonistsIfExplosive = true, bool alwaysAvoidColonists = false, Predicate<IntVec3> extraValidator = null)
        {
            // The footprint is expanded by margin before testing. For example, a 3x3 size with
            // margin 1 checks a 5x5 block. Every one of those cells must be in bounds, unfogged
            // and standable. Roofs, items and buildings are rejected unless their allow flag is
            // set.
            bool dhh(IntVec3 x)
            {
                var occupiedRect = GenAdj.OccupiedRect(x, Rot4.North, size).ExpandedBy(margin);
                foreach (var intVec in occupiedRect)
                {
                    if (!intVec.InBounds(map) || intVec.Fogged(map) || !intVec.Standable(map))
                        return false;
                    if (!allowRoofedCells && intVec.Roofed(map)) return false;
                    if (!allowCellsWithItems && intVec.GetFirstItem(map) != null) return false;
                    if (!allowCellsWithBuildings && intVec.GetFirstBuilding(map) != null) return false;
                }

                // Whole-rect checks follow the per-cell loop: distance to the edge is skipped when
                // minDistToEdge is 0 or less, colony reachability is tested only from the anchor
                // cell, and extraValidator runs last.
                return (minDistToEdge <= 0 || x.DistanceToEdge(map) >= minDistToEdge) && (!colonyReachable || map.reachability.CanReachColony(x)) && (extraValidator == null || extraValidator(x));
            }

            if (nearLocMaxDist > 0) return CellFinder.TryFindRandomCellNear(nearLoc, map, nearLocMaxDist, dhh, out cell);
            return CellFinderLoose.TryFindRandomNotEdgeCellWith(minDistToEdge, dhh, map, out cell);
        }


        public static bool NullOrEmpty<T>(this IEnumerable<T> data)
        {
            // Any() stops at the first element, so a non-null sequence is enumerated at most one
            // step.
            return data == null || !data.Any();
        }

        public static object GetNewObject(Type t)
        {
            try
            {
                // Calls the public parameterless constructor. If there is none, GetConstructor
                // yields null and the exception is caught. Any exception thrown by the constructor
                // also ends in a null result.
                return t.GetConstructor(new Type[0]).Invoke(new object[0]);
            }
            catch
            {
                return null;
            }
        }

        public static bool ContainsAnyFire(this IntVec3 c, Map map)
        {
            var thingList = map.thingGrid.ThingsListAt(c);
            for (var i = 0; i < thingList.Count; i++)
                if (thingList[i] is Fire)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns true when the cell holds natural rock and false otherwise, including empty
        /// cells.
        /// </summary>
        public static bool IsRock(this IntVec3 c, Map map)
        {
            // The edifice grid is indexed by the flat cell index, and at most one edifice can hold
            // a cell.
            var num = map.cellIndices.CellToIndex(c);
            var building = map.edificeGrid[num];
            if (building != null && building.def.building.isNaturalRock)
                return true;
            return false;
        }

        public static void FiddleDesignation(Map map, Thing t, DesignationDef des)
        {
            // The click sound plays whether the designation ends up added or removed.
            SoundDefOf.FlickSwitch.PlayOneShot(t);
            // Toggles the designation: it is added when absent and removed when present.
            var designation = map.designationManager.DesignationOn(t, des);
            if (designation == null)
                map.designationManager.AddDesignation(new Designation(t, des));
            else
                map.designationManager.RemoveDesignation(designation);
        }

        public static float VerticalSlider(Rect rect, float value, float leftValue, float rightValue, float roundTo = -1f)
        {
            var num = GUI.VerticalSlider(rect, value, leftValue, rightValue);
            // Snaps to the nearest multiple of roundTo. For example, 7.3 with roundTo 5 gives
            // RoundToInt(1.46) = 1, so the result is 5. A roundTo of 0 or less leaves the raw
            // slider value.
            if (roundTo > 0f)
                num = Mathf.RoundToInt(num / roundTo) * roundTo;
            return num;
        }

        public static PawnGenerationRequest StandardAstronaut(this PawnKindDef def, float age, float relation)
        {
            // Builds a request for the player faction with mostly fixed flags. age goes into two
            // consecutive nullable age slots and relation into one float slot, so this positional
            // list must match the game's constructor order exactly.
            return new PawnGenerationRequest(def, Faction.OfPlayer, PawnGenerationContext.NonPlayer, -1, true, false, false,
                false, false, false, 0f, false, true, false, false, false, false, false, false, 0f, 0f, null, relation,
                null, null, null, null, null, new float?(age), new float?(age), null, null, null, null, null, null,
                false, false, false);
        }


        public static float InterpEaseOut(float A, float B, float Alpha, float Exp)
        {
            // Mirrors the power curve at the end. With Alpha 0.5 and Exp 2, t = 1 - 0.25 = 0.75,
            // so the value moves fast at first and slows near B.
            var t = 1f - Mathf.Pow(1f - Alpha, Exp);
            return Mathf.Lerp(A, B, t);
        }
        public static float InterpEaseIn(float A, float B, float Alpha, float Exp)
        {
            // With Alpha 0.5 and Exp 2, t = 0.25, so progress starts slowly and speeds up.
            var t = Mathf.Pow(Alpha, Exp);
            return Mathf.Lerp(A, B, t);
        }

        public static float InterpEaseInOut(float A, float B, float Alpha, float Exp)
        {
            // The first half runs ease-in on Alpha*2, scaled to [0, 0.5]. The second half runs
            // ease-out on Alpha*2-1, scaled to [0.5, 1]. For example, with Exp 2, Alpha 0.25 maps
            // to 0.125 and Alpha 0.75 maps to 0.875, so both halves meet at 0.5.
            return Mathf.Lerp(A, B, Alpha < 0.5f ? InterpEaseIn(0f, 1f, Alpha*2f, Exp)*0.5f : InterpEaseOut(0f, 1f, Alpha*2f - 1f, Exp)*0.5f + 0.5f);
        }

        private static readonly float SMALL_NUMBER = 1e-05f;
        /// <summary>
        /// Moves Current a fraction of the way to Target each call. For example, with Current 0,
        /// Target 10, DeltaTime 0.1 and speed 5, the factor clamps to 0.5 and the result is 5. A
        /// factor of 1 or more lands exactly on Target.
        /// </summary>
        public static float FInterpTo(this float Current, float Target, float DeltaTime, float InterpSpeed)
        {
            if (InterpSpeed <= 0f)
            {
                return Target;
            }

            var num = Target - Current;
            // The square root of the gap is below 1e-5 only when the gap is below 1e-10, so this
            // snaps to Target once the values are practically equal.
            if (Mathf.Sqrt(Mathf.Abs(num)) < SMALL_NUMBER)
            {
                return Target;
            }

            var num2 = num*Mathf.Clamp(DeltaTime*InterpSpeed, 0f, 1f);
            return Current + num2;
        }

        /// <summary>
        /// Searches within radius 7 of celly for an unfogged anchor whose whole rotated footprint
        /// has no edifice, roof, pawn or haulable item, and is standable. Each failed search is
        /// retried with a fresh random pick, for up to about a thousand attempts. The thing is not
        /// placed; only the cell found is returned.
        /// </summary>
        public static IntVec3 FindSafeSpotThingNear(Thing judeLawsHand, IntVec3 celly, Map map)
        {
            var num = 0;
            IntVec3 intVec;
            while (!CellFinder.TryFindRandomCellNear(celly, map, 7, delegate (IntVec3 c)
            {
                if (c.Fogged(map))
                {
                    return false;
                }

                foreach (var c2 in from x in c.CellsOccupiedBy(Rot4.North, judeLawsHand.RotatedSize)
                         select x)
                {
                    if (c2.GetEdifice(map) != null)
                    {
                        return false;
                    }

                    if (!c2.Standable(map))
                    {
                        return false;
                    }

                    if (map.roofGrid.Roofed(c2))
                    {
                        return false;
                    }

                    if (c2.GetFirstPawn(map) != null)
                    {
                        return false;
                    }

                    if (c2.GetFirstHaulable(map) != null)
                    {
                        return false;
                    }
                }

                return true;
            }, out intVec) && num < 1000)
            {
                num++;
            }

            return intVec;
        }


        /// <summary>
        /// Uses looser rules than FindSafeSpotThingNear: radius 6, with no edifice or haulable
        /// check. The thing is placed with Direct mode only when the returned cell is valid.
        /// </summary>
        public static IntVec3 safeSpawnThingNear(Thing judeLawsHand, IntVec3 celly, Map map)
        {
            var num = 0;
            IntVec3 intVec;
            while (!CellFinder.TryFindRandomCellNear(celly, map, 6, delegate (IntVec3 c)
            {
                if (c.Fogged(map))
                {
                    return false;
                }

                foreach (var c2 in c.CellsOccupiedBy(Rot4.North, judeLawsHand.RotatedSize))
                {
                    if (!c2.Standable(map))
                    {
                        return false;
                    }

                    if (map.roofGrid.Roofed(c2))
                    {
                        return false;
                    }

                    if (c2.GetFirstPawn(map) != null)
                    {
                        return false;
                    }
                }

                return true;
            }, out intVec) && num < 1000)
            {
                num++;
            }

            if (intVec.IsValid) GenPlace.TryPlaceThing(judeLawsHand, intVec, map, ThingPlaceMode.Direct);
            return intVec;
        }

        /// <summary>
        /// Searches the whole map at least 6 cells from the edge. The anchor must also be reachable
        /// from the colony. Placement again happens only for a valid cell.
        /// </summary>
        public static IntVec3 safeSpawnThingAnywhere(Thing judeLawsHand, Map map)
        {
            var num = 0;
            IntVec3 intVec;
            while (!CellFinderLoose.TryFindRandomNotEdgeCellWith(6, delegate (IntVec3 c)
            {
                if (c.Fogged(map))
                {
                    return false;
                }

                foreach (var c2 in c.CellsOccupiedBy(Rot4.North, judeLawsHand.RotatedSize))
                {
                    if (!c2.Standable(map))
                    {
                        return false;
                    }

                    if (map.roofGrid.Roofed(c2))
                    {
                        return false;
                    }

                    if (c2.GetFirstPawn(map) != null)
                    {
                        return false;
                    }
                }

                return map.reachability.CanReachColony(c);
            }, map, out intVec) && num < 1000)
            {
                num++;
            }

            if (intVec.IsValid) GenPlace.TryPlaceThing(judeLawsHand, intVec, map, ThingPlaceMode.Direct);
            return intVec;
        }

        /// <summary>
        /// Makes a single attempt with no retry loop. The footprint comes from the def's unrotated
        /// size. Thin roofs are allowed but thick roofs are not. Every cell must support the def's
        /// terrain affordance.
        /// </summary>
        public static bool TryFindShipDropCell(Thing judeLawsHand, IntVec3 nearLoc, Map map, int maxDist,
            out IntVec3 pos)
        {
            var chunkDef = judeLawsHand.def;
            return CellFinder.TryFindRandomCellNear(nearLoc, map, maxDist, delegate (IntVec3 x)
            {
                var rect = GenAdj.OccupiedRect(x, Rot4.North, chunkDef.size);
                foreach (var c in rect)
                {
                    if (!c.InBounds(map) || c.Fogged(map) || !c.Standable(map) ||
                        (c.Roofed(map) && c.GetRoof(map).isThickRoof))
                    {
                        return false;
                    }

                    if (!c.SupportsStructureType(map, chunkDef.terrainAffordanceNeeded))
                    {
                        return false;
                    }

                    var thingList = c.GetThingList(map);
                    for (var i = 0; i < thingList.Count; i++)
                    {
                        var thing = thingList[i];
                        // Plants are ignored because spawning may clear them. Any other thing that
                        // spawning would wipe rules out the cell.
                        if (thing.def.category != ThingCategory.Plant &&
                            GenSpawn.SpawningWipes(chunkDef, thing.def))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }, out pos);
        }

        public static IntVec3 safeSpawnThingEdge(Thing judeLawsHand, Map map)
        {
            var num = 0;
            IntVec3 intVec;
            // RandomEdgeCell is evaluated again on each loop pass, so every retry centres its
            // radius-10 search on a new edge cell.
            while (!CellFinder.TryFindRandomCellNear(CellFinder.RandomEdgeCell(map), map, 10, delegate (IntVec3 c)
            {
                if (c.Fogged(map))
                {
                    return false;
                }

                foreach (var c2 in c.CellsOccupiedBy(Rot4.North, judeLawsHand.RotatedSize))
                {
                    if (!c2.Standable(map))
                    {
                        return false;
                    }

                    if (map.roofGrid.Roofed(c2))
                    {
                        return false;
                    }

                    if (c2.GetFirstPawn(map) != null)
                    {
                        return false;
                    }
                }

                return map.reachability.CanReachColony(c);
            }, out intVec) && num < 1000)
            {
                num++;
            }

            if (intVec.IsValid) GenPlace.TryPlaceThing(judeLawsHand, intVec, map, ThingPlaceMode.Direct);
            return intVec;
        }
        /// <summary>
        /// Draws a bar as two planes: a background sized to size plus margin, then, above a fill of
        /// 0.001, a filled plane on top. The fill's length is size.x times fillPercent.
        /// </summary>
        public static void DrawMask(GenDraw.FillableBarRequest r)
        {
            Vector2 a = r.preRotationOffset.RotatedBy(r.rotation.AsAngle);
            r.center += new Vector3(a.x, 0f, a.y);
            // Folding South onto North and West onto East leaves only two orientations. The fill
            // therefore grows from the same side whichever way the bar faces.
            if (r.rotation == Rot4.South)
            {
                r.rotation = Rot4.North;
            }
            if (r.rotation == Rot4.West)
            {
                r.rotation = Rot4.East;
            }
            Vector3 s = new Vector3(r.size.x + r.margin, 1f, r.size.y + r.margin);
            Matrix4x4 matrix = default(Matrix4x4);
            matrix.SetTRS(r.center, r.rotation.AsQuat, s);
            Graphics.DrawMesh(MeshPool.plane10, matrix, r.unfilledMat, 0);
            if (r.fillPercent > 0.001f)
            {
                s = new Vector3(r.size.x * r.fillPercent, 1f, r.size.y);
                matrix = default(Matrix4x4);
                // The small upward offset draws the filled plane just above the background so the
                // two do not flicker against each other.
                Vector3 pos = r.center + Vector3.up * 0.01f;
                if (!r.rotation.IsHorizontal)
                {
                    // Shifts the fill so it sits flush with one end of the bar. For example, with
                    // size.x 1 and fill 0.4, the centre moves by 0.5 - 0.2 = 0.3.
                    pos.x += r.size.x * 0.5f;
                    pos.x -= 0.5f * r.size.x * r.fillPercent;
                }
                else
                {
                    pos.z += r.size.x * 0.5f;
                    pos.z -= 0.5f * r.size.x * r.fillPercent;
                }
                matrix.SetTRS(pos, r.rotation.AsQuat, s);
                Graphics.DrawMesh(MeshPool.plane10, matrix, r.filledMat, 0);
            }
        }

        /// <summary>
        /// These are public mutable statics shared by all callers; no method in this class reads
        /// them.
        /// </summary>
        public static int fast = 60, slow = 250;
        public static float solsTilArrival;
    }
}
