/*
 * Runs at startup through its static constructor and builds a set of Defx objects from the bundle
 * XML text assets under "Assets/PlanetFeatures/". Each child of a document's root element is
 * matched by its element name to a type, then deserialized with XmlSerializer. The bundles must
 * already be loaded into Assets.AssetLibrary when this class initializes, otherwise the set stays
 * empty. Callers read the results through DefsToGoInDatabase<T>, which filters by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Verse;

namespace ValtaVex
{
    [StaticConstructorOnStartup]
    public class MarsDatabase
    {
        /// <summary>
        /// Filled only by LoadMarsDatabase.
        /// </summary>
        public static HashSet<Defx> AllDefx = new HashSet<Defx>();

        /// <summary>
        /// Keys are whichever form succeeded, either "ValtaVex."-prefixed or bare, exactly as
        /// requested.
        /// </summary>
        public static Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        public static XDocument CustomXML;

        static MarsDatabase()
        {
            LoadMarsDatabase();
        }

        public static IEnumerable<T> DefsToGoInDatabase<T>()
        {
            return AllDefx.OfType<T>();
        }

        public static Defx Deserialize(Type type, XElement element)
        {
            // A new serializer is built on each call. XmlSerializer throws if the element's name
            // does not match the type's XML root name.
            var serializer = new XmlSerializer(type);
            return (Defx) serializer.Deserialize(element.CreateReader());
        }
        public static T Deserialize<T>(XElement element)
        {
             
                // If no type matches the element name, getTypeByName returns null and the
                // XmlSerializer constructor throws.
                var serializer = new XmlSerializer(getTypeByName(element.Name.ToString()));
                return (T) serializer.Deserialize(element.CreateReader());
         }
        /// <summary>
        /// Within each assembly, "ValtaVex."-prefixed names are tried before bare ones, ignoring case,
        /// before moving to the next assembly. Only successful lookups are cached, so an unknown
        /// name rescans every assembly each time.
        /// </summary>
        public static Type getTypeByName(string className)
        {
            var name = "ValtaVex." + className;

            if (typeCache.ContainsKey(name)) return typeCache[name];

            if (typeCache.ContainsKey(className)) return typeCache[className];
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var tt = assembly.GetType(name, false, true);
                if (tt != null)
                {
                    typeCache.Add(name, tt);
                    return tt;
                }

                tt = assembly.GetType(className, false, true);
                if (tt != null)
                {
                    typeCache.Add(className, tt);
                    return tt;
                }
            }

            return null;
        }

        public static void LoadMarsDatabase()
        {
            try
            {
                var totallist = Assets.XmlAssetsFrom("Assets/PlanetFeatures/").ToList();

                // Each document has its own try block, so an exception stops only the rest of that
                // document. Elements already added from it stay in AllDefx.
                foreach (var pfd in totallist.ToList())
                    try
                    {
                        if (pfd.Root == null) continue;
                        foreach (var element in pfd.Root.Elements())
                        {
                            // For example, a <country> element resolves to ValtaVex.country. An
                            // unknown name is logged and its element is skipped.
                            var type = getTypeByName(element.Name.ToString());
                            if (type != null)
                            {
                                var jobj = Deserialize(type, element);
                                AllDefx.Add(jobj);
                            }
                            else
                            {
                                Log.Error("could not find type for: " + element.Name);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error deserializing xml :" + ex);
                    }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
    }
}
