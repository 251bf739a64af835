// Stand-in for Unity: the UnityEngine object model, scenes, math, resources, settings and logging
// that the package calls, doing the plain work in memory over the project folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the stand-in shows of Unity's screen: log, drawn shapes and IMGUI controls.</summary>
    public static class StandIn
    {
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Drawn = new List<string>();
        public static readonly List<string> Controls = new List<string>();
        /// <summary>Pending user edits: a control's label or property path, and the value typed.</summary>
        public static readonly List<KeyValuePair<string, string>> Edits = new List<KeyValuePair<string, string>>();
        public static readonly List<ScriptableObject> Windows = new List<ScriptableObject>();
        public static readonly HashSet<Object> Dirty = new HashSet<Object>();
        public static readonly Dictionary<string, bool> Prefs = new Dictionary<string, bool>();
        public static bool CancelProgress;
        internal static string Path = "";

        public static void Reset()
        {
            Log.Clear(); Drawn.Clear(); Controls.Clear(); Edits.Clear(); Windows.Clear(); Dirty.Clear(); Prefs.Clear();
            CancelProgress = false;
            UnityEditor.EditorApplication.Reset();
            SceneManager.active = new SceneData { name = "Untitled" };
        }

        public static string Text(object value)
        {
            if (value is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
            if (value is bool b) return b ? "true" : "false";
            if (value is Object o) return o ? o.name : "None";
            return value == null ? "None" : value.ToString();
        }

        /// <summary>Records a drawn control and hands back the edit aimed at it, if it can take one.</summary>
        internal static string Control(string kind, string label, string value, bool editable = true)
        {
            Controls.Add(new string(' ', 2 * UnityEditor.EditorGUI.indentLevel) + kind + " \"" + label + "\""
                + (Path.Length > 0 ? " [" + Path + "]" : "") + (value != null ? " = " + value : "") + (GUI.enabled ? "" : " (disabled)"));
            if (!editable || !GUI.enabled) return null;
            int i = Edits.FindIndex(e => e.Key == (label ?? "").Trim() || e.Key == Path);
            if (i < 0) return null;
            string edit = Edits[i].Value;
            Edits.RemoveAt(i);
            GUI.changed = true;
            return edit;
        }

        internal static float Float(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52 }

    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (var root in SceneManager.active.roots)
                foreach (var go in root.Tree())
                    if (includeInactive || go.activeInHierarchy)
                        found.AddRange(go.components.OfType<T>());
            return found.ToArray();
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is Component c && c is not Transform) { c.gameObject.components.Remove(c); c.destroyed = true; return; }
            if (obj is GameObject go)
            {
                go.transform.parent = null;
                SceneManager.active.roots.Remove(go);
                foreach (var o in go.Tree()) { o.destroyed = true; o.components.ForEach(x => x.destroyed = true); }
            }
        }

        public override string ToString() => name;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                else SceneManager.active.roots.Remove(gameObject);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                else if (!gameObject.destroyed) SceneManager.active.roots.Add(gameObject);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            SceneManager.active.roots.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(Tree().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()));
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            return instance;
        }
    }

    public abstract class PropertyAttribute : Attribute { }

    public static class Resources
    {
        /// <summary>Reads path.asset from any Resources folder of the project, setting the public fields its lines name.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = new[] { "Assets", "Packages" }.Where(Directory.Exists)
                .SelectMany(d => Directory.GetDirectories(d, "Resources", SearchOption.AllDirectories))
                .Select(d => System.IO.Path.Combine(d, path + ".asset")).FirstOrDefault(File.Exists);
            if (file == null) return null;
            var asset = ScriptableObject.CreateInstance(typeof(T));
            foreach (string line in File.ReadAllLines(file))
            {
                string[] pair = line.Split(':', 2);
                FieldInfo field = pair.Length == 2 ? typeof(T).GetField(pair[0].Trim()) : null;
                if (field == null) continue;
                string value = pair[1].Trim();
                field.SetValue(asset, field.FieldType == typeof(bool) ? value == "1" || value == "true"
                    : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            }
            asset.name = path;
            return (T)(Object)asset;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public static class AudioSettings
    {
        /// <summary>The spatializer chosen in ProjectSettings/AudioManager.asset, or "" when none is.</summary>
        public static string GetSpatializerPluginName()
        {
            const string file = "ProjectSettings/AudioManager.asset", key = "m_SpatializerPlugin:";
            if (!File.Exists(file)) return "";
            string line = File.ReadAllLines(file).FirstOrDefault(l => l.Trim().StartsWith(key));
            return line == null ? "" : line.Trim().Substring(key.Length).Trim();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => StandIn.Log.Add("Log: " + message);
        public static void LogWarning(object message) => StandIn.Log.Add("Warning: " + message);
        public static void LogError(object message) => StandIn.Log.Add("Error: " + message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) => StandIn.Drawn.Add($"Debug.DrawLine {start} {end} {color}");
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) => StandIn.Drawn.Add($"Gizmos.DrawWireSphere {center} radius {StandIn.Text(radius)} {color}");
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"RGBA({StandIn.Text(r)}, {StandIn.Text(g)}, {StandIn.Text(b)}, {StandIn.Text(a)})";
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", Round(x), Round(y), Round(z));
        static float Round(float v) => (float)Math.Round(v, 2) + 0f;
        public static Vector3 Parse(string text)
        {
            var parts = text.Split(new[] { ' ', ',', '(', ')' }, StringSplitOptions.RemoveEmptyEntries).Select(StandIn.Float).ToArray();
            return new Vector3(parts[0], parts[1], parts[2]);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Rotation by z, then x, then y degrees, as Unity applies Euler angles.</summary>
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    /// <summary>Kept as translation, rotation and scale, which is all that TRS builds.</summary>
    public struct Matrix4x4
    {
        Vector3 translation, scale;
        Quaternion rotation;
        public static Matrix4x4 identity => TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { translation = pos, rotation = q, scale = s };
        public Vector3 MultiplyVector(Vector3 v) => rotation * Vector3.Scale(scale, v);
        public Vector3 MultiplyPoint3x4(Vector3 v) => translation + MultiplyVector(v);
    }

    public class GUIContent
    {
        public string text, tooltip;
        public GUIContent() : this("", "") { }
        public GUIContent(string text) : this(text, "") { }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
    }

    public static class GUI
    {
        public static bool enabled = true, changed;
        public static Color backgroundColor = Color.white;
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void BeginHorizontal(string style) => StandIn.Control("Box", style, GUI.backgroundColor.ToString(), false);
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static void Label(string text) => StandIn.Control("Label", text, null, false);
        public static bool Button(string text) => Button(new GUIContent(text));
        public static bool Button(GUIContent content) => StandIn.Control("Button", content.text, null) != null;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public bool dirty;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal SceneData data;
        public string name => data.name;
        public bool isDirty => data.dirty;
        public GameObject[] GetRootGameObjects() => data.roots.ToArray();
    }

    public static class SceneManager
    {
        internal static SceneData active = new SceneData { name = "Untitled" };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { data = active };

        /// <summary>Opens an empty scene of that name in place of the active one.</summary>
        public static void LoadScene(string sceneName)
        {
            active = new SceneData { name = sceneName };
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
