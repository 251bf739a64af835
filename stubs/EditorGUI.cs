// Stand-in for Unity: IMGUI controls, serialized properties, property drawers and Handles. Each
// control records what it draws in StandIn.Controls and returns the user's pending edit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CustomPropertyDrawer : Attribute
    {
        public readonly Type type;
        public readonly bool useForChildren;
        public CustomPropertyDrawer(Type type, bool useForChildren = false) { this.type = type; this.useForChildren = useForChildren; }
    }

    public class PropertyDrawer
    {
        public PropertyAttribute attribute { get; internal set; }
        public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label) { }
        public virtual float GetPropertyHeight(SerializedProperty property, GUIContent label) => 18;
    }

    public class SerializedObject
    {
        internal readonly Dictionary<string, object> pending = new Dictionary<string, object>();
        /// <summary>Values as first read from the first target; Update reads them again.</summary>
        internal readonly Dictionary<string, object> read = new Dictionary<string, object>();
        public Object[] targetObjects { get; }
        public Object targetObject => targetObjects[0];
        public bool isEditingMultipleObjects => targetObjects.Length > 1;

        public SerializedObject(Object[] objs) { targetObjects = objs; }

        /// <summary>Null unless each dotted segment names a public field.</summary>
        public SerializedProperty FindProperty(string propertyPath)
        {
            Type type = targetObject.GetType();
            FieldInfo field = null;
            foreach (string name in propertyPath.Split('.'))
            {
                // Unity's FindProperty also reaches private fields marked SerializeField. This
                // stub finds only public fields and returns null for anything else.
                field = type.GetField(name);
                if (field == null) return null;
                type = field.FieldType;
            }
            return new SerializedProperty(this, propertyPath, field);
        }

        public void Update() => read.Clear();

        public bool ApplyModifiedProperties()
        {
            foreach (var edit in pending)
            {
                read[edit.Key] = edit.Value;
                foreach (var target in targetObjects)
                    SerializedProperty.Write(target, edit.Key, edit.Value);
            }
            bool any = pending.Count > 0;
            pending.Clear();
            return any;
        }
    }

    public class SerializedProperty
    {
        internal readonly FieldInfo info;
        public SerializedObject serializedObject { get; }
        public string propertyPath { get; }

        internal SerializedProperty(SerializedObject owner, string path, FieldInfo field)
        {
            serializedObject = owner; propertyPath = path; this.info = field;
        }

        public string displayName
        {
            get
            {
                // Unity's display names also drop prefixes such as "m_" or a leading underscore.
                // This stub only capitalizes the first letter and puts a space before a capital
                // that follows a non-capital: "minDistance" gives "Min Distance", and
                // "_propertyDefinition" keeps its underscore.
                string name = info.Name;
                var text = new System.Text.StringBuilder(name.Substring(0, 1).ToUpperInvariant());
                for (int i = 1; i < name.Length; i++)
                    text.Append(char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]) ? " " + name[i] : name[i].ToString());
                return text.ToString();
            }
        }

        public SerializedProperty FindPropertyRelative(string relativePropertyPath) => serializedObject.FindProperty(propertyPath + "." + relativePropertyPath);

        static object Read(object obj, string path)
        {
            foreach (string name in path.Split('.')) obj = obj.GetType().GetField(name).GetValue(obj);
            return obj;
        }

        internal static void Write(object obj, string path, object value)
        {
            int dot = path.LastIndexOf('.');
            if (dot >= 0) obj = Read(obj, path.Substring(0, dot));
            obj.GetType().GetField(path.Substring(dot + 1)).SetValue(obj, value);
        }

        internal object value
        {
            get => serializedObject.pending.TryGetValue(propertyPath, out object v) || serializedObject.read.TryGetValue(propertyPath, out v) ? v
                : serializedObject.read[propertyPath] = Read(serializedObject.targetObject, propertyPath);
            set { if (!Equals(value, this.value)) serializedObject.pending[propertyPath] = value; }
        }

        public bool hasMultipleDifferentValues => serializedObject.targetObjects.Select(t => Read(t, propertyPath)).Distinct().Count() > 1;
        public bool boolValue { get => (bool)value; set => this.value = value; }
        public float floatValue { get => (float)value; set => this.value = value; }
    }

    public static class EditorGUI
    {
        static readonly Stack<bool> changeChecks = new Stack<bool>();
        static readonly HashSet<string> drawing = new HashSet<string>();
        static List<(Type target, Type drawer, bool children)> drawers;
        static int scannedAssemblies;
        public static int indentLevel;

        public static void BeginChangeCheck() { changeChecks.Push(GUI.changed); GUI.changed = false; }

        public static bool EndChangeCheck()
        {
            bool changed = GUI.changed;
            GUI.changed = changeChecks.Pop() || changed;
            return changed;
        }

        public struct DisabledScope : IDisposable
        {
            readonly bool wasEnabled;
            public DisabledScope(bool disabled) { wasEnabled = GUI.enabled; GUI.enabled = wasEnabled && !disabled; }
            public void Dispose() => GUI.enabled = wasEnabled;
        }

        public static float Slider(Rect position, GUIContent label, float value, float leftValue, float rightValue)
        {
            string edit = StandIn.Control("Slider", label.text, StandIn.Text(value) + " (" + StandIn.Text(leftValue) + " to " + StandIn.Text(rightValue) + ")");
            return edit == null ? value : Math.Clamp(StandIn.Float(edit), Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
        }

        public static float FloatField(Rect position, GUIContent label, float value) => EditorGUILayout.FloatField(label, value);

        /// <summary>
        /// Unity's PropertyField uses includeChildren and returns true when the property has
        /// children and is expanded. This stub ignores includeChildren and always returns false.
        /// </summary>
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label, bool includeChildren = false) => Draw(property, label);

        static Type DrawerFor(Type type)
        {
            var all = AppDomain.CurrentDomain.GetAssemblies();
            if (drawers == null || scannedAssemblies != all.Length)
            {
                scannedAssemblies = all.Length;
                drawers = all.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetCustomAttributes<CustomPropertyDrawer>().Select(c => (c.type, t, c.useForChildren))).ToList();
            }
            return drawers.Where(d => d.target == type).Select(d => d.drawer).FirstOrDefault()
                ?? drawers.Where(d => d.children && d.target.IsAssignableFrom(type)).Select(d => d.drawer).FirstOrDefault();
        }

        /// <summary>Hands the field to the drawer of its first attribute that has one, then of its type,
        /// skipping drawers already drawing it, so a drawer's own PropertyField reaches the next.</summary>
        internal static bool Draw(SerializedProperty property, GUIContent label)
        {
            label ??= new GUIContent(property.displayName);
            var candidates = property.info.GetCustomAttributes<PropertyAttribute>().Select(a => (a, DrawerFor(a.GetType())))
                .Append((null, DrawerFor(property.info.FieldType)));
            foreach (var (attribute, drawerType) in candidates)
            {
                string key = property.propertyPath + "/" + drawerType;
                if (drawerType == null || !drawing.Add(key)) continue;
                string outerPath = StandIn.Path;
                StandIn.Path = property.propertyPath;
                try
                {
                    var drawer = (PropertyDrawer)Activator.CreateInstance(drawerType);
                    drawer.attribute = attribute;
                    drawer.OnGUI(new Rect(), property, label);
                }
                finally { drawing.Remove(key); StandIn.Path = outerPath; }
                return false;
            }
            string path = StandIn.Path;
            StandIn.Path = property.propertyPath;
            try { DrawDefault(property, label); }
            finally { StandIn.Path = path; }
            return false;
        }

        static void DrawDefault(SerializedProperty property, GUIContent label)
        {
            object value = property.value;
            string shown = property.hasMultipleDifferentValues ? "—" : null;
            string edit;
            switch (value)
            {
                case bool b:
                    edit = StandIn.Control("Toggle", label.text, shown ?? StandIn.Text(b));
                    if (edit != null) property.value = bool.Parse(edit);
                    break;
                case float f:
                    edit = StandIn.Control("FloatField", label.text, shown ?? StandIn.Text(f));
                    if (edit != null) property.value = StandIn.Float(edit);
                    break;
                case Array a:
                    StandIn.Control("Array", label.text, "[" + string.Join(", ", a.Cast<object>().Select(StandIn.Text)) + "]", false);
                    break;
                default:
                    edit = StandIn.Control("Field", label.text, shown ?? StandIn.Text(value));
                    if (edit != null) property.value = Convert.ChangeType(edit, property.info.FieldType, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
        }
    }

    public static class EditorGUILayout
    {
        public static string TextField(string label, string text) => StandIn.Control("TextField", label, "\"" + text + "\"") ?? text;
        public static void LabelField(string label) => StandIn.Control("LabelField", label, null, false);
        /// <summary>
        /// Unity leaves a small gap here. This stub draws and records nothing, so separators never
        /// appear in the output.
        /// </summary>
        public static void Separator() { }

        public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) => EditorGUI.Draw(property, null);
        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) => EditorGUI.Draw(property, label);

        /// <summary>
        /// Unity uses toggleOnLabelClick to decide whether clicking the label toggles the foldout.
        /// This stub ignores it, and an edit of "open" or "true" opens the foldout.
        /// </summary>
        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick)
        {
            string edit = StandIn.Control("Foldout", content, foldout ? "open" : "closed");
            return edit == null ? foldout : edit == "open" || edit == "true";
        }

        public static void Slider(SerializedProperty property, float leftValue, float rightValue, GUIContent label)
        {
            string path = StandIn.Path;
            StandIn.Path = property.propertyPath;
            property.floatValue = EditorGUI.Slider(new Rect(), label, property.floatValue, leftValue, rightValue);
            StandIn.Path = path;
        }

        public static float FloatField(GUIContent label, float value)
        {
            string edit = StandIn.Control("FloatField", label.text, StandIn.Text(value));
            return edit == null ? value : StandIn.Float(edit);
        }

        public static int IntField(GUIContent label, int value)
        {
            string edit = StandIn.Control("IntField", label.text, value.ToString());
            return edit == null ? value : int.Parse(edit);
        }

        public static bool Toggle(GUIContent label, bool value)
        {
            string edit = StandIn.Control("Toggle", label.text, StandIn.Text(value));
            return edit == null ? value : bool.Parse(edit);
        }

        public static Enum EnumPopup(GUIContent label, Enum selected)
        {
            string edit = StandIn.Control("EnumPopup", label.text, selected.ToString());
            return edit == null ? selected : (Enum)Enum.Parse(selected.GetType(), edit);
        }

        public static Vector3 Vector3Field(string label, Vector3 value)
        {
            string edit = StandIn.Control("Vector3Field", label, value.ToString());
            return edit == null ? value : Vector3.Parse(edit);
        }

        /// <summary>An edit names the picked object, or None; inactive objects may be picked.</summary>
        public static Object ObjectField(GUIContent label, Object obj, Type objType, bool allowSceneObjects)
        {
            string edit = StandIn.Control("ObjectField", label.text, StandIn.Text(obj));
            if (edit == null) return obj;
            var picked = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(g => g.Tree()).FirstOrDefault(g => g.name == edit);
            return picked == null ? null : objType == typeof(GameObject) ? picked : picked.GetComponent(objType);
        }
    }

    public static class Handles
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public struct DrawingScope : IDisposable
        {
            readonly Matrix4x4 outer;
            public DrawingScope(Matrix4x4 matrix) { outer = Handles.matrix; Handles.matrix = matrix; }
            public void Dispose() => matrix = outer;
        }

        /// <summary>
        /// Unity draws these shapes in the scene view. This stub only records a text line, with the
        /// points already transformed by Handles.matrix.
        /// </summary>
        public static void DrawLine(Vector3 p1, Vector3 p2) => StandIn.Drawn.Add($"Handles.DrawLine {matrix.MultiplyPoint3x4(p1)} {matrix.MultiplyPoint3x4(p2)}");

        public static void DrawWireDisc(Vector3 center, Vector3 normal, float radius) =>
            StandIn.Drawn.Add($"Handles.DrawWireDisc {matrix.MultiplyPoint3x4(center)} normal {matrix.MultiplyVector(normal)} radius {StandIn.Text(radius)}");

        public static void DrawWireArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius) =>
            StandIn.Drawn.Add($"Handles.DrawWireArc {matrix.MultiplyPoint3x4(center)} normal {matrix.MultiplyVector(normal)} from {matrix.MultiplyVector(from)} angle {StandIn.Text(angle)} radius {StandIn.Text(radius)}");
    }
}
