/*
 * Draws a fixed 300 by 75 pixel status panel for a Fleet_ShipBuilding, with one fill bar and a
 * percentage label per resource. The left column shows O2, N2 and H2O read from the ship itself.
 * The right column shows battery, LCH4 and LO2, read from its battery and its ShipData. The ship
 * field has to be set after construction; while it is null, the panel shows only a placeholder
 * message.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{    
    [StaticConstructorOnStartup]
    class ShipGizmo : Gizmo
    {
        /// <summary>
        /// Solid-colour fill textures, one per bar. They are created once at startup because the
        /// class carries StaticConstructorOnStartup.
        /// </summary>
        public static readonly Texture2D o2text = SolidColorMaterials.NewSolidColorTexture(new Color32(0, 109, 202, 255));
        public static readonly Texture2D pressuretex = SolidColorMaterials.NewSolidColorTexture(new Color32(231, 71, 0, 255));
        public static readonly Texture2D h20Tex = SolidColorMaterials.NewSolidColorTexture(new Color32(47, 225, 169, 255));
        public static readonly Texture2D batterytex = SolidColorMaterials.NewSolidColorTexture(new Color32(184, 184, 80, 255));
        public static readonly Texture2D lch4Tex = SolidColorMaterials.NewSolidColorTexture(new Color32(170, 50, 78, 255));
        public static readonly Texture2D lo2tex = SolidColorMaterials.NewSolidColorTexture(new Color32(38, 0, 202, 255));
        public static readonly Texture2D EmptyShieldBarTex = SolidColorMaterials.NewSolidColorTexture(Color.clear);
        public Fleet_ShipBuilding ship;
        public ShipGizmo()
        {
            // A low order value sorts this gizmo ahead of gizmos that keep the default order.
            order = -100f;
        }

        public override float GetWidth(float maxWidth)
        {
            return 300;
        }

        public override GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms)
        {
            var rect = new Rect(topLeft.x, topLeft.y, GetWidth(maxWidth), 75f);
            // The panel is an immediate window with a fixed id, redrawn every GUI frame. The
            // delegate draws in window-local coordinates, which is why it works from
            // rect.AtZero().
            Find.WindowStack.ImmediateWindow(984822, rect, WindowLayer.GameUI, delegate
            {
                if(ship == null) { Widgets.Label(rect.AtZero(), "No Ship?"); return; }
                // Each half is inset by 5 pixels and split into three rows of equal height. Each
                // row gets an 8-pixel bar along its bottom, with its label drawn from the top. For
                // example, 75 minus 10 of inset leaves 65, so each row is about 21.7 pixels tall.
                var rect2 = rect.AtZero().LeftHalf().ContractedBy(5);
                var rect3 = rect.AtZero().RightHalf().ContractedBy(5);
                Text.Font = GameFont.Tiny;
                Text.Anchor = TextAnchor.UpperLeft;
                rect2.height /= 3;
                rect3.height /= 3;

                Widgets.FillableBar(rect3.BottomPartPixels(8), ship.batt.StoredEnergyPct, batterytex, Texture2D.blackTexture, true);
                Widgets.Label(rect3, "BATT " + ship.batt.StoredEnergyPct.ToStringPercent("0.00"));
                // Setting y to yMax moves down exactly one row, because the height stays fixed.
                rect3.y = rect3.yMax;

                Widgets.FillableBar(rect3.BottomPartPixels(8), ship.ShipData.LCH4pc, lch4Tex, Texture2D.blackTexture, true);
                Widgets.Label(rect3, "LCH4 " + ship.ShipData.LCH4pc.ToStringPercent("0.00"));
                rect3.y = rect3.yMax;

                Widgets.FillableBar(rect3.BottomPartPixels(8), ship.ShipData.LO2pc, lo2tex, Texture2D.blackTexture, true);
                Widgets.Label(rect3, "LO2 " + ship.ShipData.LO2pc.ToStringPercent("0.00"));

                Widgets.FillableBar(rect2.BottomPartPixels(8), ship.O2pc, o2text, Texture2D.blackTexture, true);
                // Hovering over the O2 row shows the raw O2 amount against the tank capacity
                // instead of a percentage.
                if (Mouse.IsOver(rect2))
                    Widgets.Label(rect2, $"O2 {ship.O2}/{ship.o2AirTank.cap(0)}");
                else
                    Widgets.Label(rect2, "O2 " + ship.O2pc.ToStringPercent("0.00"));
                rect2.y = rect2.yMax;

                Widgets.FillableBar(rect2.BottomPartPixels(8), ship.N2pc, pressuretex, Texture2D.blackTexture, true);
                Widgets.Label(rect2, "N2 " + ship.N2pc.ToStringPercent("0.00"));
                rect2.y = rect2.yMax;

                Widgets.FillableBar(rect2.BottomPartPixels(8), ship.H2Opc, h20Tex, Texture2D.blackTexture, true);
                Widgets.Label(rect2, "H2O " + ship.H2Opc.ToStringPercent("0.00"));
                // Leaves the text anchor at UpperLeft for whatever UI is drawn after this window.
                Text.Anchor = TextAnchor.UpperLeft;
            }, doBackground: true, absorbInputAroundWindow: false, 1f);
            // A Clear result means that clicking the panel triggers no action.
            return new GizmoResult(GizmoState.Clear);
        }
    }
}
