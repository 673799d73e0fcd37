// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public static partial class Log
    {
        public static List<string> messages = new List<string>();
        public static List<string> errors = new List<string>();
        public static bool echo;
        static void Add(List<string> list, string text) { lock (list) list.Add(text); if (echo) Console.Error.WriteLine(text); }
        public static void Message(string text) => Add(messages, text);
        public static void Warning(string text) => Add(messages, "Warning: " + text);
        public static void Error(string text) => Add(errors, text);
        /// <summary>
        /// The key is ignored, so the same error is recorded on every call; the game reports each
        /// key only once, and the warning variant below behaves the same way here.
        /// </summary>
        public static void ErrorOnce(string text, int key) => Add(errors, text);
        public static void WarningOnce(string text, int key) => Warning(text);
    }

    public partial struct TaggedString
    {
        string str;
        public TaggedString(string s) { str = s; }
        public string RawText => str;
        public string Resolve() => str;
        public TaggedString CapitalizeFirst() => new TaggedString(str.CapitalizeFirst());
        public bool NullOrEmpty() => string.IsNullOrEmpty(str);
        public static implicit operator string(TaggedString t) => t.str;
        public static implicit operator TaggedString(string s) => new TaggedString(s);
        public static TaggedString operator +(TaggedString a, string b) => new TaggedString(a.str + b);
        public static TaggedString operator +(TaggedString a, TaggedString b) => new TaggedString(a.str + b.str);
        public override string ToString() => str;
    }

    public partial struct NamedArgument
    {
        public object arg;
        public string label;
        public NamedArgument(object arg, string label) { this.arg = arg; this.label = label; }
        public static implicit operator NamedArgument(string s) => new NamedArgument(s, null);
        public static implicit operator NamedArgument(int i) => new NamedArgument(i, null);
        public static implicit operator NamedArgument(float f) => new NamedArgument(f, null);
        public static implicit operator NamedArgument(TaggedString s) => new NamedArgument(s.RawText, null);
        public static implicit operator NamedArgument(Thing t) => new NamedArgument(t, null);
        public static implicit operator NamedArgument(Def d) => new NamedArgument(d, null);
        public override string ToString() => arg?.ToString() ?? "";
    }

    public static partial class Translator
    {
        /// <summary>
        /// Returns the key itself rather than a translation from language data.
        /// </summary>
        public static TaggedString Translate(this string key) => new TaggedString(key);
        /// <summary>
        /// Arguments are appended after the key with spaces instead of filling placeholders, so
        /// "Key" with 3 and "x" gives "Key 3 x".
        /// </summary>
        public static TaggedString Translate(this string key, params NamedArgument[] args) =>
            new TaggedString(args.Length == 0 ? key : key + " " + string.Join(" ", args.Select(a => a.ToString())));
        /// <summary>
        /// Always true in this stub; the game returns false for keys missing from the active
        /// language.
        /// </summary>
        public static bool CanTranslate(this string key) => true;
    }

    public static partial class GenText
    {
        public static string CapitalizeFirst(this string s) => string.IsNullOrEmpty(s) ? s : char.ToUpper(s[0]) + s.Substring(1);
        public static bool NullOrEmpty(this string s) => string.IsNullOrEmpty(s);
        public static string ToStringPercent(this float f) => (f * 100f).ToString("F0") + "%";
        public static string ToStringPercent(this float f, string format) => (f * 100f).ToString(format) + "%";
    }

    public static partial class GenCollection
    {
        public static bool NullOrEmpty<T>(this IEnumerable<T> list) => list == null || !list.Any();
        public static T RandomElement<T>(this IEnumerable<T> source) { var l = source.ToList(); return l.Count == 0 ? default : l[Rand.Range(0, l.Count)]; }
        public static bool TryRandomElement<T>(this IEnumerable<T> source, out T result) { var l = source.ToList(); result = l.Count == 0 ? default : l[Rand.Range(0, l.Count)]; return l.Count > 0; }
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, T item) => Enumerable.Concat(source, new[] { item });
    }

    public static partial class Rand
    {
        /// <summary>
        /// Fixed seed, so every run of the program draws the same sequence of values.
        /// </summary>
        public static System.Random random = new System.Random(42);
        public static float Value => (float)random.NextDouble();
        public static bool Bool => random.Next(2) == 0;
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * Value;
        public static bool Chance(float chance) => Value < chance;
        public static int Int => random.Next();
        public static float ValueSeeded(int seed) => (float)new System.Random(seed).NextDouble();
    }

    public static partial class GenFilePaths
    {
        /// <summary>
        /// Config and saves live under the system temp folder here rather than the game's user data
        /// folder.
        /// </summary>
        public static string ConfigFolderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "host-config");
        public static string SaveDataFolderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "host-saves");
        public static IEnumerable<System.IO.FileInfo> AllSavedGameFiles => System.IO.Directory.Exists(SaveDataFolderPath) ? new System.IO.DirectoryInfo(SaveDataFolderPath).GetFiles("*.rws") : Enumerable.Empty<System.IO.FileInfo>();
    }

    public partial class ModContentPack
    {
        public string RootDir;
        public string PackageId;
        public string Name;
        public List<System.Reflection.Assembly> assemblies = new List<System.Reflection.Assembly>();
        public ModContentPack(string rootDir, string packageId, string name) { RootDir = rootDir; PackageId = packageId; Name = name; }
        public string PackageIdPlayerFacing => PackageId;
        public const string CoreModPackageId = "host.core";
        public bool IsCoreMod => PackageId == CoreModPackageId;
        public bool IsOfficialMod => PackageId.StartsWith(CoreModPackageId);
    }

    public static partial class ModsConfig
    {
        public static HashSet<string> activeModsHashSet = new HashSet<string>();
        public static bool IsActive(string id) => activeModsHashSet.Contains(id.ToLower());
        public static bool RoyaltyActive => IsActive(ModContentPack.CoreModPackageId + ".royalty");
    }

    public abstract partial class ModSettings : IExposable
    {
        public Mod Mod;
        public virtual void ExposeData() { }
        public void Write() => LoadedModManager.WriteModSettings(Mod.Content.PackageId, Mod.GetType().Name, this);
    }

    public abstract partial class Mod
    {
        public ModSettings modSettings;
        public ModContentPack intContent;
        public ModContentPack Content => intContent;
        public Mod(ModContentPack content) { intContent = content; }
        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                modSettings = LoadedModManager.ReadModSettings<T>(intContent.PackageId, GetType().Name);
                modSettings.Mod = this;
            }
            return (T)modSettings;
        }
        public virtual void WriteSettings() => modSettings?.Write();
        public virtual void DoSettingsWindowContents(UnityEngine.Rect inRect) { }
        public virtual string SettingsCategory() => "";
    }

    public static partial class LoadedModManager
    {
        public static List<Mod> runningModClasses = new List<Mod>();
        public static IEnumerable<Mod> ModHandles => runningModClasses;
        public static T GetMod<T>() where T : Mod => runningModClasses.OfType<T>().FirstOrDefault();
        public static string GetSettingsFilename(string modIdentifier, string modHandleName) =>
            System.IO.Path.Combine(GenFilePaths.ConfigFolderPath, "Mod_" + modIdentifier + "_" + modHandleName + ".xml");
        public static T ReadModSettings<T>(string modIdentifier, string modHandleName) where T : ModSettings, new()
        {
            string file = GetSettingsFilename(modIdentifier, modHandleName);
            T target = null;
            if (System.IO.File.Exists(file))
            {
                Scribe.loader.InitLoading(file);
                Scribe_Deep.Look(ref target, "ModSettings");
                Scribe.loader.FinalizeLoading();
            }
            return target ?? new T();
        }
        public static void WriteModSettings(string modIdentifier, string modHandleName, ModSettings settings)
        {
            System.IO.Directory.CreateDirectory(GenFilePaths.ConfigFolderPath);
            Scribe.saver.InitSaving(GetSettingsFilename(modIdentifier, modHandleName), "SettingsBlock");
            Scribe_Deep.Look(ref settings, "ModSettings");
            Scribe.saver.FinalizeSaving();
        }
    }
}
