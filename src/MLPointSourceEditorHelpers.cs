/*
 * Helpers for the point source inspector. One wraps the main, lf, mf and hf children of a
 * multiband level field and draws them in that order with layout controls. The other keeps a
 * foldout flag and loads or saves it as an EditorPrefs bool under a prefixed key.
 */
using UnityEditor;
using UnityEngine;

namespace MelreNix.Soundfield
{
    class MultibandLevelSerializedProperty
    {
        SerializedProperty main;
        SerializedProperty lf;
        SerializedProperty mf;
        SerializedProperty hf;

        /// <summary>
        /// Root-level fields use this constructor; nested ones use the overload below, which
        /// searches relative to a parent property.
        /// </summary>
        public MultibandLevelSerializedProperty(SerializedObject serializedObject, string name)
        {
            SetupProperties(serializedObject.FindProperty(name));
        }

        public MultibandLevelSerializedProperty(SerializedProperty serializedProperty, string name)
        {
            SetupProperties(serializedProperty.FindPropertyRelative(name));
        }

        void SetupProperties(SerializedProperty multiBandLevel)
        {
            main = multiBandLevel.FindPropertyRelative("main");
            lf = multiBandLevel.FindPropertyRelative("lf");
            mf = multiBandLevel.FindPropertyRelative("mf");
            hf = multiBandLevel.FindPropertyRelative("hf");
        }

        public void OnGUI()
        {
            EditorGUILayout.PropertyField(main);
            EditorGUILayout.PropertyField(lf);
            EditorGUILayout.PropertyField(mf);
            EditorGUILayout.PropertyField(hf);
        }
    }

    public class MLFoldoutProperty
    {
        private string key;
        private bool foldout;

        public bool Foldout
        {
            get
            {
                return foldout;
            }
            set
            {
                foldout = value;
            }
        }

        public MLFoldoutProperty(bool foldout, string key)
        {
            this.foldout = foldout;
            // The prefix groups every foldout key; for example MLPointSource/showLevels becomes
            // MelreNix/MSA/MLPointSource/showLevels.
            this.key = "MelreNix/MSA/" + key;
        }

        public void Load()
        {
            // Without a stored key, the default passed to the constructor stays in place.
            if (EditorPrefs.HasKey(key))
            {
                foldout = EditorPrefs.GetBool(key);
            }
        }

        public void Save()
        {
            EditorPrefs.SetBool(key, foldout);
        }
    }
}
