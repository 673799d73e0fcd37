/*
 * Mod entry point: stores a static instance, creates one Harmony object, hands the content pack to
 * Assets.AssetLoader and then that Harmony object to Assets.RunPatches.
 */
using HarmonyLib;
using Verse;

namespace ValtaVex
{
    public class ValtaVexMod : Mod
    {
        public static ValtaVexMod Instance;

        public static Harmony harmony;

        public ValtaVexMod(ModContentPack content) : base(content)
        {
            Instance = this;
            harmony = new Harmony("Zendaza.ValtaVex");
            Assets.AssetLoader(content);
            Assets.RunPatches(harmony);
        }
    }
}
