// Stand-in for Unity: the UnityEditor API that the package calls (editors, windows, menus,
// play mode, selection, dialogs, preferences, scene dirtying, package list, mixer plug-in GUI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEditor : Attribute
    {
        public readonly Type inspectedType;
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CanEditMultipleObjects : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class MenuItem : Attribute
    {
        public readonly string menuItem;
        public MenuItem(string itemName) { menuItem = itemName; }
    }

    public class Editor : ScriptableObject
    {
        public Object[] targets { get; private set; }
        public Object target => targets[0];
        public SerializedObject serializedObject { get; private set; }
        public virtual void OnInspectorGUI() { }

        /// <summary>Builds the inspector of that type over the targets and runs its OnEnable.</summary>
        public static Editor CreateEditor(Object[] targetObjects, Type editorType)
        {
            var editor = (Editor)CreateInstance(editorType);
            editor.targets = targetObjects;
            editor.serializedObject = new SerializedObject(targetObjects);
            editorType.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(editor, null);
            return editor;
        }
    }

    public class EditorWindow : ScriptableObject
    {
        public Rect position;
        public GUIContent titleContent = new GUIContent();

        public void Show()
        {
            if (titleContent.text.Length == 0) titleContent.text = GetType().Name;
            if (!StandIn.Windows.Contains(this)) StandIn.Windows.Add(this);
        }

        public static EditorWindow GetWindow(Type t, bool utility, string title)
        {
            var window = (EditorWindow)StandIn.Windows.FirstOrDefault(t.IsInstanceOfType) ?? (EditorWindow)CreateInstance(t);
            window.titleContent.text = title;
            window.Show();
            return window;
        }
    }

    public enum PlayModeStateChange { EnteredEditMode, ExitingEditMode, EnteredPlayMode, ExitingPlayMode }

    public static class EditorApplication
    {
        public static Action update;
        public static event Action<PlayModeStateChange> playModeStateChanged;
        public static bool isPlaying { get; private set; }
        public static bool isPlayingOrWillChangePlaymode { get; private set; }

        internal static void Reset() { update = null; isPlaying = isPlayingOrWillChangePlaymode = false; }

        public static void EnterPlaymode()
        {
            isPlayingOrWillChangePlaymode = true;
            playModeStateChanged?.Invoke(PlayModeStateChange.ExitingEditMode);
            isPlaying = true;
            playModeStateChanged?.Invoke(PlayModeStateChange.EnteredPlayMode);
        }

        public static void ExitPlaymode()
        {
            isPlayingOrWillChangePlaymode = false;
            playModeStateChanged?.Invoke(PlayModeStateChange.ExitingPlayMode);
            isPlaying = false;
            playModeStateChanged?.Invoke(PlayModeStateChange.EnteredEditMode);
        }
    }

    public static class Selection
    {
        static Object[] selected = new Object[0];
        public static Action selectionChanged;
        public static Object[] objects { get => selected; set { selected = value; selectionChanged?.Invoke(); } }
        public static GameObject[] gameObjects => selected.OfType<GameObject>().ToArray();
        public static GameObject activeGameObject => gameObjects.FirstOrDefault();
    }

    public static class AssetDatabase
    {
        public static void DisallowAutoRefresh() { }
        public static void AllowAutoRefresh() { }
    }

    public static class EditorUtility
    {
        public static bool DisplayCancelableProgressBar(string title, string info, float progress)
        {
            StandIn.Log.Add($"Progress: {title} {info} ({progress * 100:0}%)");
            return StandIn.CancelProgress;
        }

        public static void ClearProgressBar() => StandIn.Log.Add("Progress cleared");

        public static bool DisplayDialog(string title, string message, string ok)
        {
            StandIn.Log.Add($"Dialog: {title}: {message} [{ok}]");
            return true;
        }

        public static void SetDirty(Object target) => StandIn.Dirty.Add(target);
    }

    public static class EditorPrefs
    {
        public static bool HasKey(string key) => StandIn.Prefs.ContainsKey(key);
        public static bool GetBool(string key) => StandIn.Prefs.TryGetValue(key, out bool value) && value;
        public static void SetBool(string key, bool value) => StandIn.Prefs[key] = value;
    }

    public interface IAudioEffectPlugin
    {
        bool SetFloatParameter(string name, float value);
        bool GetFloatBuffer(string name, out float[] data, int numsamples);
    }

    public abstract class IAudioEffectPluginGUI
    {
        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract string Vendor { get; }
        public abstract bool OnGUI(IAudioEffectPlugin plugin);
    }
}

namespace UnityEditor.SceneManagement
{
    public static class EditorSceneManager
    {
        public static bool MarkSceneDirty(Scene scene) => scene.data.dirty = true;
    }
}

namespace UnityEditor.PackageManager
{
    public enum StatusCode { InProgress, Success, Failure }

    public class Error
    {
        public string message { get; internal set; }
    }

    public class PackageInfo
    {
        public string name { get; internal set; }
        public string version { get; internal set; }
    }

    public static class Client
    {
        public static Requests.ListRequest List() => new Requests.ListRequest();
    }
}

namespace UnityEditor.PackageManager.Requests
{
    /// <summary>Completes on the next editor tick with the packages of the project's Packages folder.</summary>
    public class ListRequest
    {
        public bool IsCompleted { get; private set; }
        public StatusCode Status { get; private set; }
        public Error Error { get; private set; }
        public PackageInfo[] Result { get; private set; }

        internal ListRequest() { EditorApplication.update += Run; }

        void Run()
        {
            EditorApplication.update -= Run;
            try
            {
                Result = Directory.GetDirectories("Packages").Select(d => Path.Combine(d, "package.json")).Where(File.Exists).Select(file =>
                {
                    var root = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
                    return new PackageInfo { name = root.GetProperty("name").GetString(), version = root.GetProperty("version").GetString() };
                }).ToArray();
                Status = StatusCode.Success;
            }
            catch (Exception e)
            {
                Error = new Error { message = e.Message };
                Status = StatusCode.Failure;
            }
            IsCompleted = true;
        }
    }
}
