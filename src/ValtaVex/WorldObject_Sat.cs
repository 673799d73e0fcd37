/*
 * A world object draws a satellite circling its parent planet on the world map. PostAdd derives
 * the orbit from the SpaceObjectDef: an inclined ellipse with a periapsis point, an apoapsis point
 * and a centre offset grot. Tick advances traveledPct along that orbit. DrawPos and the orbit
 * overlay both slerp between the two points and add grot. The orbit vectors and progress are
 * saved, so a loaded satellite keeps its shape and position.
 */
using Verse;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class WorldObject_Sat : WorldObject
    {
        /// <summary>
        /// The def must be a SpaceObjectDef, because PostAdd and Tick read orbit values through
        /// this property without a null check.
        /// </summary>
        public SpaceObjectDef Props
        {
            get
            {
                return this.def as SpaceObjectDef;
            }
        }
        /// <summary>
        /// The planet sits at the world origin, so this offset from zero is also the satellite's
        /// position in world space.
        /// </summary>
        public override Vector3 DrawPos => grot + Vector3.SlerpUnclamped(this.Periapsis, this.Apoapsis, traveledPct);

        public Vector3 Apoapsis;
        public Vector3 Periapsis;

        public float period;

        private float traveledPct;

        Vector3 grot;

        [TweakValue("_mars", 0f, 360f)] 
        public static float orbitOffset = 0;

        /// <summary>
        /// A flat plane mesh is stretched into a strip from A to B: length equals their distance
        /// and width is 0.2 times the average tile size. The strip is centred at their midpoint and
        /// turned so its face points away from the world origin.
        /// </summary>
        public static void DrawWorldLineBetween(Vector3 A, Vector3 B, Material material, float widthFactor = 1f)
        {
            Vector3 middle = (A + B) / 2;
            float distance = (A - B).magnitude;
            Quaternion rotation = Quaternion.LookRotation(A - B, middle.normalized);
            Vector3 scale = new Vector3(0.2f * Find.WorldGrid.averageTileSize * widthFactor, 1f, distance);
            Matrix4x4 matrix = default;
            matrix.SetTRS(middle, rotation, scale);
            Graphics.DrawMesh(MeshPool.plane10, matrix, material, WorldCameraManager.WorldLayer);
        }

        public override void PostAdd()
        {
            base.PostAdd();
            // Orbit distances are divided by one hundredth of the parent's diameter to turn them
            // into world units.
            float radt = this.Props.Parent.Diameter / 100;

            Periapsis = Quaternion.Euler(this.Props.Inclination, 0, 0) * Vector3.forward * (this.Props.Periapsis / radt);
            Apoapsis = Quaternion.Euler(this.Props.Inclination, 0, 0) * Vector3.back * (this.Props.Apoapsis / radt);
            // grot is the ellipse centre. Take diameter 200 (radt 2), periapsis 10 and apoapsis
            // 30: the points are forward 5 and back 15, so grot is back 5.
            grot = Vector3.Lerp(Apoapsis, Periapsis, 0.5f);

            var dt = ((Props.Periapsis / radt) + (Props.Apoapsis / radt)) * 0.5f;
            Periapsis = Quaternion.Euler(this.Props.Inclination, 0, 0) * Vector3.forward * dt;
            // Both ends are then set to the mean radius, 10 in that example. At progress 0, grot
            // plus forward 10 gives forward 5, the true periapsis. At progress 1, back 5 plus back
            // 10 gives back 15, the apoapsis.
            Apoapsis = Quaternion.Euler(this.Props.Inclination, 0, 0) * Vector3.back * dt;

            period = this.Props.OrbitPeriod;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref period, "period", 0, false);
            Scribe_Values.Look(ref traveledPct, "traveledPct", 0, false);//how far along the orbit
            // Scribe_Values stores the vectors as values, so a loaded orbit does not depend on
            // PostAdd running again.
            Scribe_Values.Look(ref grot, nameof(grot));
            Scribe_Values.Look(ref Periapsis, nameof(Periapsis));
            Scribe_Values.Look(ref Apoapsis, nameof(Apoapsis));
        }

        public override void Tick()
        {
            base.Tick();
            // Half an orbit takes OrbitPeriod times 60000 ticks, which is one in-game day; a full
            // orbit runs traveledPct from 0 to 2. A period of 2 moves traveledPct up by 1/120000
            // per tick.
            float num = 60000f * Props.OrbitPeriod;
            this.traveledPct += 1f / num;
            // Subtracting 2 instead of zeroing keeps the small overshoot, so no time is lost when
            // the orbit wraps.
            if (this.traveledPct > 2f)
            {
                this.traveledPct -= 2f;
            }
        }

        public override void DrawExtraSelectionOverlays()
        {
            base.DrawExtraSelectionOverlays();
            var testo = 0f;
            // Two hundred segments of 0.01 cover progress 0 to 2, the same full orbit that Tick
            // runs through.
            for (int i = 0; i < 200; i++)
            {
                var A = grot + Vector3.SlerpUnclamped(this.Periapsis, this.Apoapsis, testo);
                var B = grot + Vector3.SlerpUnclamped(this.Periapsis, this.Apoapsis, testo+0.01f);
                DrawWorldLineBetween(A, B, GraphicsCache.EmissiveLine, 1f);
                testo += 0.01f;
            }
        }

        public override void Draw()
        {
            float averageTileSize = Find.WorldGrid.averageTileSize;
            float transitionPct = ExpandableWorldObjectsUtility.TransitionPct;
            // While expanding world-object icons are fading in, the satellite's quad fades out:
            // its alpha is scaled by 1 minus the transition. A transition of 0.25 leaves 75
            // percent alpha, applied through the shared property block.
            if (def.expandingIcon && transitionPct > 0f)
            {
                Color color = this.Material.color;
                float num = 1f - transitionPct;

                propertyBlock.SetColor(ShaderPropertyIDs.Color, new Color(color.r, color.g, color.b, color.a * num));

                Vector3 center = this.DrawPos;
                float angle = 0.7f * averageTileSize;
                float altOffset = 0.015f;
                Material material = this.Material;
                MaterialPropertyBlock mpb = propertyBlock;
                WorldRendererUtility.DrawQuadTangentialToPlanet(center, angle, altOffset, material, false, false, mpb);
                return;
            }
            // Without a fade, the quad uses the material's own colour, at 0.7 tile widths across
            // and 0.015 above the surface.
            WorldRendererUtility.DrawQuadTangentialToPlanet(this.DrawPos, 0.7f * averageTileSize, 0.015f, this.Material, false, false, null);
        }
    }

}
