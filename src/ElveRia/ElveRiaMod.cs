/*
 * Mod entry point that wires up back compatibility, Harmony patches, detection of the RenlaLix mod
 * and the settings object at construction. Settings changes are pushed back into the option defs
 * and, during play, into every pawn's needs.
 */
using HarmonyLib;
using System;
using System.Linq;
using UnityEngine;
using Verse;


namespace ElveRia
{
    public class ElveRiaMod : Mod
    {
        public const int StartDate = 6215;

        public static Settings Settings;

        public static Harmony harmony;

        public static bool BadHygiene;

        /// <summary>
        /// Matches by substring, ignoring case, against every active mod package id, so a partial
        /// id is enough to count as active.
        /// </summary>
        public static bool ModActive(string id)
        {
            foreach (string steamID in ModsConfig.activeModsHashSet)
            {
                if (steamID.ToLower().Contains(id.ToLower(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public ElveRiaMod(ModContentPack content) : base(content)
        {
            // The converter is added before patching and settings load, so it is in place for any
            // later save loading.
            BackCompatibility.conversionChain.Add(new BackCompat());

            ElveRiaMod.harmony = new Harmony("Zendaza.ElveRia");
            ElveRiaMod.harmony.PatchAll();

            BadHygiene = ElveRiaMod.ModActive("Zendaza.RenlaLix");

            // load settings
            ElveRiaMod.Settings = GetSettings<Settings>();

            try
            {
                // Records the package id with a version suffix as LastVersion and saves it
                // immediately.
                string version = Content.PackageId + " v1.0.14";
                Settings.LastVersion = version;
                Settings.Write();
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Re-resolves every option's cached value, then, only while a game is running, has each
        /// pawn on each map re-check its needs against the new settings.
        /// </summary>
        public override void WriteSettings()
        {
            base.WriteSettings();
            Settings.ResolveSettings();

            if(Current.ProgramState == ProgramState.Playing)
            {
                foreach(Map m in Current.Game.Maps)
                {
                    foreach(Pawn p in m.mapPawns.AllPawns)
                    {
                        p.needs.AddOrRemoveNeedsAsAppropriate();
                    }
                }
            }
        }

        public override string SettingsCategory()
        {
            return Content.Name;
        }

        // window where the settings are located
        public override void DoSettingsWindowContents(Rect canvas)
        {
            ElveRiaMod.Settings.DoWindowContents(canvas);
        }
    }
}
