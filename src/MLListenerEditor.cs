/*
 * Provides the inspector for the scene's single MLListener. OnEnable restores the open state of
 * each foldout and binds the serialized fields, including those nested inside the dispersion and
 * reverb defaults. OnDisable stores the foldout states again. OnInspectorGUI can make a temporary
 * listener permanent, draws the fields in nested, indented foldouts, passes the obstruction flag
 * straight to the component, and writes edits back when a control changed. OnSceneGUI draws the
 * listener's gizmo for a selected point source.
 */
using UnityEngine;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;

namespace MelreNix.Soundfield
{
    [CustomEditor(typeof(MLListener))]
    public class MLListenerEditor : Editor
    {
        /// <summary>
        /// Each foldout keeps its open state under its own key; Load in OnEnable and Save in
        /// OnDisable let the state survive reselecting the object.
        /// </summary>
        private MLFoldoutProperty showDefaults = new MLFoldoutProperty(false, "MLListener/showDefaults");
        private MLFoldoutProperty showTransmissionProperties = new MLFoldoutProperty(false, "MLListener/showTransmissionProperties");
        private MLFoldoutProperty showDispersionProperties = new MLFoldoutProperty(false, "MLListener/showDispersionProperties");
        private MLFoldoutProperty showDispersionGain = new MLFoldoutProperty(false, "MLListener/showDispersionGain");
        private MLFoldoutProperty showReverbProperties = new MLFoldoutProperty(false, "MLListener/showReverbProperties");
        private MLFoldoutProperty showReverbGain = new MLFoldoutProperty(false, "MLListener/showReverbGain");
        /// <summary>
        /// Replaces the field's own name in the inspector and adds a tooltip.
        /// </summary>
        private GUIContent enableObstructionsLabel = new GUIContent("Indirect Sound Obstructions", "Enables all raycast requests for obstructions.");

        SerializedProperty enableAcousticMap;

        /// <summary>
        /// A multiband gain group drawn by its own OnGUI.
        /// </summary>
        MultibandLevelSerializedProperty transmissionDefault;

        MultibandLevelSerializedProperty dispersionDefaultGain;
        SerializedProperty dispersionDefaultPreDelay;

        MultibandLevelSerializedProperty reverbDefaultGain;
        SerializedProperty reverbDefaultPreDelay;
        SerializedProperty reverbDefaultDecayTime;
        SerializedProperty reverbDefaultDecayTimeLFRatio;
        SerializedProperty reverbDefaultDecayTimeHFRatio;

        SerializedProperty enableIndirectObstructions;

        MLListener listener;

        [MenuItem("GameObject/MelreNix/MLListener")]
        static void MenuItemCreate()
        {
            // Only one listener is allowed: if an instance already exists, the menu shows a dialog
            // and creates nothing.
            if (MLListener.Instance != null)
            {
                EditorUtility.DisplayDialog("MSA", "MSA Listener is already present in the scene", "Ok");
                return;
            }

            GameObject selection = Selection.activeGameObject;

            GameObject listener = new GameObject("MSA Listener");
            if (selection != null)
            {
                listener.transform.parent = selection.transform;
            }
            listener.AddComponent<MLListener>();
        }

        void OnEnable()
        {
            listener = target as MLListener;

            // Load runs before the first draw so the foldouts open as they were last left.
            showDefaults.Load();
            showTransmissionProperties.Load();
            showDispersionProperties.Load();
            showDispersionGain.Load();
            showReverbProperties.Load();
            showReverbGain.Load();

            this.enableAcousticMap = this.serializedObject.FindProperty("enableAcousticMap");
            this.enableIndirectObstructions = this.serializedObject.FindProperty("enableIndirectObstructions");

            // The transmission default is a top-level field, while the dispersion and reverb gains
            // are nested inside their default structs, so those are bound from the parent
            // property.
            this.transmissionDefault = new MultibandLevelSerializedProperty(this.serializedObject, "transmissionDefault");

            SerializedProperty propDispersionDefault = this.serializedObject.FindProperty("dispersionDefault");
            this.dispersionDefaultGain = new MultibandLevelSerializedProperty(propDispersionDefault, "gain");
            // FindPropertyRelative resolves the name inside dispersionDefault, not on the listener
            // itself.
            this.dispersionDefaultPreDelay = propDispersionDefault.FindPropertyRelative("preDelay");

            SerializedProperty propReverbDefault = this.serializedObject.FindProperty("reverbDefault");
            this.reverbDefaultGain = new MultibandLevelSerializedProperty(propReverbDefault, "gain");
            this.reverbDefaultPreDelay = propReverbDefault.FindPropertyRelative("preDelay");
            this.reverbDefaultDecayTime = propReverbDefault.FindPropertyRelative("decayTime");
            this.reverbDefaultDecayTimeLFRatio = propReverbDefault.FindPropertyRelative("decayTimeLFRatio");
            this.reverbDefaultDecayTimeHFRatio = propReverbDefault.FindPropertyRelative("decayTimeHFRatio");
        } // OnEnable

        void OnDisable()
        {
            // Mirrors the Load calls in OnEnable, so every foldout is both restored and stored.
            showDefaults.Save();
            showTransmissionProperties.Save();
            showDispersionProperties.Save();
            showDispersionGain.Save();
            showReverbProperties.Save();
            showReverbGain.Save();
        } // OnDisable

        public override void OnInspectorGUI()
        {
            // Reads the targets' current values, which undo or a script may have changed.
            this.serializedObject.Update();
            // A listener counts as temporary when both DontSaveInBuild and DontSaveInEditor are
            // set (HideFlags.DontSave includes both). The banner is hidden while in or entering
            // play mode.
            if (!EditorApplication.isPlayingOrWillChangePlaymode && (listener.hideFlags & HideFlags.DontSaveInBuild) != 0 && (listener.hideFlags & HideFlags.DontSaveInEditor) != 0)
            {
                // The previous background colour is kept and restored after the box, so the red
                // tint does not spread to the rest of the inspector.
                Color oldColor = GUI.backgroundColor;
                GUI.backgroundColor = Color.red;
                GUILayout.BeginHorizontal("box");
                GUILayout.Label("This component is temporary. Click on Save to make it permanent ");
                if (GUILayout.Button("Save"))
                {
                    // Clearing both bits makes the check above fail on the next repaint, so the
                    // banner disappears and the component is saved with the scene.
                    listener.hideFlags = listener.hideFlags & ~HideFlags.DontSaveInBuild;
                    listener.hideFlags = listener.hideFlags & ~HideFlags.DontSaveInEditor;
                }
                GUILayout.EndHorizontal();
                GUI.backgroundColor = oldColor;
            }

            EditorGUILayout.PropertyField(this.enableAcousticMap);
            EditorGUILayout.PropertyField(this.enableIndirectObstructions, enableObstructionsLabel);
            // Assigned on every inspector pass, not only on change, and read before
            // ApplyModifiedProperties runs.
            listener.EnableIndirectObstructions = enableIndirectObstructions.boolValue;

            EditorGUILayout.Separator();

            // Passing true makes the foldout label itself clickable, not just the arrow.
            showDefaults.Foldout = EditorGUILayout.Foldout(showDefaults.Foldout, "Acoustic Scene Defaults", true);
            if (showDefaults.Foldout)
            {
                // Every indentLevel increment is paired with a decrement at the same depth; an
                // unbalanced pair would shift every later field.
                EditorGUI.indentLevel++;

                showTransmissionProperties.Foldout = EditorGUILayout.Foldout(showTransmissionProperties.Foldout, "Transmission", true);
                if (showTransmissionProperties.Foldout)
                {
                    EditorGUI.indentLevel++;
                    this.transmissionDefault.OnGUI();
                    EditorGUI.indentLevel--;
                }

                GUILayout.Space(5.0f);
                showDispersionProperties.Foldout = EditorGUILayout.Foldout(showDispersionProperties.Foldout, "Dispersion", true);
                if (showDispersionProperties.Foldout)
                {
                    EditorGUI.indentLevel++;
                    showDispersionGain.Foldout = EditorGUILayout.Foldout(showDispersionGain.Foldout, "Gain", true);
                    if (showDispersionGain.Foldout)
                    {
                        EditorGUI.indentLevel++;
                        dispersionDefaultGain.OnGUI();
                        EditorGUI.indentLevel--;
                    }
                    EditorGUILayout.PropertyField(this.dispersionDefaultPreDelay);
                    EditorGUI.indentLevel--;
                }

                GUILayout.Space(5.0f);

                showReverbProperties.Foldout = EditorGUILayout.Foldout(showReverbProperties.Foldout, "Reverb", true);
                if (showReverbProperties.Foldout)
                {
                    EditorGUI.indentLevel++;
                    showReverbGain.Foldout = EditorGUILayout.Foldout(showReverbGain.Foldout, "Gain", true);
                    if (showReverbGain.Foldout)
                    {
                        EditorGUI.indentLevel++;
                        this.reverbDefaultGain.OnGUI();
                        EditorGUI.indentLevel--;
                    }
                    EditorGUILayout.PropertyField(this.reverbDefaultPreDelay);
                    EditorGUILayout.PropertyField(this.reverbDefaultDecayTime);
                    EditorGUILayout.PropertyField(this.reverbDefaultDecayTimeLFRatio);
                    EditorGUILayout.PropertyField(this.reverbDefaultDecayTimeHFRatio);
                    EditorGUI.indentLevel--;
                }
                EditorGUI.indentLevel--;
            }

            // Properties are applied and the object is dirtied only when a control was edited this
            // frame.
            if (GUI.changed)
            {
                this.serializedObject.ApplyModifiedProperties();
                MLPointSourceEditor.SetDirty(listener.gameObject);
            }
        } // OnInspectorGUI

        void OnSceneGUI()
        {
            // The implicit bool test on the GameObject guards against an empty selection before
            // GetComponent is called.
            MLPointSource inSource = Selection.activeGameObject ? Selection.activeGameObject.GetComponent<MLPointSource>() : null;
            // Runs only while this listener's inspector is active, so the gizmo appears only with
            // the listener inspected and a point source selected.
            if (inSource)
                listener.DrawGizmo(inSource.ID);
        }
    } // MLListenerEditor
} // MelreNix
