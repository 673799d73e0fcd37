/*
 * Loads this mod's asset bundles into AssetLibrary, which AssetFinder then searches. It also adds
 * Harmony postfixes to the game's Texture2D content holder so that lookups for this mod's content
 * fall back to the bundles. AssetLoader has to run before any patched lookup or AssetFinder call,
 * because until then AssetLibrary is empty. Two XML readers are included: one parses text assets
 * from the bundles, and one parses files from the mod folder, preferring a folder for the running
 * game version.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using AccessTools = HarmonyLib.AccessTools;

namespace ValtaVex
{
    public class Assets
    {
        /// <summary>
        /// Bundles are kept in load order, with top-level Data/ files first and then the platform
        /// subfolder. When names collide, AssetFinder returns the asset from the earliest bundle.
        /// </summary>
        public static readonly List<AssetBundle> AssetLibrary = new List<AssetBundle>();
        /// <summary>
        /// Holds the first bundle's "Assets/Able/MarsXP.txt" text asset, or stays null if no bundle
        /// has it.
        /// </summary>
        public static TextAsset description = null;

        /// <summary>
        /// Loads every non-manifest file in Data/ as an asset bundle, then the files in the
        /// subfolder for the running player platform, if it exists. Nothing loads when Data/ is
        /// absent.
        /// </summary>
        public static void AssetLoader(ModContentPack content)
        {
            var result = new List<FileInfo>();
            var folder = new DirectoryInfo(Path.Combine(content.RootDir, "Data/"));
            if (folder.Exists)
            {
                // Unity writes a ".manifest" text file beside each bundle, and these are skipped
                // because they are not bundles themselves.
                result = folder.GetFiles("*", SearchOption.TopDirectoryOnly)
                    .Where(x => !x.Name.EndsWith(".manifest")).ToList();
                // At most one of these platform checks can match, so the editor and any other
                // platform load only the top-level files.
                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    folder = new DirectoryInfo(Path.Combine(content.RootDir, "Data/OSX/"));
                    var osx = (folder.Exists ? folder.GetFiles("*", SearchOption.TopDirectoryOnly) : new FileInfo[0])
                        .Where(x => !x.Name.EndsWith(".manifest"))
                        .ToArray();
                    result.AddRange(osx);
                }

                if (Application.platform == RuntimePlatform.LinuxPlayer)
                {
                    folder = new DirectoryInfo(Path.Combine(content.RootDir, "Data/Linux/"));
                    var linx = (folder.Exists ? folder.GetFiles("*", SearchOption.TopDirectoryOnly) : new FileInfo[0])
                        .Where(x => !x.Name.EndsWith(".manifest"))
                        .ToArray();

                    result.AddRange(linx);
                }

                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    folder = new DirectoryInfo(Path.Combine(content.RootDir, "Data/Windows/"));
                    var windo = (folder.Exists ? folder.GetFiles("*", SearchOption.TopDirectoryOnly) : new FileInfo[0])
                        .Where(x => !x.Name.EndsWith(".manifest"))
                        .ToArray();

                    result.AddRange(windo);
                }

                // Each file is loaded in its own try block, so a file that throws is logged and
                // the remaining files still load.
                for (var i = 0; i < result.Count; i++)
                {
                    try
                    {
                        var stopWatch = System.Diagnostics.Stopwatch.StartNew();
                        var x = result[i];
                        var ass = AssetBundle.LoadFromFile(x.FullName);
                        stopWatch.Stop();
                        // AssetBundle.LoadFromFile returns null instead of throwing when the file
                        // is not a loadable bundle.
                        if (ass == null)
                        {
                            Log.Error("Failed to load AssetLibrary " + x.Name);
                            continue;
                        }

                        AssetLibrary.Add(ass);
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error(ex.ToString());
                    }
                }

                foreach (AssetBundle ass in AssetLibrary)
                {
                    description = ass.LoadAsset<TextAsset>("Assets/Able/MarsXP.txt");
                    if (description != null)
                    {
                        break;
                    }
                }
            }
        }

        public static void RunPatches(Harmony har)
        {
            // Builds ModContentHolder<Texture2D> and patches its Get and GetAllUnderPath with
            // postfixes only; the null argument means no prefix is added.
            var texture2DModContentHolder = typeof(ModContentHolder<>).MakeGenericType(typeof(Texture2D));
            har.Patch(AccessTools.Method(texture2DModContentHolder, "Get"), null, new HarmonyMethod(typeof(Assets).GetMethod("Texture2DGet")));
            har.Patch(AccessTools.Method(texture2DModContentHolder, "GetAllUnderPath"), null, new HarmonyMethod(typeof(Assets).GetMethod("Texture2DGetPath")));
        }

        /// <summary>
        /// Only content holders that belong to this mod are changed, and their existing result is
        /// kept.
        /// </summary>
        public static void Texture2DGetPath(ModContentHolder<object> __instance, string pathRoot, ref object __result)
        {
            if (!ReferenceEquals(__instance.mod, ValtaVexMod.Instance.Content)) return;
            if (typeof(ModContentHolder<Texture2D>) == __instance.GetType())
            {
                // The merged sequence is lazy, so bundle textures are searched only when the
                // caller enumerates the result. They come after the holder's own textures.
                if (!(__result is IEnumerable<Texture2D> oldValue)) return;
                var newEnumTex = AssetFinder<Texture2D>.GetAllFrom(pathRoot);
                __result = oldValue.Concat(newEnumTex);
            }
            if (typeof(ModContentHolder<AudioClip>) == __instance.GetType())
            {
                // For audio, the order is reversed: clips from the bundles come before the
                // holder's own clips.
                if (!(__result is IEnumerable<AudioClip> oldValue)) return;
                var newEnumTex = AssetFinder<AudioClip>.GetAllFrom(pathRoot);
                __result = newEnumTex.Concat(oldValue);
            }
        }

        public static void Texture2DGet(ModContentHolder<object> __instance, string path, ref object __result)
        {
            // The fallback runs only when the original lookup found nothing. Passing false for
            // complain means a miss stays null and is not logged.
            if (__result != null || !ReferenceEquals(__instance.mod, ValtaVexMod.Instance.Content)) return;
            if (typeof(ModContentHolder<Texture2D>) == __instance.GetType()) __result = AssetFinder<Texture2D>.Get(path, false);
            if (typeof(ModContentHolder<AudioClip>) == __instance.GetType()) __result = AssetFinder<AudioClip>.Get(path, false);
        }

        /// <summary>
        /// Yields one XDocument for each bundle text asset whose name contains folderPath. A text
        /// asset that fails to parse is logged and skipped, and the rest still load.
        /// </summary>
        public static IEnumerable<XDocument> XmlAssetsFrom(string folderPath)
        {
            foreach (var txt in AssetFinder<TextAsset>.GetAllFrom(folderPath))
            {
                XDocument x = null;
                try
                {
                    x = XDocument.Parse(txt.text);
                }
                catch (System.Exception ex)
                {
                    Log.Error("Exception reading asset file" + " as XML: " + ex);
                }

                if (x != null)
                    yield return x;
            }
        }

        public static IEnumerable<XDocument> XmlAssetsInModFolder(ModContentPack mod, string folderPath)
        {
            // For a folderPath of "Defs", the method reads <RootDir>/<version>/Defs when that
            // folder exists and otherwise <RootDir>/Defs. The two folders are never merged.
            var none_version =
                new DirectoryInfo(Path.Combine(mod.RootDir, folderPath));
            var newpath = Path.Combine(Path.Combine(mod.RootDir, VersionControl.CurrentVersionStringWithoutBuild), folderPath);
            var version = new DirectoryInfo(newpath);

            var rofl = version.Exists ? version : none_version;

            if (!rofl.Exists) yield break;
            // Searches subfolders recursively. As in XmlAssetsFrom, a file that fails to parse is
            // logged and skipped.
            foreach (var filee in rofl.GetFiles("*.xml", SearchOption.AllDirectories))
            {
                XDocument parsed = null;
                try
                {
                    parsed = XDocument.Parse(File.ReadAllText(filee.FullName));
                }
                catch (System.Exception ex)
                {
                    Log.Error("Exception reading " + filee.Name + " as XML: " + ex);
                }

                if (parsed != null)
                    yield return parsed;
            }
        }

        
    }
}
