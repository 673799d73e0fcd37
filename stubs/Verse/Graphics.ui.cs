// Stand-in for the game host (Verse): only what this program calls; graphics, effects and pawn rendering draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public partial class Graphic
    {
        public virtual Material MatAt(Rot4 rot, Thing thing = null) => MatSingle;
    }

    public partial class Graphic_Multi : Graphic { }

    public partial class Graphic_Collection : Graphic
    {
        public Graphic[] subGraphics;
        public override void Init(string path, Vector2 drawSize, Color color)
        {
            base.Init(path, drawSize, color);
            // Holds one sub-graphic made from the path itself, whereas the game loads one per
            // texture found in that folder.
            subGraphics = new Graphic[] { GraphicDatabase.Get<Graphic_Single>(path, ShaderDatabase.Cutout, drawSize, color) };
        }
    }

    public partial class Graphic_Linked : Graphic
    {
        public Graphic subGraphic;
        public Graphic_Linked() { }
        public Graphic_Linked(Graphic subGraphic) { this.subGraphic = subGraphic; }
        public override Material MatSingle => subGraphic?.MatSingle ?? mat;
        /// <summary>
        /// Checks only map bounds; the game links only where the link grid holds a thing whose link
        /// flags match.
        /// </summary>
        public virtual bool ShouldLinkWith(IntVec3 c, Thing parent) => c.InBounds(parent.Map);
        public Material LinkedDrawMatFrom(Thing parent, IntVec3 cell) => MatSingle;
    }

    public static partial class GraphicUtility
    {
        /// <summary>
        /// Returns the outer graphic unchanged, where the game picks a sub-graphic for collection
        /// graphics.
        /// </summary>
        public static Graphic ExtractInnerGraphicFor(this Graphic outerGraphic, Thing thing, int? indexOverride = null) => outerGraphic;
    }

    public partial struct MaterialRequest
    {
        public Texture mainTex;
        public Shader shader;
        public Color color;
        public MaterialRequest(Texture2D tex, Shader shader, Color color) { mainTex = tex; this.shader = shader; this.color = color; }
    }

    public static partial class MaterialPool
    {
        public static Material MatFrom(MaterialRequest req) => new Material { mainTexture = req.mainTex, shader = req.shader, color = req.color };
    }

    public static partial class ShaderDatabase
    {
        public static Shader DefaultShader = new Shader(), WorldOverlayTransparent = new Shader();
    }

    public static partial class ShaderPropertyIDs
    {
        public static readonly int Color = 1;
    }

    public partial class GraphicMeshSet
    {
        public Mesh[] meshes = { new Mesh(), new Mesh(), new Mesh(), new Mesh() };
        public Mesh MeshAt(Rot4 rot) => meshes[rot.AsInt];
    }

    public static partial class MeshPool
    {
        public static readonly Mesh plane08 = new Mesh();
        public static readonly GraphicMeshSet humanlikeBodySet = new GraphicMeshSet(), humanlikeHairSetAverage = new GraphicMeshSet();
    }

    public static partial class Altitudes
    {
        public static float AltitudeFor(this AltitudeLayer alt) => (float)alt * 0.03846154f;
    }

    public partial class ThingDef
    {
        public Texture2D uiIcon = BaseContent.BadTex;
        public Color uiIconColor = Color.white;
        public AltitudeLayer altitudeLayer = AltitudeLayer.Item;
        public MoteProperties mote = new MoteProperties();
        public float Altitude => Altitudes.AltitudeFor(altitudeLayer);
    }

    public partial struct IntVec3
    {
        public Vector3 ToVector3ShiftedWithAltitude(AltitudeLayer AltLayer) => ToVector3ShiftedWithAltitude(Altitudes.AltitudeFor(AltLayer));
        public Vector3 ToVector3ShiftedWithAltitude(float AddedAltitude) => new Vector3(x + 0.5f, y + AddedAltitude, z + 0.5f);
    }

    public static partial class Vector3Utility
    {
        public static IntVec3 ToIntVec3(this Vector3 vect) => new IntVec3(vect);
        public static bool InBounds(this Vector3 v, Map map) => v.ToIntVec3().InBounds(map);
        public static float AngleFlat(this Vector3 v) => v.x == 0f && v.z == 0f ? 0f : Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
        public static float MagnitudeHorizontal(this Vector3 v) => Mathf.Sqrt(v.x * v.x + v.z * v.z);
        public static Vector3 RotatedBy(this Vector3 v, float angle) => Quaternion.AngleAxis(angle, Vector3.up) * v;
        public static Vector3 RotatedBy(this Vector3 v, Rot4 rot) => v.RotatedBy(rot.AsAngle);
        public static Vector2 RotatedBy(this Vector2 v, float angle) { Vector3 r = new Vector3(v.x, 0f, v.y).RotatedBy(angle); return new Vector2(r.x, r.z); }
        public static Vector3 RandomHorizontalOffset(float maxDist) => new Vector3(0f, 0f, Rand.Range(0f, maxDist)).RotatedBy(Rand.Range(0f, 360f));
    }

    public static partial class GenMath
    {
        public static float LerpDouble(float inFrom, float inTo, float outFrom, float outTo, float x) => outFrom + (outTo - outFrom) * ((x - inFrom) / (inTo - inFrom));
        public static float LerpDoubleClamped(float inFrom, float inTo, float outFrom, float outTo, float x) => LerpDouble(inFrom, inTo, outFrom, outTo, Mathf.Clamp(x, Mathf.Min(inFrom, inTo), Mathf.Max(inFrom, inTo)));
    }

    public static partial class GenView
    {
        public static bool ShouldSpawnMotesAt(this Vector3 loc, Map map) => loc.InBounds(map);
        public static bool ShouldSpawnMotesAt(this IntVec3 loc, Map map) => loc.InBounds(map);
    }

    public enum SimpleColor { White, Red, Green, Blue, Magenta, Yellow, Cyan }

    public static partial class GenDraw
    {
        public partial struct FillableBarRequest
        {
            public Vector3 center;
            public Vector2 size, preRotationOffset;
            public float fillPercent, margin;
            public Material filledMat, unfilledMat;
            public Rot4 rotation;
        }
        public static void DrawFieldEdges(List<IntVec3> cells) { }
        public static void DrawFieldEdges(List<IntVec3> cells, Color color, float? altOffset = null) { }
        public static void DrawLineBetween(Vector3 A, Vector3 B, SimpleColor color, float lineWidth = 0.2f) { }
        public static void DrawMeshNowOrLater(Mesh mesh, Vector3 loc, Quaternion quat, Material mat, bool drawNow) { }
    }

    public partial class FleckDef : Def { }

    public partial struct FleckCreationData
    {
        public FleckDef def;
        public Vector3 spawnPosition;
        public float scale, rotationRate, velocityAngle, velocitySpeed, targetSize, airTimeLeft;
    }

    public partial class FleckManager
    {
        public List<FleckCreationData> created = new List<FleckCreationData>();
        public void CreateFleck(FleckCreationData fleckData) => created.Add(fleckData);
    }

    public partial class MoteCounter
    {
        /// <summary>
        /// Always false here, so motes are never held back; the game's value depends on how many
        /// motes exist.
        /// </summary>
        public bool SaturatedLowPriority => false;
    }

    public partial class Map
    {
        public FleckManager flecks = new FleckManager();
        public MoteCounter moteCounter = new MoteCounter();
        public OverlayDrawer overlayDrawer = new OverlayDrawer();
    }

    public static partial class FleckMaker
    {
        public static FleckCreationData GetDataStatic(Vector3 loc, Map map, FleckDef fleckDef, float scale = 1f) => new FleckCreationData { def = fleckDef, spawnPosition = loc, scale = scale };
        /// <summary>
        /// Adds smoke even out of view and with no rotation or velocity, unlike the game.
        /// </summary>
        public static void ThrowSmoke(Vector3 loc, Map map, float size) => map.flecks.CreateFleck(GetDataStatic(loc, map, RimWorld.FleckDefOf.Smoke, size));
        /// <summary>
        /// Both do nothing here; the game creates footprint and splash flecks.
        /// </summary>
        public static void PlaceFootprint(Vector3 loc, Map map, float rot) { }
        public static void WaterSplash(Vector3 loc, Map map, float size, float velocity) { }
    }

    public partial class Mote : Thing
    {
        public Vector3 exactPosition;
        public float Scale = 1f, rotationRate;
        public int spawnTick;
        public float spawnRealTime;
        public override Vector3 DrawPos => exactPosition;
        public float AgeSecs => (Find.TickManager.TicksGame - spawnTick) / 60f;
        public override void SpawnSetup(Map map, bool respawningAfterLoad) { base.SpawnSetup(map, respawningAfterLoad); spawnTick = Find.TickManager.TicksGame; }
        public override void Tick() { if (AgeSecs >= def.mote.Lifespan) Destroy(); }
    }

    public partial class MoteProperties
    {
        public float fadeInTime, solidTime = 1f, fadeOutTime;
        public float Lifespan => fadeInTime + solidTime + fadeOutTime;
    }

    public partial class MoteThrown : Mote
    {
        public Vector3 velocity;
        public float airTimeLeft = 999999f;
        public void SetVelocity(float angle, float speed) => velocity = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * speed;
    }

    public partial class EffecterDef : Def { }

    [RimWorld.DefOf]
    public static partial class EffecterDefOf
    {
        public static EffecterDef Clean, Vomit;
    }

    [Flags]
    public enum PawnRenderFlags { None = 0, DrawNow = 1, Invisible = 2 }

    public static partial class PawnRenderFlagsExtension
    {
        public static bool FlagSet(this PawnRenderFlags flags, PawnRenderFlags flag) => (flags & flag) != 0;
    }

    public enum RotDrawMode { Fresh, Rotting, Dessicated }

    public partial class DamageFlasher
    {
        /// <summary>
        /// Returns the material untinted; the game tints recently damaged pawns.
        /// </summary>
        public Material GetDamagedMat(Material baseMat) => baseMat;
    }

    public partial class Thing
    {
        public Color? colorInt;
        public virtual Color DrawColor => colorInt ?? def.graphicData?.color ?? Color.white;
        /// <summary>
        /// Stores the color on any thing; the game needs a CompColorable and otherwise reports an
        /// error.
        /// </summary>
        public void SetColor(Color color, bool reportFailure = true) => colorInt = color;
        public virtual Color DrawColorTwo => Color.white;
        public virtual void Notify_ColorChanged() { }
        public virtual void DrawGUIOverlay() { }
    }

    public static partial class GenThing
    {
        public static Vector3 TrueCenter(this Thing t) => t.Position.ToVector3Shifted();
    }

    public enum OverlayTypes { NeedsPower = 1, PowerOff = 2, BrokenDown = 4, OutOfFuel = 8, QuestionMark = 16 }

    public partial class OverlayDrawer
    {
        public List<(Thing thing, OverlayTypes type)> drawn = new List<(Thing, OverlayTypes)>();
        public void DrawOverlay(Thing t, OverlayTypes overlayType) => drawn.Add((t, overlayType));
    }

    public static partial class Pulser
    {
        public static float PulseBrightness(float frequency, float amplitude, float time) => 1f - amplitude + amplitude * (Mathf.Sin(time * frequency * Mathf.PI * 2f) + 1f) / 2f;
    }

    public partial class Pawn_DrawTracker
    {
        public PawnLeaner leaner = new PawnLeaner();
        public Vector3 DrawPos => pawn.DrawPos;
    }

    public partial class PawnFootprintMaker
    {
        public Pawn pawn;
        public Vector3 lastFootprintPlacePos;
        public bool lastFootprintRight;
        public static readonly Vector3 FootprintOffset = new Vector3(0f, 0f, -0.3f);
        public PawnFootprintMaker(Pawn pawn) { this.pawn = pawn; }
        public void TryPlaceFootprint()
        {
            FleckMaker.PlaceFootprint(pawn.DrawPos + FootprintOffset, pawn.Map, (pawn.DrawPos - lastFootprintPlacePos).AngleFlat());
            lastFootprintPlacePos = pawn.DrawPos;
            lastFootprintRight = !lastFootprintRight;
        }
    }

    public partial struct Rot4
    {
        public static Rot4 Random => new Rot4(Rand.Range(0, 4));
    }

    public partial class PawnLeaner
    {
        public IntVec3 shootSourceOffset;
        public float leanOffsetCurPct;
    }


    public partial class PawnRenderer
    {
        PawnGraphicSet graphicsInt;
        public PawnGraphicSet graphics => graphicsInt ??= new PawnGraphicSet(pawn);
        /// <summary>
        /// Always false, unlike the game, which checks the apparel's worn graphic settings.
        /// </summary>
        public static bool RenderAsPack(RimWorld.Apparel apparel) => false;
        public Vector3 BaseHeadOffsetAt(Rot4 rotation) => rotation.IsHorizontal ? new Vector3(rotation == Rot4.East ? 0.09f : -0.09f, 0f, 0.34f) : new Vector3(0f, 0f, 0.34f);
        public void DrawDynamicParts(Vector3 rootLoc, float angle, Rot4 pawnRotation, PawnRenderFlags flags) { }
        public void DrawHeadHair(Vector3 rootLoc, Vector3 headOffset, float angle, Rot4 bodyFacing, Rot4 headFacing, RotDrawMode bodyDrawType, PawnRenderFlags flags) { }
    }

    public partial class PawnGraphicSet
    {
        public Pawn pawn;
        public DamageFlasher flasher = new DamageFlasher();
        public List<RimWorld.ApparelGraphicRecord> apparelGraphics = new List<RimWorld.ApparelGraphicRecord>();
        public PawnGraphicSet(Pawn pawn) { this.pawn = pawn; }
        public Material HeadMatAt(Rot4 facing, RotDrawMode bodyCondition = RotDrawMode.Fresh, bool stump = false) => BaseContent.BadMat;
        public void ClearCache() { }
        public void ResolveApparelGraphics()
        {
            apparelGraphics.Clear();
            foreach (RimWorld.Apparel a in pawn.apparel.WornApparel)
                if (RimWorld.ApparelGraphicRecordGetter.TryGetGraphicApparel(a, pawn.story.bodyType, out RimWorld.ApparelGraphicRecord rec)) apparelGraphics.Add(rec);
        }
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static partial class FleckDefOf
    {
        public static FleckDef Stone, Smoke, AirPuff;
    }

    public partial struct ApparelGraphicRecord
    {
        public Graphic graphic;
        public Apparel sourceApparel;
        public ApparelGraphicRecord(Graphic graphic, Apparel sourceApparel) { this.graphic = graphic; this.sourceApparel = sourceApparel; }
    }

    public static partial class ApparelGraphicRecordGetter
    {
        public static bool TryGetGraphicApparel(Apparel apparel, BodyTypeDef bodyType, out ApparelGraphicRecord rec)
        {
            // Uses the def's own graphic and ignores bodyType; the game builds the worn texture
            // path, adding the body type for non-overhead apparel.
            rec = new ApparelGraphicRecord(apparel.def.graphicData?.Graphic, apparel);
            return rec.graphic != null;
        }
    }

    public static partial class MoteMaker
    {
        /// <summary>
        /// Shows no text; the game spawns a floating text mote.
        /// </summary>
        public static void ThrowText(Vector3 loc, Map map, string text, float timeBeforeStartFadeout = -1f) { }
        public static Mote MakeColonistActionOverlay(Pawn pawn, ThingDef moteDef) => (Mote)ThingMaker.MakeThing(moteDef);
    }
}
