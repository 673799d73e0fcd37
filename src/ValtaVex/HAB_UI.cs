/*
 * For the map cell under the mouse, draws a column of readouts stacked downward from the left
 * edge, starting at half the screen height. The column holds a pressure row, gas and humidity rows
 * with fill bars, and a final status row. Values come from the air map component through checkCell
 * and from its CG array. Bar textures are built once in the static initialiser, and the layout
 * numbers are tweak values that can be changed at run time. Text font, anchor and GUI colour are
 * global state, so each exit restores them.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public static class HAB_UI
    {
        public static readonly Texture2D o2tex =
            SolidColorMaterials.NewSolidColorTexture((Color)new Color32(0, 109, 202, 255));

        public static readonly Texture2D co2tex =
            SolidColorMaterials.NewSolidColorTexture((Color)new Color32(138, 0, 202, 255));

        public static readonly Texture2D pressuretex =
            SolidColorMaterials.NewSolidColorTexture((Color)new Color32(231, 71, 0, 255));

        public static readonly Texture2D toxictex =
            SolidColorMaterials.NewSolidColorTexture((Color)new Color32(0, 157, 70, 255));

        public static readonly Texture2D moistTex =
            SolidColorMaterials.NewSolidColorTexture((Color)new Color32(0, 190, 165, 255));

        public static readonly Texture2D humTex =
            SolidColorMaterials.NewSolidColorTexture((Color)new Color32(140, 179, 195, 255));


        public static readonly Texture2D BarBg = SolidColorMaterials.NewSolidColorTexture(Color.clear);

        /// <summary>
        /// Share of the row width given to the label, measured from the right edge.
        /// </summary>
        [TweakValue("HABUI", 0f, 1f)] public static float indent = 0.97f;

        /// <summary>
        /// Share of the row height, measured from the bottom, that the fill bar takes.
        /// </summary>
        [TweakValue("HABUI", 0f, 1f)] public static float habJib = 0.37f;

        [TweakValue("HABUI", 0f, 300f)] public static float habheight = 26f;

        [TweakValue("HABUI", 0f, 300f)] public static float habwidth = 120f;

        public static void MapComponentOnGUI(MapComponent_Air comp)
        {
            // Draws only during repaint events, so layout and input passes add nothing.
            if (Event.current.type != EventType.Repaint)
            {
                return;
            }

            Text.Font = GameFont.Tiny;
            Text.Anchor = TextAnchor.MiddleLeft;
            GUI.color = new Color(1f, 1f, 1f, 0.8f);
            var mousecell = UI.MouseCell();
            if (!mousecell.InBounds(comp.map))
            {
                // Cursor is off the map, so the shared text and colour state is restored before
                // returning.
                Text.Anchor = TextAnchor.UpperLeft;
                Text.Font = GameFont.Small;
                GUI.color = Color.white;
                return;
            }

            var index = comp.map.cellIndices.CellToIndex(mousecell);

            var o2 = comp.checkCell(index, 0);

            var st = comp.checkCell(index, 2);

            var habrect = new Rect(5, Screen.height * 0.50f, habwidth, habheight).Rounded();
            // The two mapped terms are summed for display; e.g. checkCell values of 0.5 and 0.5
            // give 2.345 plus 5.08375, shown as 7.43 PSI.
            var pressure = GenMath.LerpDoubleClamped(0, 1, 0f, 4.69f, o2);
            var habpress = GenMath.LerpDoubleClamped(0, 1, 0.1675f, 10f, st);
            Widgets.DrawBoxSolid(habrect, Color.black * 0.7f);
            Widgets.Label(habrect.RightPart(indent), string.Format("{0}{1:0.00} {2}", "PRESS :", pressure + habpress, "PSI"));
            Widgets.FillableBar(habrect.BottomPart(habJib), st, HAB_UI.pressuretex, HAB_UI.BarBg, true);
            TooltipHandler.TipRegion(habrect, "HAB pressure");
            // Moves the rect down by one row height; each later row repeats this step.
            habrect.y = habrect.yMax;
            Widgets.DrawBoxSolid(habrect, Color.black * 0.7f);
            Widgets.FillableBar(habrect.BottomPart(habJib), o2, HAB_UI.o2tex, HAB_UI.BarBg, true);
            Widgets.Label(habrect.RightPart(indent),
                "O2 : " + GenMath.LerpDoubleClamped(0, 1, 0f, 0.2f, o2).ToStringPercent("0.00"));
            TooltipHandler.TipRegion(habrect, "HAB Oxygen level");
            Mouse.IsOver(habrect);
            habrect.y = habrect.yMax;
            Widgets.DrawBoxSolid(habrect, Color.black * 0.7f);
            var co2 = comp.checkCell(index, 1);
            Widgets.FillableBar(habrect.BottomPart(habJib), co2, HAB_UI.co2tex, HAB_UI.BarBg, true);
            // The label divides the raw CG value by 50000 instead of using the bar value; e.g.
            // 2500 shows as 5.0000%.
            Widgets.Label(habrect.RightPart(indent), "CO2 : " + (comp.CG[1, index] / 500 / 100).ToStringPercent("0.0000"));
            TooltipHandler.TipRegion(habrect, "HAB Carbon dioxide level");
            Mouse.IsOver(habrect);
            habrect.y = habrect.yMax;
            Widgets.DrawBoxSolid(habrect, Color.black * 0.7f);
            var ch4 = comp.checkCell(index, 5);
            Widgets.FillableBar(habrect.BottomPart(habJib), ch4, HAB_UI.toxictex, HAB_UI.BarBg, true);
            Widgets.Label(habrect.RightPart(indent), "CH4 : " + ch4.ToStringPercent("0.00"));
            TooltipHandler.TipRegion(habrect, "HAB Methane level");
            Mouse.IsOver(habrect);
            habrect.y = habrect.yMax;
            Widgets.DrawBoxSolid(habrect, Color.black * 0.7f);
            var h2 = comp.checkCell(index, 3);
            Widgets.FillableBar(habrect.BottomPart(habJib), h2, HAB_UI.moistTex, HAB_UI.BarBg, true);
            Widgets.Label(habrect.RightPart(indent), "H2 : " + h2.ToStringPercent("0.00"));
            TooltipHandler.TipRegion(habrect, "HAB Hydrogen level");
            Mouse.IsOver(habrect);
            habrect.y = habrect.yMax;
            Widgets.DrawBoxSolid(habrect, Color.black * 0.7f);
            var hum = comp.checkCell(index, 7);
            Widgets.FillableBar(habrect.BottomPart(habJib), hum, HAB_UI.humTex, HAB_UI.BarBg, true);
            Widgets.Label(habrect.RightPart(indent), "HUM : " + hum.ToStringPercent("0.00"));
            TooltipHandler.TipRegion(habrect, "HAB Humidity");
            Mouse.IsOver(habrect);
            habrect.y = habrect.yMax;
            Widgets.DrawBoxSolid(habrect, Color.black * 0.7f);
            // Unsafe is tested first because its condition also meets the Low O2 test; e.g. 100 at
            // CG[2] with 400 at CG[0] shows Unsafe, while 300 with 400 shows Low O2.
            if (comp.CG[2, index] < 200 && comp.CG[0, index] < 500)
            {
                Widgets.Label(habrect.RightPart(indent), "Unsafe");
            }
            else if (comp.CG[0, index] < 500)
            {
                Widgets.Label(habrect.RightPart(indent), "Low O2");
            }
            else
            {
                Widgets.Label(habrect.RightPart(indent), "Safe");
            }

            Text.Anchor = TextAnchor.UpperLeft;
            Text.Font = GameFont.Small;
            GUI.color = Color.white;
        }
    }
}
