/*
 * The host example: does the Unity editor's part for the package on top of the stand-in. It loads
 * the runtime and editor assemblies in a Unity project folder, runs the [InitializeOnLoad] types,
 * collects the menu items and inspectors, and takes one typed command a line (see README).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class Host
{
    /// <summary>
    /// NonPublic and Static are included so that private callbacks such as OnGUI, OnDisable,
    /// OnDrawGizmos and OnSceneGUI, and static menu methods, are found by reflection.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    readonly Assembly runtime, editor;
    readonly Dictionary<string, MethodInfo> menus = new Dictionary<string, MethodInfo>();
    readonly List<Editor> editors = new List<Editor>();
    readonly StringBuilder output = new StringBuilder();
    /// <summary>
    /// Holds the last view drawn by Show. Edit redraws this view, so a set or press applies to
    /// whatever the previous inspect, window or mixer command showed.
    /// </summary>
    Action view;

    public Host(string projectFolder)
    {
        StandIn.Reset();
        Selection.objects = new Object[0];
        // After this, any relative file path opened by the loaded code resolves inside the project
        // folder.
        Environment.CurrentDirectory = Path.GetFullPath(projectFolder);
        runtime = Assembly.Load("msa_runtime");
        editor = Assembly.Load("MelreNix.Soundfield.Editor");
        foreach (Type type in editor.GetTypes())
        {
            // RunClassConstructor runs each marked type's static constructor once, at startup.
            // Only types in the editor assembly are scanned.
            if (type.IsDefined(typeof(InitializeOnLoadAttribute)))
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (MethodInfo method in type.GetMethods(Any))
                foreach (MenuItem item in method.GetCustomAttributes<MenuItem>())
                    menus[item.menuItem] = method;
        }
    }

    /// <summary>Runs one command line and returns what it showed.</summary>
    public string Do(string line)
    {
        output.Clear();
        // Only the first space splits the line. "add MLPointSource My Speaker" gives the command
        // "add" and keeps "MLPointSource My Speaker" whole for the command to split further.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        // Methods called through reflection wrap their exceptions in a TargetInvocationException,
        // so the inner message is reported when there is one. A failing command still returns the
        // log lines collected so far.
        try { Run(words[0], rest); }
        catch (Exception e) { output.AppendLine("error: " + (e.InnerException ?? e).Message); }
        StandIn.Log.ForEach(l => output.AppendLine(l));
        StandIn.Drawn.ForEach(l => output.AppendLine(l));
        // Both lists are cleared after copying, so each command's output holds only what that
        // command produced.
        StandIn.Log.Clear();
        StandIn.Drawn.Clear();
        return output.ToString();
    }

    void Run(string command, string rest)
    {
        switch (command)
        {
            case "menus": foreach (string path in menus.Keys) output.AppendLine(path); break;
            // An unknown path throws KeyNotFoundException, which Do reports as an error. Menu
            // methods are invoked as static methods with no parameters.
            case "menu": menus[rest].Invoke(null, null); break;
            case "new": new GameObject(rest); break;
            // The first word is the runtime type's simple name and the remainder is the object
            // name. For example, "MLPointSource Speaker A" adds an MLPointSource to "Speaker A".
            // An unknown type name makes First throw.
            case "add": Find(rest.Split(' ', 2)[1]).AddComponent(runtime.GetTypes().First(t => t.Name == rest.Split(' ')[0])); break;
            case "active": Find(rest.Split(' ', 2)[1]).SetActive(rest.StartsWith("on")); break;
            case "move":
                string[] words = rest.Split(' ');
                // The last three words are the coordinates and everything before them is the name,
                // so names may contain spaces: "Speaker A 1 2 3" moves "Speaker A" to (1, 2, 3).
                Find(string.Join(" ", words.SkipLast(3))).transform.position = Vector3.Parse(string.Join(" ", words.TakeLast(3)));
                break;
            case "scene": PrintScene(); break;
            case "select": Select(rest); break;
            case "inspect": Show(Inspect); break;
            case "windows": StandIn.Windows.ForEach(w => output.AppendLine(((EditorWindow)w).titleContent.text)); break;
            case "window":
                var window = StandIn.Windows.First(w => ((EditorWindow)w).titleContent.text == rest);
                Show(() => window.GetType().GetMethod("OnGUI", Any).Invoke(window, null));
                break;
            case "mixer": ShowMixer(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            // Only the first '=' splits, so the value may itself contain '='. A line without '='
            // throws an IndexOutOfRangeException, which Do reports.
            case "set": Edit(rest.Split('=', 2)[0].Trim(), rest.Split('=', 2)[1].Trim()); break;
            case "press": Edit(rest, "pressed"); break;
            case "tick": EditorApplication.update?.Invoke(); break;
            case "load": SceneManager.LoadScene(rest); break;
            case "play": EditorApplication.EnterPlaymode(); break;
            case "stop": EditorApplication.ExitPlaymode(); break;
            // Any argument other than "off", including none, turns cancelling on.
            case "cancel": StandIn.CancelProgress = rest != "off"; break;
            case "gizmos": DrawGizmos(); break;
            // The numbers are read as position (first three), Euler angles (next three) and size
            // (last three). Any missing group falls back to zero for position and rotation and to
            // one for size.
            case "capsule": MelreNix.Soundfield.MLEditor.DrawWireCapsule(Vector(rest, 0, 0), Rotation(rest), Vector(rest, 6, 1)); break;
            case "cylinder": MelreNix.Soundfield.MLEditor.DrawWireCilinder(Vector(rest, 0, 0), Rotation(rest), Vector(rest, 6, 1)); break;
            default: output.AppendLine("unknown command: " + command); break;
        }
    }

    /// <summary>
    /// Empty entries are dropped, so repeated spaces do no harm. Numbers use the invariant culture,
    /// so the decimal point is always '.'.
    /// </summary>
    static float[] Numbers(string text) => text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();

    static Vector3 Vector(string text, int at, float otherwise)
    {
        float[] n = Numbers(text);
        // A group is used only if all three of its numbers are present. For example, "1 2 3" with
        // at = 6 has too few numbers and gives (1, 1, 1) when otherwise is 1.
        return n.Length >= at + 3 ? new Vector3(n[at], n[at + 1], n[at + 2]) : Vector3.one * otherwise;
    }

    static Quaternion Rotation(string text)
    {
        Vector3 r = Vector(text, 3, 0);
        return Quaternion.Euler(r.x, r.y, r.z);
    }

    /// <summary>
    /// Passing true includes inactive objects, so commands can still find and reactivate them.
    /// </summary>
    static IEnumerable<GameObject> AllObjects() => Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject);

    /// <summary>
    /// If several objects share a name, the first one found is used.
    /// </summary>
    static GameObject Find(string name) => AllObjects().FirstOrDefault(g => g.name == name) ?? throw new ArgumentException("no object " + name);

    static Component[] ComponentsOf(GameObject go) => Object.FindObjectsOfType<Component>(true).Where(c => c.gameObject == go && c is not Transform).ToArray();

    void PrintScene()
    {
        Scene scene = SceneManager.GetActiveScene();
        output.AppendLine("Scene " + scene.name + (scene.isDirty ? " (modified)" : ""));
        foreach (GameObject root in scene.GetRootGameObjects()) PrintObject(root, 1);
    }

    void PrintObject(GameObject go, int depth)
    {
        // Components with hide flags are marked, so a listener created with DontSave shows as
        // "MLListener (DontSave)".
        var parts = ComponentsOf(go).Select(c => c.GetType().Name + (c.hideFlags != HideFlags.None ? " (" + c.hideFlags + ")" : ""));
        output.AppendLine(new string(' ', 2 * depth) + go.name + (go.activeSelf ? "" : " (inactive)") + ": " + string.Join(", ", parts));
        // Children are found by scanning every object for this parent, and the recursion prints
        // them one indent level deeper.
        foreach (GameObject child in AllObjects().Where(g => g.transform.parent == go.transform)) PrintObject(child, depth + 1);
    }

    /// <summary>Selects the named objects and opens an inspector for each component type they share.</summary>
    void Select(string names)
    {
        // The old editors get OnDisable before they are discarded, so any cleanup they do runs
        // before the new selection's editors are created.
        foreach (Editor old in editors) old.GetType().GetMethod("OnDisable", Any)?.Invoke(old, null);
        editors.Clear();
        GameObject[] selected = names.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n => Find(n.Trim())).ToArray();
        Selection.objects = selected;
        if (selected.Length == 0) return;
        foreach (Component first in ComponentsOf(selected[0]))
        {
            // The editor is matched only by the exact inspected type, not by base type.
            Type editorType = editor.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<CustomEditor>()?.inspectedType == first.GetType());
            Object[] targets = selected.Select(g => (Object)g.GetComponent(first.GetType())).ToArray();
            // A component type is skipped unless every selected object has it and an editor exists
            // for it.
            if (editorType == null || targets.Any(t => t == null)) continue;
            if (targets.Length > 1 && !editorType.IsDefined(typeof(CanEditMultipleObjects)))
                output.AppendLine(first.GetType().Name + ": multi-object editing not supported");
            else
                editors.Add(Editor.CreateEditor(targets, editorType));
        }
    }

    void Inspect()
    {
        foreach (Editor e in editors)
        {
            StandIn.Controls.Add("== " + e.target.GetType().Name + (e.targets.Length > 1 ? " (" + e.targets.Length + " objects)" : "") + " ==");
            // Resetting before each editor keeps one editor's GUI.enabled, GUI.changed or indent
            // level from carrying over to the next.
            Prepare();
            e.OnInspectorGUI();
        }
    }

    void ShowMixer(float id)
    {
        // The effect is created once and captured by the closure, so later set commands edit this
        // same effect and its ID stays visible.
        var effect = new MixerEffect();
        effect.SetFloatParameter("ID", id);
        // The first editor type deriving from IAudioEffectPluginGUI is used. If there is none,
        // First throws.
        Type guiType = editor.GetTypes().First(t => t.IsSubclassOf(typeof(IAudioEffectPluginGUI)));
        var gui = (IAudioEffectPluginGUI)Activator.CreateInstance(guiType);
        Show(() =>
        {
            StandIn.Controls.Add("== " + gui.Name + " by " + gui.Vendor + " ==");
            gui.OnGUI(effect);
            StandIn.Controls.Add("ID = " + effect.Parameters["ID"].ToString(CultureInfo.InvariantCulture));
        });
    }

    void DrawGizmos()
    {
        // FindObjectsOfType without true returns only active behaviours, so inactive sources draw
        // no gizmos. After that, the open inspectors get OnSceneGUI.
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            behaviour.GetType().GetMethod("OnDrawGizmos", Any)?.Invoke(behaviour, null);
        foreach (Editor e in editors)
            e.GetType().GetMethod("OnSceneGUI", Any)?.Invoke(e, null);
    }

    static void Prepare()
    {
        GUI.enabled = true;
        GUI.changed = false;
        EditorGUI.indentLevel = 0;
    }

    /// <summary>Makes the view current and draws it.</summary>
    void Show(Action draw)
    {
        view = draw;
        StandIn.Controls.Clear();
        Prepare();
        // The view is drawn once with empty control records, and those records become the
        // command's output.
        view();
        StandIn.Controls.ForEach(l => output.AppendLine(l));
    }

    /// <summary>Draws the current view once with the edit pending, then once more to show the result.</summary>
    void Edit(string target, string value)
    {
        // The edit is queued, and during the first draw the matching control takes it. If the
        // queue is still not empty afterwards, no control took the edit. The second draw through
        // Show then shows the values after the edit.
        if (view == null) throw new InvalidOperationException("nothing shown");
        StandIn.Edits.Add(new KeyValuePair<string, string>(target, value));
        StandIn.Controls.Clear();
        Prepare();
        view();
        if (StandIn.Edits.Count > 0) output.AppendLine("nothing to edit: " + target);
        StandIn.Edits.Clear();
        Show(view);
    }

    /// <summary>The audio effect that Unity's mixer hands to the plug-in GUI: its float parameters.</summary>
    class MixerEffect : IAudioEffectPlugin
    {
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();

        public bool SetFloatParameter(string name, float value)
        {
            // A repeated name overwrites the stored value. The result is always true.
            Parameters[name] = value;
            return true;
        }

        public bool GetFloatBuffer(string name, out float[] data, int numsamples)
        {
            // An unknown name gives numsamples zeros and returns false.
            data = Enumerable.Repeat(Parameters.TryGetValue(name, out float value) ? value : 0, numsamples).ToArray();
            return Parameters.ContainsKey(name);
        }
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // Without an argument, the current directory is used as the project folder.
        var host = new Host(args.Length > 0 ? args[0] : ".");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines and lines starting with '#' are skipped. Every other line is echoed
            // after "> " and followed by its output.
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Console.Write(host.Do(line));
        }
    }
}
