/*
 * Draws a float field that never stores less than the attribute's min; with min 0, typing -3
 * stores 0.
 */
using UnityEngine;
using UnityEditor;

namespace MelreNix.Soundfield
{
    [CustomPropertyDrawer(typeof(MinFloat))]
    public class MinFloatPropertyDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty p, GUIContent label)
        {
            MinFloat m = (MinFloat)attribute;
            p.floatValue = Mathf.Max(EditorGUI.FloatField(position, label, p.floatValue), m.min);
        }
    }
}
