/*
 * Provides the inspector for MLAcousticAnalysis and a GameObject menu entry that creates one.
 * OnEnable binds each serialized field once by name. OnInspectorGUI then draws them as pairs of a
 * read flag and its last value. Edits are written back and the object is marked dirty only in a
 * frame where a control changed.
 */
using UnityEditor;
using UnityEngine;

namespace MelreNix.Soundfield
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(MLAcousticAnalysis))]
    public class MLAcousticAnalysisEditor : Editor
    {
        /// <summary>
        /// FindProperty returns null when a string matches no serialized field, so these names must
        /// track the field names of MLAcousticAnalysis.
        /// </summary>
        SerializedProperty readUserVoicePresence;
        SerializedProperty userVoicePresenceLastValue;
        SerializedProperty readUserVoiceLevel;
        SerializedProperty userVoiceLevelDbfsLastValue;
        SerializedProperty readUserVoicePitch;
        SerializedProperty userVoicePitchLastValue;
        SerializedProperty readAmbientSound;
        SerializedProperty ambientSoundLevelDbfsLastValue;
        SerializedProperty readMFCC;
        SerializedProperty mfcc;

        /// <summary>
        /// Cached typed target; with several objects selected this is only the first one.
        /// </summary>
        MLAcousticAnalysis source;

        [MenuItem("GameObject/MelreNix/MLAcousticAnalysis")]
        static void MenuItemCreate()
        {
            // The new object is parented under the active selection; with nothing selected it is
            // created at the scene root.
            GameObject selection = Selection.activeGameObject;

            GameObject acousticAnalysis = new GameObject("MLAcousticAnalysis");
            if (selection != null)
            {
                acousticAnalysis.transform.parent = selection.transform;
            }
            acousticAnalysis.AddComponent<MLAcousticAnalysis>();
        } // MenuItemCreate

        void OnEnable()
        {
            // The as cast yields null if the target is of a different type.
            source = target as MLAcousticAnalysis;
            this.readUserVoicePresence = this.serializedObject.FindProperty("readUserVoicePresence");
            this.userVoicePresenceLastValue = this.serializedObject.FindProperty("userVoicePresenceLastValue");
            this.readUserVoiceLevel = this.serializedObject.FindProperty("readUserVoiceLevel");
            this.userVoiceLevelDbfsLastValue = this.serializedObject.FindProperty("userVoiceLevelDbfsLastValue");
            this.readUserVoicePitch = this.serializedObject.FindProperty("readUserVoicePitch");
            this.userVoicePitchLastValue = this.serializedObject.FindProperty("userVoicePitchLastValue");
            this.readAmbientSound = this.serializedObject.FindProperty("readAmbientSound");
            this.ambientSoundLevelDbfsLastValue = this.serializedObject.FindProperty("ambientSoundLevelDbfsLastValue");
            this.readMFCC = this.serializedObject.FindProperty("readMFCC");
            this.mfcc = this.serializedObject.FindProperty("mfcc");
        } // OnEnable

        public override void OnInspectorGUI()
        {
            // Reads the targets' current values, which undo or a script may have changed.
            this.serializedObject.Update();
            // Each read flag is drawn directly above the field holding its last value, with a
            // small gap between pairs.
            EditorGUILayout.PropertyField(this.readUserVoicePresence);
            EditorGUILayout.PropertyField(this.userVoicePresenceLastValue);
            GUILayout.Space(5.0f);

            EditorGUILayout.PropertyField(this.readUserVoiceLevel);
            EditorGUILayout.PropertyField(this.userVoiceLevelDbfsLastValue);
            GUILayout.Space(5.0f);

            EditorGUILayout.PropertyField(this.readUserVoicePitch);
            EditorGUILayout.PropertyField(this.userVoicePitchLastValue);
            GUILayout.Space(5.0f);

            EditorGUILayout.PropertyField(this.readAmbientSound);
            EditorGUILayout.PropertyField(this.ambientSoundLevelDbfsLastValue);
            GUILayout.Space(5.0f);

            EditorGUILayout.PropertyField(this.readMFCC);
            EditorGUILayout.PropertyField(this.mfcc);

            // GUI.changed is set when any control was edited this frame, so unchanged repaints
            // neither apply properties nor dirty the scene.
            if (GUI.changed)
            {
                this.serializedObject.ApplyModifiedProperties();
                // Only the first target's GameObject is marked dirty, even when several objects
                // are being edited.
                MLPointSourceEditor.SetDirty(source.gameObject);
            }
        } // OnInspectorGUI
    } // MLAcousticAnalysisEditor
} // MelreNix
