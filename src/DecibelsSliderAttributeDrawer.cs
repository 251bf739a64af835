/*
 * Draws a float Property as a slider in decibels while the stored value stays linear. The
 * definition's linear min, max and current value are converted to dB for the slider, and the
 * chosen dB value is converted back and written to the Property and to the other selected targets.
 * After a change, a method named by the attribute can be called on the target.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Linq;
using System.Reflection;

namespace MelreNix.Soundfield
{
    [CustomPropertyDrawer(typeof(DecibelsSliderAttribute))]
    public class DecibelsSliderAttributeDrawer : MLPropertyDrawer
    {
        /// <summary>
        /// Reused on each call, so its text and tooltip are overwritten on every draw.
        /// </summary>
        GUIContent newLabel = new GUIContent();

        public override void OnGUI(Rect position, SerializedProperty prop, GUIContent label)
        {
            DecibelsVolumeSlider(position, label.text, prop);
        }

        void DecibelsVolumeSlider(Rect rect, string label, SerializedProperty volume)
        {
            var propertyBaseAttribute = attribute as PropertyBaseAttribute;
            if (propertyBaseAttribute != null && propertyBaseAttribute.label != null && propertyBaseAttribute.label.Length > 0)
                label = propertyBaseAttribute.label;

            EditorGUI.BeginChangeCheck();
            var property = GetValue(volume) as Property<float>;

            var definition = property._propertyDefinition;

            // The slider range comes from the Property's definition, not from the attribute, so
            // each field's limits are set where the Property is defined.
            float min = Utils.LinearToDB(definition.min);
            float max = Utils.LinearToDB(definition.max);

            // The definition's label wins over the attribute's or the caller's, and " (dB)" is
            // appended in every case.
            if (definition.label != null && definition.label.Length > 0)
                newLabel.text = definition.label + " (dB)";
            else
                newLabel.text = label + " (dB)";

            if (definition.tooltip != null && definition.tooltip.Length > 0)
                newLabel.tooltip = definition.tooltip;
            else
                newLabel.tooltip = propertyBaseAttribute.tooltip;

            float dbValue = Utils.LinearToDB(property.Value);
            float newDbValue = EditorGUI.Slider(rect, newLabel, dbValue, min, max);

            // Only a slider moved off the stored value's dB is written to the Property and copied
            // to the other selected targets, as the round trip through dB may change the float.
            if (newDbValue != dbValue)
            {
                float newValue = Utils.DBToLinear(newDbValue);
                property.Value = newValue;
                CheckApplyMultiEditingChanges(volume, newValue);
            }

            if (EditorGUI.EndChangeCheck())
            {
                if (propertyBaseAttribute != null && propertyBaseAttribute.postEditChangeProperty != null && propertyBaseAttribute.postEditChangeProperty.Length > 0)
                {
                    // Takes the first instance method of any visibility with the attribute's name;
                    // it is called only if it takes exactly one parameter, and it receives the
                    // Property itself.
                    MethodInfo methodInfo = volume.serializedObject.targetObject.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(m => m.Name == propertyBaseAttribute.postEditChangeProperty).FirstOrDefault();

                    if (methodInfo != null && methodInfo.GetParameters().Count() == 1)
                    {
                        property = (Property<float>)methodInfo.Invoke(volume.serializedObject.targetObject, new object[] { property });
                    }
                }
            }

        }
    }
}
