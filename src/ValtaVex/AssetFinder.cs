/*
 * Finds assets in the loaded bundles of Assets.AssetLibrary by matching a substring against each
 * bundle's asset names. Get returns the first match in bundle order and caches it per type T and
 * request string, while GetAllFrom lazily yields every match and caches nothing. Get works only on
 * Unity's main thread and otherwise returns default at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public static class AssetFinder<T> where T : class
    {
        /// <summary>
        /// Keys are the request strings exactly as passed, so "Ore" and "ore" are cached separately
        /// even though both match the same lowercase asset names.
        /// </summary>
        public static readonly Dictionary<string, T> asses = new Dictionary<string, T>();

        public static T Get(string req, bool complain = true)
        {
            if (!UnityData.IsInMainThread)
            {
                if (complain)
                {
                    Log.Warning("Tried to load asset from main thread");
                }

                return default(T);
            }

            try
            {
                if (asses.TryGetValue(req, out var val)) return val;


                // The bundle list is copied before the loop, so the search walks a fixed snapshot
                // of it.
                foreach (AssetBundle assbund in Assets.AssetLibrary.ToList())
                {
                    var match = assbund.GetAllAssetNames()
                        .FirstOrDefault(x => x.Contains(req.ToLower()));
                    if (match != null)
                    {
                        var found = assbund.LoadAsset<Object>(match);
                        if (found != null)
                        {
                            if (found is Texture2D tex) tex.filterMode = FilterMode.Trilinear;

                            // If the asset is not a T, this cast throws, and the catch below logs
                            // the exception and returns default.
                            asses.Add(req, (T) (object) found);

                            return (T) (object) found;
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                Log.Warning(err.ToString());
                return default(T);
            }

            if (complain)
            {
                Log.Warning("Failed to find asset " + req);
            }

            return null;
        }

        public static IEnumerable<T> GetAllFrom(string req)
        {
            foreach (AssetBundle lib in Assets.AssetLibrary)
            {
                // Nothing loads until the caller enumerates the result, and each enumeration loads
                // the assets again.
                foreach (var s in lib.GetAllAssetNames().Where(x => x.Contains(req.ToLower())))
                {
                    var found = lib.LoadAsset<Object>(s);
                    if (found != null)
                    {
                        if (found is Texture2D tex) tex.mipMapBias = -0.5f;

                        yield return (T) (object) found;
                    }
                }
            }
        }
    }
}
