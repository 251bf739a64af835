/*
 * Draws a field normally and, when it is edited, calls a method on the target object named by the
 * attribute, passing the field's bool value. The method is the first instance method of any
 * visibility with that name, and it is called only if it takes exactly one parameter.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Linq;
using UnityEditor;

namespace MelreNix.Soundfield
{
    [CustomPropertyDrawer(typeof(NotifyIfPropertyIsChanged))]
    public class NotifyIfPropertyIsChangedDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty p, GUIContent label)
        {
            NotifyIfPropertyIsChanged activeProperty = (NotifyIfPropertyIsChanged)attribute;

            EditorGUI.BeginChangeCheck();
            EditorGUI.PropertyField(position, p, label);
            // Applying before the callback means the target's field already holds the new value
            // when the method runs.
            p.serializedObject.ApplyModifiedProperties();

            if (EditorGUI.EndChangeCheck())
            {
                if (activeProperty != null && activeProperty.postEditChangeProperty != null && activeProperty.postEditChangeProperty.Length > 0)
                {
                    MethodInfo methodInfo = p.serializedObject.targetObject.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(m => m.Name == activeProperty.postEditChangeProperty).FirstOrDefault();

                    if (methodInfo != null && methodInfo.GetParameters().Count() == 1)
                    {
                        // boolValue is read as the argument, so the field must be a bool for the
                        // call to carry its value.
                        methodInfo.Invoke(p.serializedObject.targetObject, new object[] { p.boolValue });
                    }
                }
            }
        }
    }
}
