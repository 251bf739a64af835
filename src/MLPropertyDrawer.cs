/*
 * Gives the attribute drawers shared reflection helpers. A dotted property path is resolved to the
 * live field object on a target, and label and tooltip overrides are read from a Property's
 * definition. A value just edited on one target is copied onto the matching Property of every
 * other selected target.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEditor;

namespace MelreNix.Soundfield
{
    public class MLPropertyDrawer : PropertyDrawer
    {
        /// <summary>
        /// Walks the path one field at a time from the first target object; for example
        /// distanceProperties.minDistance reads the distanceProperties field, then its minDistance
        /// field. Each segment must name a public instance field, because GetField with only a name
        /// finds no other kind.
        /// </summary>
        public object GetValue(SerializedProperty property)
        {
            object obj = property.serializedObject.targetObject;
            foreach (string path in property.propertyPath.Split('.'))
                obj = obj.GetType().GetField(path).GetValue(obj);
            return obj;
        }

        private object GetValue(object obj, string propertyPath)
        {
            foreach (string path in propertyPath.Split('.'))
                obj = obj.GetType().GetField(path).GetValue(obj);
            return obj;
        }

        /// <summary>
        /// The definition's label and tooltip replace the caller's values only when non-empty;
        /// otherwise the ref arguments are left as they were.
        /// </summary>
        public void GetPropertyLabelTooltip<T>(Property<T> property, ref string label, ref string tooltip)
        {
            PropertyDefinition<T> definition = property._propertyDefinition;

            if (definition.label != null && definition.label.Length > 0)
                label = definition.label;

            if (definition.tooltip != null && definition.tooltip.Length > 0)
                tooltip = definition.tooltip;
        }

        /// <summary>
        /// Syncs the modified value in the SerializedProperty to all other target objects holding a matching property.
        /// </summary>
        /// <param name="serializedProperty">Serialized property.</param>
        /// <param name="value">Value.</param>
        protected void CheckApplyMultiEditingChanges<T>(SerializedProperty serializedProperty, T value)
        {
            if (serializedProperty.serializedObject.isEditingMultipleObjects)
            {
                foreach (UnityEngine.Object obj in serializedProperty.serializedObject.targetObjects)
                {
                    // The first target is skipped because the calling drawer has already set its
                    // value.
                    if (obj != serializedProperty.serializedObject.targetObject)
                    {
                        var other = GetValue(obj, serializedProperty.propertyPath) as Property<T>;
                        if (other != null)
                            other.Value = value;
                    }
                }
            }
        }
    }
}
