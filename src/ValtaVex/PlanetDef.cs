/*
 * Holds a planet's data and builds its display pieces on demand. Features are gathered from
 * MarsDatabase by a case-insensitive match between each feature's target and the planet's label.
 * Surface and cloud materials are created on first use and cached on the def.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace ValtaVex
{
    public class PlanetDef : SpaceObjectDef
    {
        public string CloudTexturePath = "";

        public string LightTexturePath = "";

        public bool Playable;

        public float Diameter = 1f;

        public float Gravity = 1f;

        public float Atmosphere = 1f;

        public List<ThingDef> RockTypes = new List<ThingDef>();

        private HashSet<feature> Features;

        public HashSet<feature> GetFeatures 
        {
            get
            {
                // Null means not built yet. An empty result is cached as well, so the search runs
                // once per def.
                if (Features == null) Features = MarsDatabase.AllDefx.OfType<feature>().Where(x => x.target.ToLower() == label.ToLower()).ToHashSet();
                return Features;
            }
        }

        internal static PlanetDef Named(string name)
        {
            return DefDatabase<PlanetDef>.GetNamed(name);
        }

        private Material CsurfaceMat;
        private Material CcloudMat;
        public Material SurfaceMat 
        {
            get
            {
                if (CsurfaceMat == null)
                {
                    // A copy of the shared PlanetMat material, so setting this planet's texture
                    // leaves the other planets unchanged.
                    CsurfaceMat = new Material(AssetFinder<Material>.Get("PlanetMat.mat"));
                    CsurfaceMat.mainTexture = AssetFinder<Texture2D>.Get(this.texture);
                }
                return CsurfaceMat;
            }
        }
        public Material CloudMat => CcloudMat ?? (CcloudMat = MaterialPool.MatFrom(this.CloudTexturePath, ShaderDatabase.WorldOverlayTransparent));
    }
}
