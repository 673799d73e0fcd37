/*
 * Mod entry point that creates a Harmony instance and loads the saved Settings into static fields
 * that other code can reach.
 */
using HarmonyLib;
using Verse;

namespace RenlaLix
{
    public class RenlaLixMod : Mod
    {
        public static Settings Settings;

        public static Harmony harmony;

        public RenlaLixMod(ModContentPack content) : base(content)
        {
            harmony = new Harmony("Zendaza.RenlaLix");
            Settings = GetSettings<Settings>();
        }
    }
}
