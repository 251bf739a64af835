/*
 * Draws a field disabled while another bool field, found by name from the root of the same object,
 * equals the attribute's active value. With active true and that bool true the field is greyed
 * out, and if the named field is missing it stays enabled.
 */
using UnityEngine;
using UnityEditor;

namespace MelreNix.Soundfield
{
    [CustomPropertyDrawer(typeof(DisableIfPropertyIsActive))]
    public class DisableIfPropertyIsActiveDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty p, GUIContent label)
        {
            DisableIfPropertyIsActive activeProperty = (DisableIfPropertyIsActive)attribute;

            SerializedProperty targetProperty = p.serializedObject.FindProperty(activeProperty.target);

            bool targetEnabled = true;
            bool initialState = GUI.enabled;
            if (targetProperty != null)
            {
                targetEnabled = !(targetProperty.boolValue == activeProperty.active);
            }

            GUI.enabled = targetEnabled;
            EditorGUI.PropertyField(position, p, label, true);
            // Restoring the earlier GUI.enabled keeps the fields drawn after this one unaffected.
            GUI.enabled = initialState;
        }
    }
}
