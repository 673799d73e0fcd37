// Stand-in for the game host (UnityEngine): only what this program calls. Drawing, cameras and lights do nothing.
using System;

namespace UnityEngine
{
    public partial struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color32 Lerp(Color32 a, Color32 b, float t) => Color.Lerp(a, b, t);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255f));
    }

    public partial struct Color
    {
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
    }

    public partial struct Rect
    {
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect source) : this(source.x, source.y, source.width, source.height) { }
        public Vector2 min => new Vector2(x, y);
    }

    public partial struct Vector3
    {
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Angle(Vector3 from, Vector3 to) => Mathf.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
        public static Vector3 ClampMagnitude(Vector3 v, float maxLength) => v.magnitude > maxLength ? v.normalized * maxLength : v;
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) { Vector3 d = target - current; float m = d.magnitude; return m <= maxDistanceDelta || m == 0f ? target : current + d / m * maxDistanceDelta; }
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Vector3 SlerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            float angle = Angle(a, b) * Mathf.Deg2Rad, s = Mathf.Sin(angle);
            if (s < 1e-5f) return a + (b - a) * t;
            Vector3 dir = a.normalized * (Mathf.Sin((1f - t) * angle) / s) + b.normalized * (Mathf.Sin(t * angle) / s);
            return dir * Mathf.LerpUnclamped(a.magnitude, b.magnitude, t);
        }
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime) =>
            new Vector3(Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime, maxSpeed, deltaTime), Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime, maxSpeed, deltaTime), Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime, maxSpeed, deltaTime));
    }

    public partial struct Quaternion
    {
        /// <summary>
        /// Only the heading around the y axis is kept, so the height of forward is ignored. Unity's
        /// LookRotation also tilts up or down to face it.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward) => AngleAxis(Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, Vector3.up);
        /// <summary>
        /// Here upwards is ignored. Unity rolls the result to match it.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) => LookRotation(forward);
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z, a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    public static partial class Mathf
    {
        public static float Acos(float v) => (float)Math.Acos(v);
        public static float Min(params float[] values) => System.Linq.Enumerable.Min(values);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime, x = omega * deltaTime, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float maxChange = maxSpeed * smoothTime, change = Clamp(current - target, -maxChange, maxChange), originalTo = target;
            target = current - change;
            float temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (originalTo - current > 0f == output > originalTo) { output = originalTo; currentVelocity = (output - originalTo) / deltaTime; }
            return output;
        }
    }

    public static partial class Time
    {
        /// <summary>
        /// This is real time since the class started here. Unity's Time.time is scaled game time
        /// taken at the start of the frame.
        /// </summary>
        public static float time => realtimeSinceStartup;
    }

    public enum TextureFormat { ARGB32, RGB24, RGBA32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum CursorLockMode { None, Locked, Confined }
    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public enum KeyCode { None }

    public partial class Texture
    {
        public TextureWrapMode wrapMode;
    }

    public partial class Texture2D
    {
        public static Texture2D blackTexture = new Texture2D();
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        Color[] Pixels => pixels ??= new Color[width * height];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        /// <summary>
        /// Out-of-range coordinates throw here. Unity clamps or repeats them by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[y * width + x];
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        public Color32[] GetPixels32() => Array.ConvertAll(Pixels, c => (Color32)c);
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = null; return true; }
        /// <summary>
        /// This does nothing here. Unity copies pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply(bool updateMipmaps = true) { }
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
    }

    public partial class Material
    {
        public int renderQueue;
        public void SetTextureOffset(string name, Vector2 value) { }
        public void SetTextureScale(string name, Vector2 value) { }
    }

    public partial class MaterialPropertyBlock
    {
        public void SetColor(int nameID, Color value) { }
    }

    public partial class Mesh
    {
        public int vertexCount => vertices?.Length ?? 0;
    }

    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
    }

    public static partial class RenderSettings
    {
        public static Color ambientLight;
        public static float flareFadeSpeed, flareStrength;
        public static Material skybox;
    }

    public partial class Transform
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
    }

    public partial class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public partial class Behaviour : Component
    {
        public bool enabled = true;
    }

    public partial class MonoBehaviour : Behaviour { }

    public partial class GameObject : Object
    {
        public Transform transform = new Transform();
        public GameObject(string name) { this.name = name; }
        /// <summary>
        /// Each call returns a new component that the GameObject does not keep. Unity attaches it
        /// to the object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => new T { gameObject = this };
    }

    public partial class Light : Component
    {
        public LightType type;
        public LightShadows shadows;
        public float intensity = 1f;
    }

    public partial class Camera : Behaviour
    {
        public bool orthographic;
        public float fieldOfView = 60f, farClipPlane = 1000f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public Color backgroundColor;
        /// <summary>
        /// The point is returned unchanged here. Unity projects it through the camera into pixel
        /// coordinates.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public static partial class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static partial class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static partial class Input
    {
        /// <summary>
        /// This comes from the current GUI event here. Unity's Input.mousePosition has its origin
        /// at the bottom-left of the screen.
        /// </summary>
        public static Vector3 mousePosition => Event.current.mousePosition;
        public static bool GetMouseButton(int button) => (Event.current.type == EventType.MouseDown || Event.current.typeBeforeUse == EventType.MouseDown) && Event.current.button == button;
        /// <summary>
        /// This is the same as GetMouseButton here. In Unity it is true only on the frame the
        /// button goes down.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button);
    }

    public partial class Event
    {
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp;
    }

    public partial class GUIStyle { }

    public static partial class GUI
    {
        public static string focusedControl, nextControlName;
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void BeginClip(Rect position) { }
        public static void EndClip() { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void SetNextControlName(string name) => nextControlName = name;
        public static void FocusControl(string name) => focusedControl = name;
        public static string GetNameOfFocusedControl() => focusedControl ?? "";
        /// <summary>
        /// The text is returned unchanged, so typing has no effect here.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) => text;
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) => value;
    }

    public partial class TextEditor
    {
        public static string clipboard;
        public string text;
        public void SelectAll() { }
        /// <summary>
        /// This copies the whole text into a static string, ignoring selection. Unity copies the
        /// selected text to the system clipboard.
        /// </summary>
        public void Copy() => clipboard = text;
    }
}
