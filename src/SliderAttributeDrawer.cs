/*
 * Draws a float Property as a slider whose range comes from the Property's definition. With the
 * DecibelVolume type the min, max and value are shown in dB and the result is converted back to
 * linear; otherwise they are used as they are. A changed value is written to the Property and the
 * other selected targets, and then a method named by the attribute may be called on the target.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Linq;
using System.Reflection;

namespace MelreNix.Soundfield
{
    [CustomPropertyDrawer(typeof(SliderAttribute))]
    public class SliderAttributeDrawer : MLPropertyDrawer
    {
        GUIContent newLabel = new GUIContent();

        public override void OnGUI(Rect position, SerializedProperty prop, GUIContent label)
        {
            var propertyBaseAttribute = attribute as PropertyBaseAttribute;
            if (propertyBaseAttribute != null && propertyBaseAttribute.label != null && propertyBaseAttribute.label.Length > 0)
                label.text = propertyBaseAttribute.label;

            EditorGUI.BeginChangeCheck();
            var property = GetValue(prop) as Property<float>;
            var slider = attribute as SliderAttribute;

            var definition = property._propertyDefinition;

            if (definition.label != null && definition.label.Length > 0)
                newLabel.text = definition.label;
            else
                newLabel.text = label.text;

            if (definition.tooltip != null && definition.tooltip.Length > 0)
                newLabel.tooltip = definition.tooltip;
            else
                newLabel.tooltip = slider.tooltip;

            // Both branches yield a linear value, so the comparison and the write below work in
            // the stored units.
            float newValue = 0.0f;
            if (slider.type == SliderAttributeType.DecibelVolume)
            {
                // An unmoved slider keeps the stored value, which the round trip through dB may change.
                float dbValue = Utils.LinearToDB(property.Value);
                float newDbValue = EditorGUI.Slider(position, newLabel, dbValue, Utils.LinearToDB(definition.min), Utils.LinearToDB(definition.max));
                newValue = newDbValue != dbValue ? Utils.DBToLinear(newDbValue) : property.Value;
            }
            else
            {
                newValue = EditorGUI.Slider(position, newLabel, property.Value, definition.min, definition.max);
            }

            if (newValue != property.Value)
            {
                property.Value = newValue;
                CheckApplyMultiEditingChanges(prop, newValue);
            }

            if (EditorGUI.EndChangeCheck())
            {
                if (propertyBaseAttribute != null && propertyBaseAttribute.postEditChangeProperty != null && propertyBaseAttribute.postEditChangeProperty.Length > 0)
                {
                    // Same callback lookup as the decibel drawer: the first instance method with
                    // the given name, invoked only if it has exactly one parameter, with the
                    // Property as its argument.
                    MethodInfo methodInfo = prop.serializedObject.targetObject.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(m => m.Name == propertyBaseAttribute.postEditChangeProperty).FirstOrDefault();

                    if (methodInfo != null && methodInfo.GetParameters().Count() == 1)
                    {
                        property = (Property<float>)methodInfo.Invoke(prop.serializedObject.targetObject, new object[] { property });
                    }
                }
            }

        }
    }
}
