/*
 * General drawer for PropertyBase fields and for fields marked with the tooltip, float, int or
 * bool attributes, subclasses included. It resolves the serialized property to the live Property
 * object by reflection and picks an editor control by value type: float, int, bool, enum or
 * Vector3. A changed value is written straight to the Property and to the other selected targets,
 * and then a method named by the attribute may be invoked on the target. Controls are placed with
 * EditorGUILayout, so the rect Unity passes in goes unused.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;
using UnityEditor;

namespace MelreNix.Soundfield
{
    [CustomPropertyDrawer(typeof(PropertyBase), true)]
    [CustomPropertyDrawer(typeof(TooltipAttribute), true)]
    [CustomPropertyDrawer(typeof(FloatAttribute), true)]
    [CustomPropertyDrawer(typeof(IntAttribute), true)]
    [CustomPropertyDrawer(typeof(BoolAttribute), true)]
    public class AttributeDrawer : MLPropertyDrawer
    {
        /// <summary>
        /// Zero height because the fields are placed by the automatic layout calls in OnGUI, which
        /// reserve their own space; a nonzero height here would add blank space above each field.
        /// </summary>
        public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
        {
            return 0;
        }

        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            // Get the labels
            string tooltip = label.tooltip;
            string labelString = label.text;
            var propertyBaseAttribute = attribute as PropertyBaseAttribute;
            // An attribute label replaces both the label and the tooltip, the tooltip even when
            // the attribute leaves it empty; a non-empty definition label or tooltip later
            // overrides either.
            if (propertyBaseAttribute != null && propertyBaseAttribute.label != null && propertyBaseAttribute.label.Length > 0)
            {
                labelString = propertyBaseAttribute.label;
                tooltip = propertyBaseAttribute.tooltip;
            }

            EditorGUI.BeginChangeCheck();
            // Each cast tests the same resolved object against one Property type; the chain below
            // uses the first that matches, in the order float, int, bool, enum, Vector3.
            var floatProperty = GetValue(property) as Property<float>;
            var boolProperty = GetValue(property) as Property<bool>;
            var intProperty = GetValue(property) as Property<int>;
            // A Property of a concrete enum type is no Property<Enum>, since generic classes are
            // invariant, so it is matched by its value type and reached through dynamic binding.
            dynamic enumProperty = GetValue(property) is PropertyBase propertyBase && propertyBase.GetType().GetProperty("Value").PropertyType.IsEnum ? propertyBase : null;
            var vector3Property = GetValue(property) as Property<Vector3>;

            if (floatProperty != null)
            {
                GetPropertyLabelTooltip(floatProperty, ref labelString, ref tooltip);
                // A new GUIContent is built on each draw from the resolved label and tooltip.
                float newValue = EditorGUILayout.FloatField(new GUIContent(labelString, tooltip), floatProperty.Value);
                if (newValue != floatProperty.Value)
                {
                    floatProperty.Value = newValue;
                    CheckApplyMultiEditingChanges(property, newValue);
                }
            }
            else if (intProperty != null)
            {
                GetPropertyLabelTooltip(intProperty, ref labelString, ref tooltip);
                int newValue = EditorGUILayout.IntField(new GUIContent(labelString, tooltip), intProperty.Value);
                if (newValue != intProperty.Value)
                {
                    intProperty.Value = newValue;
                    CheckApplyMultiEditingChanges(property, newValue);
                }
            }
            else if (boolProperty != null)
            {
                GetPropertyLabelTooltip(boolProperty, ref labelString, ref tooltip);
                bool newValue = EditorGUILayout.Toggle(new GUIContent(labelString, tooltip), boolProperty.Value);
                if (newValue != boolProperty.Value)
                {
                    boolProperty.Value = newValue;
                    CheckApplyMultiEditingChanges(property, newValue);
                }
            }
            else if (enumProperty != null)
            {
                GetPropertyLabelTooltip(enumProperty, ref labelString, ref tooltip);
                Enum newValue = EditorGUILayout.EnumPopup(new GUIContent(labelString, tooltip), enumProperty.Value);
                if (!newValue.Equals(enumProperty.Value))
                {
                    enumProperty.Value = (dynamic)newValue;
                    CheckApplyMultiEditingChanges(property, (dynamic)newValue);
                }
            }
            else if (vector3Property != null)
            {
                GetPropertyLabelTooltip(vector3Property, ref labelString, ref tooltip);
                // The Vector3 field takes only the label text, so it shows no tooltip.
                Vector3 newValue = EditorGUILayout.Vector3Field(labelString, vector3Property.Value);
                if (newValue != vector3Property.Value)
                {
                    vector3Property.Value = newValue;
                    CheckApplyMultiEditingChanges(property, newValue);
                }
            }


            // EndChangeCheck covers every control drawn since BeginChangeCheck above, so any edit
            // in this field triggers the callback lookup.
            if (EditorGUI.EndChangeCheck())
            {
                if (propertyBaseAttribute != null && propertyBaseAttribute.postEditChangeProperty != null && propertyBaseAttribute.postEditChangeProperty.Length > 0)
                {
                    MethodInfo methodInfo = property.serializedObject.targetObject.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(m => m.Name == propertyBaseAttribute.postEditChangeProperty).FirstOrDefault();

                    if (methodInfo != null && methodInfo.GetParameters().Count() == 1)
                    {
                        // Only float, bool and int Properties are passed to the callback; enum and
                        // Vector3 edits are written but call no method.
                        if (floatProperty != null)
                            floatProperty = (Property<float>)methodInfo.Invoke(property.serializedObject.targetObject, new object[] { floatProperty });
                        else if (boolProperty != null)
                            boolProperty = (Property<bool>)methodInfo.Invoke(property.serializedObject.targetObject, new object[] { boolProperty });
                        else if (intProperty != null)
                            intProperty = (Property<int>)methodInfo.Invoke(property.serializedObject.targetObject, new object[] { intProperty });
                    }
                }
            }
        }
    }
}
