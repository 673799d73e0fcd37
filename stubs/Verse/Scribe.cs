// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Verse
{
    public interface IExposable { void ExposeData(); }
    public interface ILoadReferenceable { string GetUniqueLoadID(); }

    public enum LoadSaveMode { Inactive, Saving, LoadingVars, ResolvingCrossRefs, PostLoadInit }
    public enum LookMode { Undefined, Value, Deep, Reference, Def, LocalTargetInfo, TargetInfo, GlobalTargetInfo, BodyPart }

    public static partial class Scribe
    {
        public static LoadSaveMode mode = LoadSaveMode.Inactive;
        public static ScribeSaver saver = new ScribeSaver();
        public static ScribeLoader loader = new ScribeLoader();
        public static bool EnterNode(string name)
        {
            if (mode == LoadSaveMode.Saving) { saver.EnterNode(name); return true; }
            if (mode == LoadSaveMode.Inactive) return false;
            XElement child = loader.curParent?.Element(name);
            if (child == null) return false;
            loader.curParent = child;
            return true;
        }
        public static void ExitNode()
        {
            if (mode == LoadSaveMode.Saving) saver.ExitNode();
            else if (mode != LoadSaveMode.Inactive) loader.curParent = loader.curParent.Parent;
        }
    }

    public partial class ScribeSaver
    {
        public XElement curParent;
        string file;
        public void InitSaving(string filePath, string documentElementName)
        {
            file = filePath;
            curParent = new XElement(documentElementName);
            Scribe.mode = LoadSaveMode.Saving;
        }
        public void EnterNode(string name) { var e = new XElement(name); curParent.Add(e); curParent = e; }
        public void ExitNode() => curParent = curParent.Parent;
        public void WriteElement(string name, string value) => curParent.Add(new XElement(name, value));
        public void WriteAttribute(string name, string value) => curParent.SetAttributeValue(name, value);
        public XElement FinalizeSaving()
        {
            XElement root = curParent;
            if (file != null) root.Save(file);
            Scribe.mode = LoadSaveMode.Inactive;
            file = null;
            return root;
        }
    }

    public partial class ScribeLoader
    {
        public XElement curParent;
        public List<(IExposable, XElement)> loaded = new List<(IExposable, XElement)>();
        public Dictionary<string, ILoadReferenceable> refs = new Dictionary<string, ILoadReferenceable>();
        public void InitLoading(string filePath) => InitLoadingFromElement(XElement.Load(filePath));
        public void InitLoadingFromElement(XElement root)
        {
            curParent = root;
            loaded.Clear(); refs.Clear();
            Scribe.mode = LoadSaveMode.LoadingVars;
        }
        public void FinalizeLoading()
        {
            foreach (LoadSaveMode m in new[] { LoadSaveMode.ResolvingCrossRefs, LoadSaveMode.PostLoadInit })
            {
                Scribe.mode = m;
                foreach (var (e, node) in loaded.ToList()) { curParent = node; e.ExposeData(); }
            }
            Scribe.mode = LoadSaveMode.Inactive;
            curParent = null;
        }
    }

    public static partial class ScribeExtractor
    {
        public static object ValueFromText(Type t, string text)
        {
            if (t == typeof(string)) return text;
            if (t.IsEnum) return Enum.Parse(t, text);
            if (typeof(Def).IsAssignableFrom(t)) return GenDefDatabase.GetDef(t, text, false);
            if (t == typeof(Type)) return GenTypes.GetTypeInAnyAssembly(text);
            if (t == typeof(IntVec3)) return IntVec3.FromString(text);
            if (t == typeof(UnityEngine.Vector3)) { var p = text.Trim('(', ')').Split(','); return new UnityEngine.Vector3(float.Parse(p[0]), float.Parse(p[1]), float.Parse(p[2])); }
            if (Nullable.GetUnderlyingType(t) is Type u) return ValueFromText(u, text);
            return Convert.ChangeType(text, t, System.Globalization.CultureInfo.InvariantCulture);
        }
        public static string TextFromValue(object v) => v switch
        {
            null => "null",
            Def d => d.defName,
            Type t => t.FullName,
            float f => f.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
            double d => d.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
            UnityEngine.Vector3 p => $"({p.x.ToString("R", System.Globalization.CultureInfo.InvariantCulture)},{p.y.ToString("R", System.Globalization.CultureInfo.InvariantCulture)},{p.z.ToString("R", System.Globalization.CultureInfo.InvariantCulture)})",
            _ => v.ToString()
        };
        public static T CreateInstance<T>(XElement node, object[] ctorArgs)
        {
            Type type = typeof(T);
            string className = node.Attribute("Class")?.Value;
            if (className != null)
                type = BackCompatibility.GetBackCompatibleType(typeof(T), className, ToXmlNode(node)) ?? GenTypes.GetTypeInAnyAssembly(className);
            if (type == null) { Log.Error("Could not find class " + className); return default; }
            if (typeof(Thing).IsAssignableFrom(type) && ctorArgs.Length == 0) return (T)Activator.CreateInstance(type);
            return (T)Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, ctorArgs, null);
        }
        public static XmlNode ToXmlNode(XElement e) { var doc = new XmlDocument(); doc.LoadXml(e.ToString()); return doc.DocumentElement; }
    }

    public static partial class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default, bool forceSave = false)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (forceSave || !EqualityComparer<T>.Default.Equals(value, defaultValue))
                    Scribe.saver.WriteElement(label, ScribeExtractor.TextFromValue(value));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement e = Scribe.loader.curParent?.Element(label);
                value = e == null ? defaultValue : e.Value == "null" ? default : (T)ScribeExtractor.ValueFromText(typeof(T), e.Value);
            }
        }
    }

    public static partial class Scribe_Defs
    {
        public static void Look<T>(ref T value, string label) where T : Def => Scribe_Values.Look(ref value, label);
    }

    public static partial class Scribe_Deep
    {
        public static void Look<T>(ref T target, string label, params object[] ctorArgs) => Look(ref target, false, label, ctorArgs);
        public static void Look<T>(ref T target, bool saveDestroyedThings, string label, params object[] ctorArgs)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                // A null target writes nothing in this stub, so loading leaves the field as it
                // was. The game instead writes the node with an IsNull attribute and reads it back
                // as null.
                if (target == null) return;
                Scribe.saver.EnterNode(label);
                if (target.GetType() != typeof(T)) Scribe.saver.WriteAttribute("Class", target.GetType().FullName);
                ((IExposable)target).ExposeData();
                Scribe.saver.ExitNode();
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement node = Scribe.loader.curParent?.Element(label);
                if (node == null) return;
                target = ScribeExtractor.CreateInstance<T>(node, ctorArgs);
                ExposeLoaded(target, node);
            }
        }
        public static void ExposeLoaded(object target, XElement node)
        {
            if (!(target is IExposable ex)) return;
            XElement old = Scribe.loader.curParent;
            Scribe.loader.curParent = node;
            ex.ExposeData();
            Scribe.loader.curParent = old;
            Scribe.loader.loaded.Add((ex, node));
            if (ex is ILoadReferenceable r) Scribe.loader.refs[r.GetUniqueLoadID()] = r;
        }
    }

    public static partial class Scribe_References
    {
        public static void Look<T>(ref T refee, string label, bool saveDestroyedThings = false) where T : ILoadReferenceable
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (refee != null) Scribe.saver.WriteElement(label, refee.GetUniqueLoadID());
            }
            else if (Scribe.mode == LoadSaveMode.ResolvingCrossRefs)
            {
                string id = Scribe.loader.curParent?.Element(label)?.Value;
                refee = id != null && Scribe.loader.refs.TryGetValue(id, out var r) ? (T)r : default;
            }
        }
    }

    public static partial class Scribe_Collections
    {
        public static void Look<T>(ref List<T> list, string label, LookMode lookMode = LookMode.Undefined, params object[] ctorArgs)
        {
            if (lookMode == LookMode.Undefined) lookMode = typeof(IExposable).IsAssignableFrom(typeof(T)) ? LookMode.Deep : typeof(Def).IsAssignableFrom(typeof(T)) ? LookMode.Def : LookMode.Value;
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                // A null list writes nothing in this stub, unlike the game, which writes the node
                // with an IsNull attribute. Loading a missing node gives null here, so a null list
                // still comes back as null.
                if (list == null) return;
                Scribe.saver.EnterNode(label);
                foreach (T item in list) SaveItem(item, lookMode);
                Scribe.saver.ExitNode();
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars || (Scribe.mode == LoadSaveMode.ResolvingCrossRefs && lookMode == LookMode.Reference))
            {
                XElement node = Scribe.loader.curParent?.Element(label);
                if (node == null) { list = null; return; }
                list = new List<T>();
                foreach (XElement li in node.Elements("li")) list.Add(LoadItem<T>(li, lookMode, ctorArgs));
            }
        }
        public static void Look<K, V>(ref Dictionary<K, V> dict, string label, LookMode keyLookMode = LookMode.Undefined, LookMode valueLookMode = LookMode.Undefined)
        {
            if (keyLookMode == LookMode.Undefined) keyLookMode = typeof(Def).IsAssignableFrom(typeof(K)) ? LookMode.Def : LookMode.Value;
            if (valueLookMode == LookMode.Undefined) valueLookMode = typeof(IExposable).IsAssignableFrom(typeof(V)) ? LookMode.Deep : typeof(Def).IsAssignableFrom(typeof(V)) ? LookMode.Def : LookMode.Value;
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (dict == null) return;
                Scribe.saver.EnterNode(label);
                Scribe.saver.EnterNode("keys");
                foreach (K k in dict.Keys) SaveItem(k, keyLookMode);
                Scribe.saver.ExitNode();
                Scribe.saver.EnterNode("values");
                foreach (V v in dict.Values) SaveItem(v, valueLookMode);
                Scribe.saver.ExitNode();
                Scribe.saver.ExitNode();
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement node = Scribe.loader.curParent?.Element(label);
                if (node == null) { dict = null; return; }
                var keys = node.Element("keys").Elements("li").Select(li => LoadItem<K>(li, keyLookMode, new object[0])).ToList();
                var values = node.Element("values").Elements("li").Select(li => LoadItem<V>(li, valueLookMode, new object[0])).ToList();
                dict = new Dictionary<K, V>();
                for (int i = 0; i < keys.Count; i++) dict[keys[i]] = values[i];
            }
        }
        static void SaveItem<T>(T item, LookMode mode)
        {
            if (mode == LookMode.Deep)
            {
                Scribe.saver.EnterNode("li");
                if (item != null && item.GetType() != typeof(T)) Scribe.saver.WriteAttribute("Class", item.GetType().FullName);
                ((IExposable)item)?.ExposeData();
                Scribe.saver.ExitNode();
            }
            else if (mode == LookMode.Reference) Scribe.saver.WriteElement("li", ((ILoadReferenceable)item)?.GetUniqueLoadID() ?? "null");
            else Scribe.saver.WriteElement("li", ScribeExtractor.TextFromValue(item));
        }
        static T LoadItem<T>(XElement li, LookMode mode, object[] ctorArgs)
        {
            if (mode == LookMode.Deep)
            {
                T item = ScribeExtractor.CreateInstance<T>(li, ctorArgs);
                Scribe_Deep.ExposeLoaded(item, li);
                return item;
            }
            if (mode == LookMode.Reference) return Scribe.loader.refs.TryGetValue(li.Value, out var r) ? (T)r : default;
            return li.Value == "null" ? default : (T)ScribeExtractor.ValueFromText(typeof(T), li.Value);
        }
    }

    public abstract partial class BackCompatibilityConverter
    {
        public abstract bool AppliesToVersion(int majorVer, int minorVer);
        public abstract string BackCompatibleDefName(Type defType, string defName, bool forDefInjections = false, XmlNode node = null);
        public abstract Type GetBackCompatibleType(Type baseType, string providedClassName, XmlNode node);
        public abstract void PostExposeData(object obj);
    }

    public static partial class BackCompatibility
    {
        /// <summary>
        /// This list starts empty in this stub, so GetBackCompatibleType falls through to a plain
        /// type lookup. The game fills the chain with its own converters.
        /// </summary>
        public static List<BackCompatibilityConverter> conversionChain = new List<BackCompatibilityConverter>();
        /// <summary>
        /// Fixed here. In the game, the version that converters are checked against comes from the
        /// header of the save being loaded.
        /// </summary>
        public static int majorVersion = 1, minorVersion = 4;
        public static Type GetBackCompatibleType(Type baseType, string providedClassName, XmlNode node)
        {
            foreach (BackCompatibilityConverter c in conversionChain)
            {
                if (!c.AppliesToVersion(majorVersion, minorVersion)) continue;
                Type t = c.GetBackCompatibleType(baseType, providedClassName, node);
                if (t != null) return t;
            }
            return GenTypes.GetTypeInAnyAssembly(providedClassName);
        }
    }
}
