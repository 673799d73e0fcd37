// Stand-in for the game host (UnityEngine): only what this program calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        public string name;
        public static implicit operator bool(Object o) => o != null;
        /// <summary>
        /// Destroy does nothing here, so the object still converts to true afterwards. In Unity a
        /// destroyed object converts to false.
        /// </summary>
        public static void Destroy(Object obj) { }
    }

    public partial class Texture : Object { public int width = 64, height = 64; public FilterMode filterMode; public float mipMapBias; }
    public partial class Texture2D : Texture
    {
        public static Texture2D whiteTexture = new Texture2D();
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public partial class Shader : Object { }
    public partial class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
        public Material() { }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; shader = source.shader; name = source.name; }
    }
    public partial class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
    }
    public partial class TextAsset : Object { public string text; }
    public partial class AudioClip : Object { }

    // A bundle here is an XML file: <AssetBundle><asset name="assets/x/y.txt">text</asset>...</AssetBundle>; art loads as blank placeholders.
    public partial class AssetBundle : Object
    {
        public Dictionary<string, string> assets = new Dictionary<string, string>();
        public static AssetBundle LoadFromFile(string path)
        {
            System.Xml.Linq.XElement root;
            try { root = System.Xml.Linq.XElement.Load(path); }
            catch (Exception) { return null; }
            if (root.Name != "AssetBundle") return null;
            var bundle = new AssetBundle { name = System.IO.Path.GetFileName(path) };
            foreach (var a in root.Elements("asset")) bundle.assets[a.Attribute("name").Value.ToLower()] = a.Value;
            return bundle;
        }
        public string[] GetAllAssetNames() => new List<string>(assets.Keys).ToArray();
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name.ToLower(), out string text)) return null;
            string ext = System.IO.Path.GetExtension(name).ToLower();
            Object asset = ext == ".mat" ? new Material { mainTexture = new Texture2D() } : ext == ".shader" ? new Shader() : ext == ".png" || ext == ".psd" || ext == ".jpg" ? new Texture2D()
                : ext == ".wav" || ext == ".ogg" ? new AudioClip() : new TextAsset { text = text };
            asset.name = name;
            return asset as T;
        }
    }

    public static partial class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

    public static partial class Application
    {
        /// <summary>
        /// This is a fixed, assignable value here. Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static List<string> openedURLs = new List<string>();
        /// <summary>
        /// URLs are only recorded here. Unity opens them with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => openedURLs.Add(url);
    }

    public static partial class Time
    {
        public static float realtimeSinceStartup => (float)(DateTime.Now - start).TotalSeconds;
        static readonly DateTime start = DateTime.Now;
        /// <summary>
        /// This is a fixed sixtieth of a second here. Unity gives the last frame's real duration.
        /// </summary>
        public static float deltaTime = 1f / 60f;
    }

    public enum EventType { MouseDown, MouseUp, Repaint, Layout, KeyDown, Used }

    public partial class Event
    {
        public static Event current = new Event { type = EventType.Repaint };
        public EventType type;
        public Vector2 mousePosition;
        public int button;
        public EventType typeBeforeUse = EventType.Used;
        public void Use() { typeBeforeUse = type; type = EventType.Used; }
    }

    public static partial class GUI
    {
        public static Color color = Color.white;
    }
}
