/*
 * Holds the saved options and draws the settings window. DoWindowContents offsets the canvas, then
 * DoConfigurationTab builds a fresh Listing_Standard into the shared row field that DoLinks and
 * adh draw through, so those must run between Begin and End. Radio choices are written into
 * ModOptionDefValues and reach the option defs' cached values only through ResolveSettings.
 */
using System.Collections.Generic;
using UnityEngine;
using RenlaLix;
using Verse;

namespace ElveRia
{
    public class Settings : ModSettings
    {
        public string LastVersion;

        public bool CoolingEfficiency = true;

        public Listing_Standard row;

        /// <summary>
        /// Maps a PelvaRias def name to its selected option index; it is saved and loaded by
        /// ExposeData.
        /// </summary>
        public Dictionary<string, int> ModOptionDefValues = new Dictionary<string,int>();

        public void ResolveSettings()
        {
            DefDatabase<PelvaRias>.AllDefsListForReading.ForEach(x => x.ResolveSetting());
        }



        /// <summary>
        /// Draws a gray checkbox image with a label and tooltip but handles no clicks, so the value
        /// passed in is only displayed.
        /// </summary>
        void adh(string ex, ref bool fool, string tip)
        {
            Rect rect = row.GetRect(24f);
            GUI.color = Color.gray;
            Widgets.DrawTextureFitted(rect.RightPart(.2f), fool ? Widgets.CheckboxOnTex : Widgets.CheckboxOffTex, 1f);
            GUI.color = Color.white;
            Widgets.Label(rect.LeftPart(.8f), ex);
            TooltipHandler.TipRegion(rect, tip);
        }


        // just does some init shit each settings window loads
        public void DoWindowContents(Rect canvas)
        {
            // Moves the section down 35 pixels and shortens it by the same amount so it keeps its
            // bottom edge.
            var old = canvas;

            old.y += 35;
            canvas.height -= 35;
            canvas.y += 35;

            Widgets.DrawMenuSection(canvas);
            DoConfigurationTab(canvas.ContractedBy(10f));
        }

        public void DoLinks(Rect canvas)
        {
            Rect rect2 = row.GetRect(24f);
            Widgets.DrawTextureFitted(rect2.LeftPartPixels(40f), GraphicsCache.Support, 1f);
            if (Widgets.ButtonText(rect2.RightPartPixels(rect2.width - 40), "Bad Hygiene Wiki", false, true, true))
            {
                Application.OpenURL("https://wiki.example/hygiene");
            }

            rect2 = row.GetRect(24f);
            Widgets.DrawTextureFitted(rect2.LeftPartPixels(40f), GraphicsCache.disco, 1f);
            if (Widgets.ButtonText(rect2.RightPartPixels(rect2.width - 40), "Modding Community Discord", false, true, true))
            {
                Application.OpenURL("https://chat.example/invite");
            }
        }

        // draws the settings
        public void DoConfigurationTab(Rect canvas)
        {
            row = new Listing_Standard();

            // The first column takes 34% of the width left after a 40 pixel margin.
            row.ColumnWidth = (canvas.width - 40) * .34f;


            row.Begin(canvas);

            // just here to stop the game complaining about not being resolved 
            if (!ModOptionDefValues.ContainsKey(ModOption.PipeVisibility.defName))
                ResolveSettings();

            DoLinks(canvas);
            row.GapLine();

            row.Label(ModOption.PipeVisibility.label, tooltip: ModOption.PipeVisibility.tip);
            int var = 0;
            // var tracks the index of each option so it can be compared with the stored selection
            // and written back when clicked.
            foreach (PelvaRia current in ModOption.PipeVisibility.options)
            {
                bool flag = row.RadioButton(current.label, ModOption.PipeVisibility.selection == var, 30f);
                if (flag)
                {
                    // Only the stored index changes here; Val is updated later when settings are
                    // written. In a game the current map's building meshes are rebuilt so the new
                    // pipe visibility shows at once.
                    ModOptionDefValues[ModOption.PipeVisibility.defName] = var;
                    if(Current.ProgramState == ProgramState.Playing)
                        Current.Game.CurrentMap.mapDrawer.WholeMapChanged(MapMeshFlag.Buildings);
                }
                var++;
            }

            row.GapLine();

            row.CheckboxLabeled("CoolingEfficiency".Translate(), ref this.CoolingEfficiency, "CoolingEfficiencyTip".Translate());


            row.NewColumn();

            row.ColumnWidth = (canvas.width - 40) * .66f;
            row.End();
        }

        public override void ExposeData()
        {
            base.ExposeData();

            Scribe_Values.Look<string>(ref this.LastVersion,nameof(LastVersion), "");

            // forceSave writes the value even when it equals the default.
            Scribe_Values.Look<bool>(ref this.CoolingEfficiency,nameof(CoolingEfficiency), true, true);

            // A saved file without this entry can leave the dictionary null; the selection getter
            // recreates it on first read.
            Scribe_Collections.Look<string, int>(ref this.ModOptionDefValues, "ModOptionDefValues", LookMode.Value, LookMode.Value);
        }
    }
}
