// Stand-in for the game host (Verse): only what this program calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public partial class GraphicData
    {
        public string texPath;
        public Type graphicClass = typeof(Graphic_Single);
        public Vector2 drawSize = Vector2.one;
        public Color color = Color.white;
        public LinkDrawerType linkType;
        public LinkFlags linkFlags;
        public Graphic cachedGraphic;
        /// <summary>
        /// Ignores linkType and any shader setting. For a Basic linkType the game wraps the graphic
        /// in a linked graphic; here a plain graphic of graphicClass comes back.
        /// </summary>
        public Graphic Graphic => cachedGraphic ??= GraphicDatabase.Get(graphicClass, texPath, ShaderDatabase.Cutout, drawSize, color, Color.white);
    }

    public enum LinkDrawerType { None, Basic }

    [Flags] public enum LinkFlags { None = 0, Custom1 = 1, Custom2 = 2, Custom3 = 4, Custom4 = 8 }

    public partial class Graphic
    {
        public string path;
        public Vector2 drawSize = Vector2.one;
        public Color color = Color.white;
        public Material mat = BaseContent.BadMat;
        public virtual Material MatSingle => mat;
        public virtual void Init(string path, Vector2 drawSize, Color color) { this.path = path; this.drawSize = drawSize; this.color = color; }
        public virtual void Draw(Vector3 loc, Rot4 rot, Thing thing, float extraRotation = 0f) { }
        public virtual void Print(SectionLayer layer, Thing thing, float extraRotation) => Printer_Plane.PrintPlane(layer, thing.TrueCenter(), drawSize, MatSingle, extraRotation);
        public virtual Graphic GetColoredVersion(Shader newShader, Color newColor, Color newColorTwo) => this;
    }

    public partial class Graphic_Single : Graphic { }

    public static partial class GraphicDatabase
    {
        public static Graphic Get<T>(string path) where T : Graphic, new() => Get(typeof(T), path, ShaderDatabase.Cutout, Vector2.one, Color.white, Color.white);
        public static Graphic Get<T>(string path, Shader shader) where T : Graphic, new() => Get(typeof(T), path, shader, Vector2.one, Color.white, Color.white);
        public static Graphic Get<T>(string path, Shader shader, Vector2 drawSize, Color color) where T : Graphic, new() => Get(typeof(T), path, shader, drawSize, color, Color.white);
        public static Graphic Get(Type graphicClass, string path, Shader shader, Vector2 drawSize, Color color, Color colorTwo)
        {
            // Builds a new Graphic on every call, where the game caches graphics and returns the
            // same instance for an equal request.
            var g = (Graphic)Activator.CreateInstance(graphicClass);
            g.Init(path, drawSize, color);
            return g;
        }
    }

    public static partial class ShaderDatabase
    {
        public static Shader Cutout = new Shader(), Transparent = new Shader(), MetaOverlay = new Shader(), CutoutComplex = new Shader(), TransparentPostLight = new Shader(), MoteGlow = new Shader();
    }

    public static partial class BaseContent
    {
        public static readonly Texture2D BadTex = new Texture2D(), WhiteTex = new Texture2D(), ClearTex = new Texture2D();
        public static readonly Material BadMat = new Material(), ClearMat = new Material();
        public static readonly Graphic BadGraphic = new Graphic_Single();
        public const string PlaceholderImagePath = "PlaceholderImage";
    }

    public static partial class ContentFinder<T> where T : class
    {
        public static T Get(string itemPath, bool reportFailure = true)
        {
            if (itemPath != null) foreach (ModContentPack pack in System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(LoadedModManager.runningModClasses, m => m.Content))) if (new ModContentHolder<T>(pack).Get(itemPath) is T found) return found;
            // A path found in no mod gives a new blank object named after the path, never null.
            // The game returns null and, with reportFailure, logs an error.
            if (typeof(T) == typeof(Texture2D)) return new Texture2D { name = itemPath } as T;
            if (typeof(T) == typeof(AudioClip)) return new AudioClip { name = itemPath } as T;
            return Activator.CreateInstance<T>();
        }
        /// <summary>
        /// Always empty, while the game enumerates every loaded asset under the folder.
        /// </summary>
        public static IEnumerable<T> GetAllInFolder(string folderPath) { yield break; }
    }

    public partial class ModContentHolder<T> where T : class
    {
        public ModContentPack mod;
        public Dictionary<string, T> contentList = new Dictionary<string, T>();
        public ModContentHolder(ModContentPack mod) { this.mod = mod; }
        public T Get(string path) => contentList.TryGetValue(path, out T v) ? v : null;
        public IEnumerable<T> GetAllUnderPath(string pathRoot)
        {
            foreach (var kv in contentList) if (kv.Key.StartsWith(pathRoot)) yield return kv.Value;
        }
    }

    public static partial class MaterialPool
    {
        public static Material MatFrom(string texPath) => new Material { name = texPath, mainTexture = ContentFinder<Texture2D>.Get(texPath) };
        public static Material MatFrom(string texPath, Shader shader) => new Material { name = texPath, shader = shader, mainTexture = ContentFinder<Texture2D>.Get(texPath) };
        public static Material MatFrom(string texPath, Shader shader, Color color) => new Material { name = texPath, shader = shader, color = color, mainTexture = ContentFinder<Texture2D>.Get(texPath) };
        public static Material MatFrom(Texture2D tex) => new Material { mainTexture = tex };
    }

    public static partial class FadedMaterialPool
    {
        public static Material FadedVersionOf(Material sourceMat, float alpha) => new Material(sourceMat) { color = sourceMat.color * alpha };
    }

    public static partial class SolidColorMaterials
    {
        public static Material SimpleSolidColorMaterial(Color col, bool renderQueue = false) => new Material { color = col };
    }

    public static partial class MeshPool
    {
        public static readonly Mesh plane10 = new Mesh(), plane05 = new Mesh(), plane20 = new Mesh();
        public static Mesh GridPlane(Vector2 size) => new Mesh();
    }

    public static partial class UnityData
    {
        public static bool IsInMainThread => true;
    }

    public static partial class VersionControl
    {
        public static string CurrentVersionStringWithoutBuild => "1.4";
    }

    public static partial class TexButton
    {
        public static readonly Texture2D Info = new Texture2D();
    }

    public abstract partial class PlaceWorker
    {
        public virtual AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map, Thing thingToIgnore = null, Thing thing = null) => AcceptanceReport.WasAccepted;
        public virtual void DrawGhost(ThingDef def, IntVec3 center, Rot4 rot, Color ghostCol, Thing thing = null) { }
        public virtual bool ForceAllowPlaceOver(BuildableDef other) => false;
    }

    public partial struct AcceptanceReport
    {
        public string reasonText;
        public bool acceptedInt;
        public AcceptanceReport(string reasonText) { this.reasonText = reasonText; acceptedInt = false; }
        public bool Accepted => acceptedInt;
        public string Reason => reasonText;
        public static AcceptanceReport WasAccepted => new AcceptanceReport { acceptedInt = true };
        public static AcceptanceReport WasRejected => new AcceptanceReport("");
        public static implicit operator AcceptanceReport(bool value) => value ? WasAccepted : WasRejected;
        public static implicit operator AcceptanceReport(string value) => new AcceptanceReport(value);
        public static implicit operator AcceptanceReport(TaggedString value) => new AcceptanceReport(value.RawText);
    }
}
