/*
 * World object that draws a celestial body as a rotating sphere following a circular path. PostAdd
 * turns the def's apsides and inclination into two opposite orbit vectors and a center offset held
 * in grot, and scales them down when the body has a Parent. Tick advances the orbit and spin.
 * DrawPos and the selection overlay both slerp between the two vectors, and Draw sizes the sphere
 * relative to the parent's diameter.
 */
using RimWorld;
using RimWorld.Planet;
using Verse;
using UnityEngine;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class WorldObject_Planet : WorldObject
    {
        public PlanetDef Props
        {
            get
            {
                return this.def as PlanetDef;
            }
        }

        public override Vector3 DrawPos
        {
            get
            {
                if (Props.Parent != null)
                {
                    // SlerpUnclamped keeps turning past t = 1. At t = 0 the body is at grot +
                    // Periapsis, and at t = 1 it is at grot + Apoapsis.
                    return grot + Vector3.SlerpUnclamped(Periapsis, Apoapsis, traveledPct);
                }
                // A body with no Parent stays at the world origin.
                return Vector3.zero;
            }
        }

        public override void PostAdd()
        {
            base.PostAdd();
            // Example with Periapsis 80, Apoapsis 120 and inclination 0: the vectors are (0,0,80)
            // and (0,0,-120), and grot is their midpoint, (0,0,-20).
            Periapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.forward * this.Props.Periapsis;
            Apoapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.back * this.Props.Apoapsis;
            grot = Vector3.Lerp(Apoapsis, Periapsis, 0.5f);

            // Both vectors are then rebuilt at the mean distance, here 100, giving a circle of
            // radius 100 around grot.
            float dist = (this.Props.Periapsis + this.Props.Apoapsis) * 0.5f;
            Periapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.forward * dist;
            Apoapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.back * dist;

            if (Props.Parent != null)
            {
                // Distances are divided by the parent's diameter / 100. A parent with diameter 200
                // gives 2, so 80 and 120 become 40 and 60, grot becomes (0,0,-10), and the radius
                // becomes 50.
                float realRot = Props.Parent.Diameter / 100f;

                Periapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.forward * (this.Props.Periapsis / realRot);
                Apoapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.back * (this.Props.Apoapsis / realRot);
                grot = Vector3.Lerp(Apoapsis, Periapsis, 0.5f);

                dist = (this.Props.Periapsis / realRot + this.Props.Apoapsis / realRot) * 0.5f;
                Periapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.forward * dist;
                Apoapsis = Quaternion.Euler(this.Props.Inclination, 0f, 0f) * Vector3.back * dist;

            }

        }

        public override void ExposeData()
        {
            base.ExposeData();
            // The derived vectors and grot are saved along with the progress values.
            Scribe_Values.Look<double>(ref this.RotationPct, "RotationPct", 0.0, false);
            Scribe_Values.Look<float>(ref this.traveledPct, "traveledPct", 0f, false);
            Scribe_Values.Look<Vector3>(ref this.Periapsis, "Periapsis", default(Vector3), false);
            Scribe_Values.Look<Vector3>(ref this.Apoapsis, "Apoapsis", default(Vector3), false);
            Scribe_Values.Look<Vector3>(ref this.grot, "grot", default(Vector3), false);
        }

        public override void Tick()
        {
            base.Tick();
            if (Props.Parent != null)
            {
                // 60000 ticks is one in-game day. RotationPct drops by 1 over RotationPeriod days,
                // and Draw multiplies it by 360, so the body makes one full turn, in the negative
                // direction, per period. Spin happens only when the body has a Parent.
                RotationPct -= 1d / (60000f * Props.RotationPeriod);
            }

            // traveledPct grows by 1 over OrbitPeriod days and is never wrapped.
            float z = 1f / (60000f * Props.OrbitPeriod);
            this.traveledPct += z;
        }

        public override void DrawExtraSelectionOverlays()
        {
            base.DrawExtraSelectionOverlays();
            float num = 0f;
            // 200 steps of 0.01 cover t from 0 to 2. Unclamped slerp between the two opposite
            // vectors turns 180° per unit of t, so the segments trace a closed ring.
            for (int i = 0; i < 200; i++)
            {
                Vector3 A = grot + Vector3.SlerpUnclamped(Periapsis, Apoapsis, num);
                Vector3 B = grot + Vector3.SlerpUnclamped(Periapsis, Apoapsis, num + 0.01f);
                WorldObject_Sat.DrawWorldLineBetween(A, B, GraphicsCache.EmissiveLine, 1);
                num += 0.01f;
            }
        }
               
        public override void Draw()
        {
            // The mesh is built once and cached. A later change to Divisions is not picked up.
            if (this.mesh == null)
            {
                this.mesh = MeshFactory.OctahedronSphereCreator.Create(this.Props.Divisions, 100f);
            }
            float num = 1f;
            if (this.Props.Parent != null)
            {
                // Example: a parent with diameter 200 gives 2, and a body with diameter 50 gives
                // 25 / 100 = 0.25, so the radius-100 mesh is drawn at radius 25. A body without a
                // Parent is drawn at scale 1.
                float num3 = this.Props.Parent.Diameter / 100f;
                num = this.Props.Diameter / num3;
                num /= 100f;
            }
            Matrix4x4 matrix = default(Matrix4x4);
            // planetrotset adds a fixed 180° to the spin angle.
            matrix.SetTRS(DrawPos, Quaternion.Euler(0f, (float)(360.0 * RotationPct) + planetrotset, 0f), Vector3.one * num);
            // no_planet hides only the sphere. Selection overlays still draw.
            if(no_planet == false)
            {
                Graphics.DrawMesh(this.mesh, matrix, this.Props.SurfaceMat, WorldCameraManager.WorldLayer);
            }
        }
        [TweakValue("_Mars_Renderer", 0f, 100f)]
        public static bool no_planet = false;
        public Vector3 Apoapsis;
        public static float planetrotset = 180f;
        private Vector3 grot;
        /// <summary>
        /// Not saved. It is rebuilt on the first Draw.
        /// </summary>
        public Mesh mesh;
        public Vector3 Periapsis;
        public double RotationPct;
        private float traveledPct;
    }
}
