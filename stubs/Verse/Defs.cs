// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public partial class Def
    {
        public string defName = "UnnamedDef";
        public string label;
        public string description;
        public ModContentPack modContentPack;
        public List<DefModExtension> modExtensions;
        public ushort shortHash;
        public ushort index = ushort.MaxValue;
        public bool generated;
        public TaggedString LabelCap => label.CapitalizeFirst();
        public virtual void ResolveReferences() { }
        public virtual void PostLoad() { }
        public T GetModExtension<T>() where T : DefModExtension => modExtensions?.OfType<T>().FirstOrDefault();
        public bool HasModExtension<T>() where T : DefModExtension => GetModExtension<T>() != null;
        public override string ToString() => defName;
    }

    public partial class DefModExtension { }

    public static partial class DefDatabase<T> where T : Def
    {
        public static List<T> defsList = new List<T>();
        public static Dictionary<string, T> defsByName = new Dictionary<string, T>();
        public static IEnumerable<T> AllDefs => defsList;
        public static List<T> AllDefsListForReading => defsList;
        public static int DefCount => defsList.Count;
        public static void Add(T def)
        {
            if (defsByName.TryGetValue(def.defName, out T old)) defsList.Remove(old);
            defsList.Add(def);
            defsByName[def.defName] = def;
            def.index = (ushort)(defsList.Count - 1);
        }
        public static void Clear() { defsList.Clear(); defsByName.Clear(); }
        public static T GetNamed(string defName, bool errorOnFail = true)
        {
            if (defName != null && defsByName.TryGetValue(defName, out T def)) return def;
            if (errorOnFail) Log.Error("Failed to find " + typeof(T) + " named " + defName);
            return null;
        }
        public static T GetNamedSilentFail(string defName) => GetNamed(defName, false);
        public static T GetRandom() => defsList.RandomElement();
    }

    public static partial class GenDefDatabase
    {
        public static IEnumerable<Type> AllDefTypesWithDatabases() => GenTypes.AllSubclasses(typeof(Def)).Prepend(typeof(Def));
        public static void AddDef(Def def)
        {
            for (Type t = def.GetType(); t != typeof(object); t = t.BaseType)
                typeof(DefDatabase<>).MakeGenericType(t).GetMethod("Add").Invoke(null, new object[] { def });
        }
        public static Def GetDef(Type defType, string defName, bool errorOnFail = true) =>
            (Def)typeof(DefDatabase<>).MakeGenericType(defType).GetMethod("GetNamed").Invoke(null, new object[] { defName, errorOnFail });
        public static IEnumerable<Def> AllDefs(Type defType) =>
            (IEnumerable<Def>)typeof(DefDatabase<>).MakeGenericType(defType).GetProperty("AllDefs").GetValue(null);
    }

    public partial class StaticConstructorOnStartup : Attribute { }

    public static partial class GenTypes
    {
        /// <summary>
        /// Only assemblies named Stubs or Program are scanned, unlike the game, which searches the
        /// loaded mod assemblies.
        /// </summary>
        public static IEnumerable<System.Reflection.Assembly> AllActiveAssemblies =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && (a.GetName().Name == "Stubs" || a.GetName().Name == "Program"));
        public static IEnumerable<Type> AllTypes => AllActiveAssemblies.SelectMany(a => a.GetTypes());
        public static IEnumerable<Type> AllSubclasses(Type baseType) => AllTypes.Where(t => t.IsSubclassOf(baseType));
        public static IEnumerable<Type> AllSubclassesNonAbstract(Type baseType) => AllSubclasses(baseType).Where(t => !t.IsAbstract);
        public static IEnumerable<Type> AllTypesWithAttribute<TAttr>() where TAttr : Attribute => AllTypes.Where(t => t.IsDefined(typeof(TAttr), false));
        public static Type GetTypeInAnyAssembly(string name, string namespaceIfAmbiguous = null) =>
            AllTypes.FirstOrDefault(t => t.FullName == name) ?? AllTypes.FirstOrDefault(t => t.Name == name && (namespaceIfAmbiguous == null || t.Namespace == namespaceIfAmbiguous))
            ?? AllTypes.FirstOrDefault(t => t.Name == name) ?? Type.GetType(name);
    }
}

namespace RimWorld
{
    using Verse;

    public partial class DefOf : Attribute { }

    public static partial class DefOfHelper
    {
        static bool bound;
        /// <summary>
        /// The earlyTryMode argument is ignored in this stub, so missing defs always log errors;
        /// the game stays quiet in early-try mode.
        /// </summary>
        public static void RebindAllDefOfs(bool earlyTryMode)
        {
            bound = true;
            foreach (Type t in GenTypes.AllTypesWithAttribute<DefOf>())
                BindDefsFor(t);
        }
        public static void BindDefsFor(Type t)
        {
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
            {
                if (!typeof(Def).IsAssignableFrom(f.FieldType)) continue;
                Def def = GenDefDatabase.GetDef(f.FieldType, f.Name, false);
                if (def == null) Log.Error("Failed to find " + f.FieldType.FullName + " named " + f.Name + " for DefOf " + t.Name);
                f.SetValue(null, def);
            }
        }
        public static void EnsureInitializedInCtor(Type defOf)
        {
            if (!bound) Log.Warning("Tried to use an uninitialized DefOf of type " + defOf.Name);
        }
    }
}
