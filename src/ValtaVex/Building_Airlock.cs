/*
 * Airlock door that tracks every other airlock bordering the rooms on its two sides and derives a
 * Safe, Changing or Unsafe status from which of them are open. Tick rebuilds that list and the
 * status each tick and counts how long the status stays Changing in TicksAmber. The Harmony
 * patches, BlocksPawn and PawnCanOpen read that state to stop a second door opening while a linked
 * one is open, and to keep undrafted pawns out after a long wait. Draw uses the status to pick the
 * indicator light and, when facing east, slides two panel textures by shifting their UV offsets.
 */
using HarmonyLib;
using RimWorld;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using UnityEngine;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class Building_Airlock : Building_Door
    {
        /// <summary>
        /// Safe means no linked airlock is open, Changing means a linked one is open but this one
        /// is shut, and Unsafe means this door itself is open.
        /// </summary>
        public enum AirlockStatus
        {
            Safe,
            Changing,
            Unsafe,
        }

        public static readonly Graphic Airlock_Upper_Chin = GraphicDatabase.Get<Graphic_Single>("Things/Building/Airlock_Upper_Chin", ShaderDatabase.DefaultShader, new Vector2(1f, 3f), Color.white);
        public static readonly Graphic DoorUpper = GraphicDatabase.Get<Graphic_Single>("Things/Building/Airlock_Upper", ShaderDatabase.DefaultShader, new Vector2(1f, 3f), Color.white);
        public static readonly Graphic DoorLower = GraphicDatabase.Get<Graphic_Single>("Things/Building/Airlock_Lower", ShaderDatabase.DefaultShader, new Vector2(1f, 3f), Color.white);
        public static readonly Graphic DoorInsert = GraphicDatabase.Get<Graphic_Single>("Things/Building/DoorInsert", ShaderDatabase.DefaultShader, new Vector2(3f, 3f), Color.white);
        public static readonly Graphic DoorInsert_north = GraphicDatabase.Get<Graphic_Single>("Things/Building/DoorInsert_north", ShaderDatabase.DefaultShader, new Vector2(3f, 3f), Color.white);
        public static readonly Graphic DoorInsertFX_Red = GraphicDatabase.Get<Graphic_Single>("Things/Building/DoorInsert_FX_Red", ShaderDatabase.MoteGlow, new Vector2(3f, 3f), Color.white);
        public static readonly Graphic DoorInsertFX_Green = GraphicDatabase.Get<Graphic_Single>("Things/Building/DoorInsert_FX", ShaderDatabase.MoteGlow, new Vector2(3f, 3f), Color.green);
        public static readonly Graphic DoorInsertFX_Amber = GraphicDatabase.Get<Graphic_Single>("Things/Building/DoorInsert_FX_Amber", ShaderDatabase.MoteGlow, new Vector2(3f, 3f), Color.white);
        public static readonly Graphic DoorInsertFX_Blue = GraphicDatabase.Get<Graphic_Single>("Things/Building/DoorInsert_FX_Blue", ShaderDatabase.MoteGlow, new Vector2(3f, 3f), Color.white);
        /// <summary>
        /// Tinted copy of DoorInsert, rebuilt in Notify_ColorChanged; Draw treats null as a sign
        /// that the materials are not yet built.
        /// </summary>
        public Graphic DoorInsertCached;
        public Material UpperMat;
        public Material LowerMat;
        /// <summary>
        /// Consecutive ticks spent in Changing; any other status resets it to 0 in Tick.
        /// </summary>
        public int TicksAmber;

        /// <summary>
        /// Vertical texture offsets for the sliding panels, blended by Draw; the upper panel moves
        /// down from 1.5 to 1.3 as it opens and the lower panel moves up from 1.0 to 1.2.
        /// </summary>
        private float UpperClosedUV = 1.5f;
        private float UpperOpenUV = 1.3f;
        private float LowerClosedUV = 1.0f;
        private float LowerOpenUV = 1.2f;

        public AirlockStatus airlockStatus = AirlockStatus.Safe;

        /// <summary>
        /// Set by Tick when either side cell uses outdoor temperature.
        /// </summary>
        public bool IsOutsideAirlock = false;
        /// <summary>
        /// Airlocks found in or next to the rooms on both sides, cleared and refilled every Tick.
        /// </summary>
        public List<Building_Airlock> airlocks = new List<Building_Airlock>();

        [HarmonyPatch(typeof(Building_Door))]
        [HarmonyPatch(nameof(Building_Door.TicksToOpenNow), MethodType.Getter)]
        internal static class Harmony_TicksToOpenNow
        {
            /// <summary>
            /// Only airlock instances are changed, so plain doors keep their vanilla timing; a
            /// powered airlock takes 40 ticks to open and an unpowered one takes 120.
            /// </summary>
            public static void Postfix(Building_Door __instance, ref int __result)
            {
                Building_Airlock building_Airlock = __instance as Building_Airlock;
                if (building_Airlock != null)
                {
                    if (building_Airlock.DoorPowerOn)
                    {
                        __result = 40;
                    }
                    else
                    {
                        __result = 120;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Building_Door))]
        [HarmonyPatch("SlowsPawns", MethodType.Getter)]
        internal static class Harmony_SlowsPawns
        {
            public static void Postfix(Building_Door __instance, ref bool __result)
            {
                // The patch can only turn false into true, so a door the base getter already
                // treats as slowing is left unchanged.
                if (!__result)
                {
                    Building_Airlock building_Airlock = __instance as Building_Airlock;
                    // An airlock counts as slowing pawns while any linked airlock is open and it
                    // has waited fewer than 1000 ticks in that state.
                    if (building_Airlock != null && building_Airlock.TicksAmber < 1000 && building_Airlock.airlocks.Any((Building_Airlock x) => x.Open))
                    {
                        __result = true;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Building_Door))]
        [HarmonyPatch(nameof(Building_Door.StartManualOpenBy))]
        internal static class Harmony_StartManualOpenBy
        {
            /// <summary>
            /// Returning false skips the base method, so a manual open is refused under the same
            /// condition that SlowsPawns uses.
            /// </summary>
            public static bool Prefix(Building_Door __instance)
            {
                Building_Airlock building_Airlock = __instance as Building_Airlock;
                if (building_Airlock != null && building_Airlock.TicksAmber < 1000 && building_Airlock.airlocks.Any((Building_Airlock x) => x.Open))
                {
                    return false;
                }
                return true;
            }
        }

        public override bool BlocksPawn(Pawn p)
        {
            // After more than 1000 Changing ticks (about 16.7 seconds at 60 ticks per second),
            // undrafted pawns are treated as blocked; drafted pawns fall through to the base
            // check.
            if (TicksAmber > 1000 && !p.Drafted)
            {
                return true;
            }
            return base.BlocksPawn(p);
        }

        public bool SafeForPawn(Pawn pawn)
        {
            // A pawn passes if SuitedUp is true for it; otherwise the air must pass safeAir in
            // both the cell behind and the cell in front of the door.
            if (pawn.SuitedUp())
            {
                return true;
            }
            IntVec3 a = base.Position - base.Rotation.FacingCell;
            IntVec3 b = base.Position + base.Rotation.FacingCell;
            MapComponent_Air mapComponent_Air = base.Map.AirComp();
            if (mapComponent_Air.safeAir(a) && mapComponent_Air.safeAir(b))
            {
                return true;
            }
            return false;
        }

        public override bool PawnCanOpen(Pawn p)
        {
            // Before the vanilla permission checks, the airlock adds two refusals: the long
            // Changing wait for undrafted pawns and unsafe air on either side.
            if (TicksAmber > 1000 && !p.Drafted)
            {
                return false;
            }
            if (!SafeForPawn(p))
            {
                return false;
            }
            Lord lord = p.GetLord();
            // The remaining checks follow the lord, wild man and faction rules: faction
            // MachinesLike decides only for an owned door and a pawn that is not released, not
            // allowed by its lord and not a wild man who has never reached the outside; every
            // other case returns true.
            if (lord == null || lord.LordJob == null || !lord.LordJob.CanOpenAnyDoor(p))
            {
                if (!p.IsWildMan() || p.mindState.WildManEverReachedOutside)
                {
                    if (base.Faction != null)
                    {
                        if (p.guest == null || !p.guest.Released)
                        {
                            return base.Faction.MachinesLike(p);
                        }
                    }
                }
            }
            return true;
        }

        public override void Tick()
        {
            base.Tick();
            Map map = base.Map;
            // c and c2 are the cells directly behind and in front of the door along its facing.
            IntVec3 c = base.Position - base.Rotation.FacingCell;
            IntVec3 c2 = base.Position + base.Rotation.FacingCell;
            airlocks.Clear();
            IsOutsideAirlock = false;
            // A side that uses outdoor temperature has no enclosed room to link with, so it only
            // marks the door as an outside airlock.
            if (!c.UsesOutdoorTemperature(map))
            {
                airlocks.AddRange(c.GetRoom(map).ContainedAndAdjacentThings.OfType<Building_Airlock>());
            }
            else
            {
                IsOutsideAirlock = true;
            }
            if (!c2.UsesOutdoorTemperature(map))
            {
                airlocks.AddRange(c2.GetRoom(map).ContainedAndAdjacentThings.OfType<Building_Airlock>());
            }
            else
            {
                IsOutsideAirlock = true;
            }
            bool flag = Enumerable.Any(airlocks, (Building_Airlock x) => x.Open);
            // The checks run in rising severity, so each later assignment overrides the earlier
            // one: if this door is open, the status is Unsafe even when linked doors are also
            // open.
            airlockStatus = AirlockStatus.Safe;
            if (flag)
            {
                airlockStatus = AirlockStatus.Changing;
            }
            if (base.Open)
            {
                airlockStatus = AirlockStatus.Unsafe;
            }
            if (airlockStatus == AirlockStatus.Changing)
            {
                TicksAmber++;
            }
            else
            {
                TicksAmber = 0;
            }
        }

        public override void DrawExtraSelectionOverlays()
        {
            base.DrawExtraSelectionOverlays();
            // Draws a yellow line from this door to each linked airlock while it is selected.
            if (!DubUtils.NullOrEmpty(airlocks))
            {
                foreach (Building_Airlock item in airlocks)
                {
                    GenDraw.DrawLineBetween(this.TrueCenter() + Vector3.up, item.TrueCenter() + Vector3.up, SimpleColor.Yellow, 0.2f);
                }
            }
        }

        public override void Notify_ColorChanged()
        {
            base.Notify_ColorChanged();
            // The panel materials are copied once with new Material so that setting their colour
            // and texture scale changes this door only, not the shared DoorUpper and DoorLower
            // materials.
            DoorInsertCached = DoorInsert.GetColoredVersion(ShaderDatabase.DefaultShader, this.DrawColor, this.DrawColorTwo);
            if (UpperMat == null)
            {
                UpperMat = new Material(DoorUpper.MatSingle);
            }
            if (LowerMat == null)
            {
                LowerMat = new Material(DoorLower.MatSingle);
            }
            LowerMat.color = this.DrawColor;
            // A vertical scale of 0.5 shows half the texture height, so the offsets set in
            // DrawDoor slide that window to animate the panel.
            LowerMat.SetTextureScale("_MainTex", new Vector2(1.0f, 0.5f));

            UpperMat.color = this.DrawColor;
            UpperMat.SetTextureScale("_MainTex", new Vector2(1.0f, 0.5f));
        }

        public void DrawDoor(Vector3 pos, Vector3 size, Material mat, float x, float y)
        {
            // The offset is written onto the shared per-door material just before the mesh is
            // queued, so each call must pass its own offset.
            mat.SetTextureOffset("_MainTex", new Vector2(x, y));
            Matrix4x4 matrix = default(Matrix4x4);
            matrix.SetTRS(pos + Vector3.up, Quaternion.identity, size);
            Graphics.DrawMesh(MeshPool.plane10, matrix, mat, 0);
        }

        public override void Draw()
        {
            // The rotation is recomputed each frame from DoorRotationAt before anything else reads
            // it.
            base.Rotation = DoorRotationAt(base.Position, base.Map);
            if (DoorInsertCached == null)
            {
                // Builds the tinted insert and both panel materials on the first draw.
                Notify_ColorChanged();
            }
            // Only the east-facing door gets the custom sliding panels; other rotations use the
            // base door drawing plus the north insert.
            if (base.Rotation == Rot4.East)
            {
                if (UpperMat == null)
                {
                    UpperMat = new Material(DoorUpper.MatSingle);
                    Notify_ColorChanged();
                }
                if (LowerMat == null)
                {
                    LowerMat = new Material(DoorLower.MatSingle);
                    Notify_ColorChanged();
                }
                // The open fraction reaches 1 after 60 ticks; for example, at ticksSinceOpen 30
                // the value is 0.5, giving an upper offset of 1.4 and a lower offset of 1.1.
                float value = Mathf.Clamp01((float)ticksSinceOpen / 60f);
                float uvy = Mathf.Lerp(UpperClosedUV, UpperOpenUV, value);
                float uvy2 = Mathf.Lerp(LowerClosedUV, LowerOpenUV, value);
                // The rising y offsets from 0.5 to 0.54 stack the insert, upper panel, lower panel
                // and chin in that order, each above the last.
                DoorInsertCached.Draw(this.DrawPos + new Vector3(0, 0.5f, 0), default(Rot4), this);
                DrawDoor(this.DrawPos + new Vector3(0, 0.52f, 0.1f), new Vector3(1f, 1f, 1.5f), UpperMat, 0, uvy);
                DrawDoor(this.DrawPos + new Vector3(0, 0.53f, 0.25f), new Vector3(1f, 1f, 1.5f), LowerMat, 0, uvy2);
                Airlock_Upper_Chin.Draw(this.DrawPos + new Vector3(0, 0.54f, 0), default(Rot4), this);
                base.Comps_PostDraw();
            }
            else
            {
                base.Draw();
                DoorInsert_north.Draw(this.DrawPos + new Vector3(0, -0.1f, 0), default(Rot4), this);
            }
            Rot4 ledRotation = base.Rotation;
            // The indicator light is drawn rotated a quarter turn clockwise from the door.
            ledRotation.Rotate(RotationDirection.Clockwise);
            // The status light is only drawn while the door has power, and its colour follows
            // airlockStatus: blue for Safe, amber for Changing and red for Unsafe.
            if (base.DoorPowerOn)
            {
                if (airlockStatus == AirlockStatus.Safe)
                {
                    DoorInsertFX_Blue.Draw(this.DrawPos + new Vector3(0, 0.51f, 0), ledRotation, this);
                }
                if (airlockStatus == AirlockStatus.Changing)
                {
                    DoorInsertFX_Amber.Draw(this.DrawPos + new Vector3(0, 0.51f, 0), ledRotation, this);
                }
                if (airlockStatus == AirlockStatus.Unsafe)
                {
                    DoorInsertFX_Red.Draw(this.DrawPos + new Vector3(0, 0.51f, 0), ledRotation, this);
                }
            }
        }
    }
}
