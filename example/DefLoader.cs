/*
 * Builds Def objects from XML by reflection and adds each to GenDefDatabase. LoadFolder resolves
 * every root child to a Def subtype with FindType and builds it with Fill, which passes each child
 * element to SetValue. SetValue either reads the value at once through Read and Parse or, for a
 * Def-typed field, queues a closure in the static crossRefs list. Those closures run after all
 * files are added, and the list is then cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Verse;

namespace Example
{
    // Reads Defs/ the way the host does: element name -> def type, child element -> field, <li> -> list item,
    // Class="..." -> subclass, a def name in a def-typed field -> that def (bound after every file is read).
    public static class DefLoader
    {
        /// <summary>
        /// Pending def bindings, which LoadFolder runs and then clears. If loading throws before
        /// that, the queued entries stay for the next call.
        /// </summary>
        static readonly List<Action> crossRefs = new List<Action>();

        public static List<Def> LoadFolder(string folder, ModContentPack pack)
        {
            var defs = new List<Def>();
            foreach (string file in Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories).OrderBy(f => f))
            {
                foreach (XElement e in XDocument.Load(file).Root.Elements())
                {
                    // A Class attribute takes precedence, so <ThingDef Class="X"> looks up X while
                    // a plain <ThingDef> looks up ThingDef.
                    Type type = FindType(e.Attribute("Class")?.Value ?? e.Name.LocalName, typeof(Def));
                    if (type == null)
                    {
                        Log.Error(Path.GetFileName(file) + ": no def type " + (e.Attribute("Class")?.Value ?? e.Name.LocalName));
                        continue;
                    }
                    var def = (Def)Fill(type, e);
                    def.modContentPack = pack;
                    defs.Add(def);
                    GenDefDatabase.AddDef(def);
                }
            }
            foreach (Action a in crossRefs) a();
            crossRefs.Clear();
            return defs;
        }

        static Type FindType(string name, Type baseType)
        {
            var fits = GenTypes.AllTypes.Where(t => baseType.IsAssignableFrom(t) && (t.FullName == name || t.Name == name)).ToList();
            // This is logged only when several types share the short name and none matches the
            // full name; the first match is still used.
            if (fits.Count > 1 && fits.All(t => t.FullName != name)) Log.Error("ambiguous class " + name + ": " + string.Join(", ", fits));
            // Preference goes to the exact full name, then the first short-name match, then
            // GetTypeInAnyAssembly with the raw name.
            return fits.FirstOrDefault(t => t.FullName == name) ?? fits.FirstOrDefault() ?? GenTypes.GetTypeInAnyAssembly(name);
        }

        static object Fill(Type type, XElement e)
        {
            // Passing true allows non-public parameterless constructors. Field initializers supply
            // the values for elements the XML leaves out.
            object obj = Activator.CreateInstance(type, true);
            foreach (XElement child in e.Elements())
            {
                FieldInfo f = type.GetField(child.Name.LocalName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (f == null) Log.Error(type.Name + " has no field " + child.Name.LocalName);
                else SetValue(obj, f, child);
            }
            return obj;
        }

        static void SetValue(object obj, FieldInfo f, XElement e)
        {
            if (typeof(Def).IsAssignableFrom(f.FieldType))
            {
                string name = e.Value.Trim();
                // The closure captures obj, f and the trimmed name, so GetDef runs only after
                // every def is in the database.
                crossRefs.Add(() => f.SetValue(obj, GenDefDatabase.GetDef(f.FieldType, name)));
            }
            else f.SetValue(obj, Read(f.FieldType, e));
        }

        static object Read(Type t, XElement e)
        {
            // A Class attribute on a nested element picks a subclass of the declared type; if no
            // such class is found, the value is null.
            if (e.Attribute("Class") is XAttribute cls)
            {
                Type sub = FindType(cls.Value, t);
                if (sub != null) return Fill(sub, e);
                Log.Error("no class " + cls.Value);
                return null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type itemType = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                // Only <li> children become items, and they keep document order.
                foreach (XElement li in e.Elements("li"))
                {
                    if (typeof(Def).IsAssignableFrom(itemType))
                    {
                        int i = list.Count;
                        // The null placeholder reserves slot i, so the deferred binding fills the
                        // item's own position; for example, after two items the third <li>
                        // reserves index 2.
                        list.Add(null);
                        string name = li.Value.Trim();
                        crossRefs.Add(() => list[i] = GenDefDatabase.GetDef(itemType, name));
                    }
                    else list.Add(Read(itemType, li));
                }
                return list;
            }
            // A value type, string or Type with no child elements is parsed from its trimmed text;
            // with child elements it is built by Fill instead.
            if (!e.HasElements && (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Type) || t.IsValueType)) return Parse(t, e.Value.Trim());
            return Fill(t, e);
        }

        static object Parse(Type t, string s)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(Type))
            {
                Type found = FindType(s, typeof(object));
                if (found == null) Log.Error("no type " + s);
                return found;
            }
            // Flags written A|B become A,B, which Enum.Parse combines into one value.
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','));
            if (t.IsPrimitive) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            // The value is written min~max; a single number such as 3 gives 3~3, because the first
            // and last parts are the same.
            if (t == typeof(FloatRange)) { float[] r = s.Split('~').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new FloatRange(r[0], r[r.Length - 1]); }
            // The remaining structs are read as comma-separated floats with optional parentheses;
            // for example, (1, 2, 3) gives 1, 2 and 3.
            float[] n = s.Trim('(', ')').Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            if (t == typeof(IntVec2)) return new IntVec2((int)n[0], (int)n[1]);
            if (t == typeof(IntVec3)) return new IntVec3((int)n[0], (int)n[1], (int)n[2]);
            if (t == typeof(UnityEngine.Vector2)) return new UnityEngine.Vector2(n[0], n[1]);
            if (t == typeof(UnityEngine.Vector3)) return new UnityEngine.Vector3(n[0], n[1], n[2]);
            // Alpha is 1 when only three parts are given.
            if (t == typeof(UnityEngine.Color)) return new UnityEngine.Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            throw new InvalidDataException("cannot read " + t.Name + " from " + s);
        }
    }
}
