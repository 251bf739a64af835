/*
 * Draws the inspector for MLPointSource components and adds a GameObject menu command that creates
 * one. OnEnable restores each foldout's open state from editor preferences and caches serialized
 * properties for the component's fields. The four-band level groups are wrapped by
 * MultibandLevelSerializedProperty, and OnDisable writes the foldout states back. OnInspectorGUI
 * draws the gain, distance, radiation, gizmo, obstruction and level sections, some shown or greyed
 * out by flags read straight from the first target component. When anything changed during the
 * pass, the serialized edits are applied and the object is marked dirty so the change is saved;
 * outside play mode the active scene is marked dirty too.
 */
using UnityEngine;
using UnityEditor;
using UnityEngine.SceneManagement;

namespace MelreNix.Soundfield
{
    /// <summary>
    /// CanEditMultipleObjects lets one inspector serve several selected point sources, but the show
    /// and disable checks that go through source read only the first of them.
    /// </summary>
    [CustomEditor(typeof(MLPointSource))]
    [CanEditMultipleObjects]
    public class MLPointSourceEditor : Editor
    {
        SerializedProperty enableObstructions;
        SerializedProperty isBillboarding;

        SerializedProperty override3DProperties;
        SerializedProperty minDistance;
        SerializedProperty maxDistance;
        SerializedProperty rolloffFactor;
        SerializedProperty omnidirectional;
        SerializedProperty innerAngle;
        SerializedProperty outerAngle;
        MultibandLevelSerializedProperty outerGain;
        SerializedProperty gain;
        MultibandLevelSerializedProperty obstructionOverride;

        MultibandLevelSerializedProperty directLevel;
        MultibandLevelSerializedProperty indirectLevel;
        MultibandLevelSerializedProperty dispersionSendLevel;
        MultibandLevelSerializedProperty reverbSendLevel;

        SerializedProperty sourceRadiationGizmoEnabled;
        SerializedProperty sourceRadiationGizmoScale;
        SerializedProperty sourceRadiationGizmoAlpha;

        /// <summary>
        /// Typed reference to the first inspected component, used to read the Property flags that
        /// decide which sections are shown or disabled.
        /// </summary>
        MLPointSource source;

        /// <summary>
        /// Each foldout starts closed and keeps its open state in EditorPrefs under its key, so the
        /// layout survives selection changes and editor restarts on this machine.
        /// </summary>
        MLFoldoutProperty showLevels = new MLFoldoutProperty(false, "MLPointSource/showLevels");
        MLFoldoutProperty showDispertionAndReverb = new MLFoldoutProperty(false, "MLPointSource/showDispertionAndReverb");
        MLFoldoutProperty showDistanceProperties = new MLFoldoutProperty(false, "MLPointSource/showDistanceProperties");
        MLFoldoutProperty showRadiationProperties = new MLFoldoutProperty(false, "MLPointSource/showRadiationProperties");
        MLFoldoutProperty showOverrides = new MLFoldoutProperty(false, "MLPointSource/showOverrides");
        MLFoldoutProperty showOuterGain = new MLFoldoutProperty(false, "MLPointSource/showOuterGain");

        MLFoldoutProperty showLevelsDirect = new MLFoldoutProperty(false, "MLPointSource/showLevelsDirect");
        MLFoldoutProperty showLevelsIndirect = new MLFoldoutProperty(false, "MLPointSource/showLevelsIndirect");
        MLFoldoutProperty showLevelsDispersion = new MLFoldoutProperty(false, "MLPointSource/showLevelsDispersion");
        MLFoldoutProperty showLevelsReverb = new MLFoldoutProperty(false, "MLPointSource/showLevelsReverb");

        GUIContent sourceRadiationGizmoEnabledLabel = new GUIContent("Enable Gizmo", "Enable Gizmo rendering");
        GUIContent sourceRadiationGizmoScaleLabel = new GUIContent("Scale", "Set Gizmo scale");
        GUIContent sourceRadiationGizmoAlphaLabel = new GUIContent("Alpha", "Set Gizmo Alpha");

        /// <summary>
        /// Registers the command under GameObject/MelreNix in the editor menus; the new object
        /// carries only its Transform and the point source component.
        /// </summary>
        [MenuItem("GameObject/MelreNix/MLPointSource")]
        static void MenuItemCreate()
        {
            GameObject selectedObject = Selection.activeGameObject;
            GameObject obj = new GameObject("MLPointSource");

            // With a GameObject selected, the new source becomes its child; setting parent this
            // way keeps the new object's world position, which is the origin since it was just
            // created.
            if (selectedObject != null)
                obj.transform.parent = selectedObject.transform;

            obj.AddComponent<MLPointSource>();
        }

        void OnEnable()
        {
            // target is the first selected object, so with several selected, source still refers
            // to that one only.
            source = target as MLPointSource;

            // Load the foldout state
            showLevels.Load();
            showDispertionAndReverb.Load();
            showOverrides.Load();
            showDistanceProperties.Load();
            showRadiationProperties.Load();
            showOuterGain.Load();

            showLevelsDirect.Load();
            showLevelsIndirect.Load();
            showLevelsDispersion.Load();
            showLevelsReverb.Load();

            // These names must match the serialized field names on MLPointSource exactly, since
            // FindProperty returns null for a name that does not match.
            enableObstructions = serializedObject.FindProperty("enableObstructions");
            isBillboarding = serializedObject.FindProperty("isBillboarding");

            // Distance and radiation settings are nested serialized fields, so their children are
            // looked up relative to the parent property rather than from the root.
            SerializedProperty distance = serializedObject.FindProperty("distanceProperties");
            override3DProperties = distance.FindPropertyRelative("override3DProperties");
            minDistance = distance.FindPropertyRelative("minDistance");
            maxDistance = distance.FindPropertyRelative("maxDistance");
            rolloffFactor = distance.FindPropertyRelative("rolloffFactor");

            SerializedProperty radiation = serializedObject.FindProperty("radiationProperties");
            omnidirectional = radiation.FindPropertyRelative("omnidirectional");
            innerAngle = radiation.FindPropertyRelative("innerAngle");
            outerAngle = radiation.FindPropertyRelative("outerAngle");
            // outerGain lives inside radiationProperties, so it uses the constructor that searches
            // relative to a parent property; the level groups below sit at the root and use the
            // other constructor.
            outerGain = new MultibandLevelSerializedProperty(radiation, "outerGain");

            gain = serializedObject.FindProperty("gain");
            obstructionOverride = new MultibandLevelSerializedProperty(serializedObject, "obstructionOverride");

            directLevel = new MultibandLevelSerializedProperty(serializedObject, "directLevel");
            indirectLevel = new MultibandLevelSerializedProperty(serializedObject, "indirectLevel");
            dispersionSendLevel = new MultibandLevelSerializedProperty(serializedObject, "dispersionSendLevel");
            reverbSendLevel = new MultibandLevelSerializedProperty(serializedObject, "reverbSendLevel");

            sourceRadiationGizmoEnabled = serializedObject.FindProperty("sourceRadiationGizmoEnabled");
            sourceRadiationGizmoScale = serializedObject.FindProperty("sourceRadiationGizmoScale");
            sourceRadiationGizmoAlpha = serializedObject.FindProperty("sourceRadiationGizmoAlpha");
        }

        /// <summary>
        /// Runs when the inspector is torn down; saving here pairs with the Load calls in OnEnable
        /// so each foldout reopens as it was left.
        /// </summary>
        public void OnDisable()
        {
            showLevels.Save();
            showDispertionAndReverb.Save();
            showOverrides.Save();
            showDistanceProperties.Save();
            showRadiationProperties.Save();
            showOuterGain.Save();
            showLevelsDirect.Save();
            showLevelsIndirect.Save();
            showLevelsDispersion.Save();
            showLevelsReverb.Save();
        }

        public override void OnInspectorGUI()
        {
            // Reads the targets' current values, which undo or a script may have changed.
            serializedObject.Update();
            // PropertyField routes each field to whatever custom drawer its type or attribute is
            // mapped to.
            EditorGUILayout.PropertyField(gain);

            EditorGUILayout.Separator();

            // Passing true as the last argument makes the whole label clickable, not just the
            // arrow; the result is stored back so it can be saved on disable.
            showDistanceProperties.Foldout = EditorGUILayout.Foldout(showDistanceProperties.Foldout, "Distance Properties", true);
            if (showDistanceProperties.Foldout)
            {
                EditorGUI.indentLevel += 1;
                EditorGUILayout.PropertyField(override3DProperties);
                // Min, max and rolloff stay visible but are greyed out unless the override flag is
                // set, and that flag is read from the first target component rather than from the
                // serialized property.
                using (new EditorGUI.DisabledScope(source.distanceProperties.override3DProperties.Value == false))
                {
                    EditorGUILayout.PropertyField(minDistance);
                    EditorGUILayout.PropertyField(maxDistance);
                    EditorGUILayout.PropertyField(rolloffFactor);
                }
                EditorGUI.indentLevel -= 1;
            }

            EditorGUILayout.Separator();

            showRadiationProperties.Foldout = EditorGUILayout.Foldout(showRadiationProperties.Foldout, "Radiation properties", true);
            if (showRadiationProperties.Foldout)
            {
                EditorGUI.indentLevel += 1;
                EditorGUILayout.PropertyField(omnidirectional);
                // Billboarding, the angles and the outer gain are drawn only for a directional
                // source; choosing omnidirectional hides them entirely.
                if (!source.radiationProperties.omnidirectional.Value)
                {
                    using (new EditorGUI.DisabledScope(source.radiationProperties.omnidirectional.Value))
                        EditorGUILayout.PropertyField(isBillboarding);
                    using (new EditorGUI.DisabledScope(source.radiationProperties.omnidirectional.Value))
                    {
                        // Small vertical gap between the billboarding toggle and the angle fields.
                        GUILayout.Space(2);

                        EditorGUILayout.PropertyField(innerAngle);
                        EditorGUILayout.PropertyField(outerAngle);

                        showOuterGain.Foldout = EditorGUILayout.Foldout(showOuterGain.Foldout, "Outer Gain", true);
                        if (showOuterGain.Foldout)
                        {
                            EditorGUI.indentLevel += 1;
                            outerGain.OnGUI();
                            EditorGUI.indentLevel -= 1;
                        }
                    }
                }
                EditorGUI.indentLevel -= 1;
            }

            EditorGUILayout.Separator();

            // Gizmo scale and alpha are offered only while the gizmo toggle is on.
            EditorGUILayout.PropertyField(sourceRadiationGizmoEnabled, sourceRadiationGizmoEnabledLabel);
            if (sourceRadiationGizmoEnabled.boolValue)
            {
                EditorGUI.indentLevel += 1;

                EditorGUILayout.PropertyField(sourceRadiationGizmoScale, sourceRadiationGizmoScaleLabel);
                // The slider limits alpha edits to the range 0 to 1.
                EditorGUILayout.Slider(sourceRadiationGizmoAlpha, 0.0f, 1.0f, sourceRadiationGizmoAlphaLabel);

                EditorGUI.indentLevel -= 1;
            }

            EditorGUILayout.PropertyField(enableObstructions);
            // The obstruction override bands are hidden completely while obstructions are disabled
            // on the first target.
            if (source.enableObstructions.Value)
            {
                showOverrides.Foldout = EditorGUILayout.Foldout(showOverrides.Foldout, "Obstruction override", true);
                if (showOverrides.Foldout)
                {
                    EditorGUI.indentLevel += 1;
                    using (new EditorGUI.DisabledScope(source.enableObstructions.Value == false))
                    {
                        obstructionOverride.OnGUI();
                    }
                    EditorGUI.indentLevel -= 1;
                }
            }

            EditorGUILayout.Separator();

            // The level section nests foldouts two deep; each block raises indentLevel on entry
            // and lowers it on exit, and the raises and lowers must stay paired or every field
            // drawn later in this pass is shifted.
            showLevels.Foldout = EditorGUILayout.Foldout(showLevels.Foldout, "Levels", true);
            if (showLevels.Foldout)
            {
                EditorGUI.indentLevel += 1;

                showLevelsDirect.Foldout = EditorGUILayout.Foldout(showLevelsDirect.Foldout, "Direct", true);
                if (showLevelsDirect.Foldout)
                {
                    EditorGUI.indentLevel += 1;
                    directLevel.OnGUI();
                    EditorGUI.indentLevel -= 1;
                }

                EditorGUILayout.Separator();

                showLevelsIndirect.Foldout = EditorGUILayout.Foldout(showLevelsIndirect.Foldout, "Indirect", true);
                if (showLevelsIndirect.Foldout)
                {
                    EditorGUI.indentLevel += 1;
                    indirectLevel.OnGUI();
                    EditorGUI.indentLevel -= 1;
                }

                EditorGUILayout.Separator();

                // Dispersion and reverb sends sit under one shared Indirect Sends foldout, each
                // with its own inner foldout state.
                showDispertionAndReverb.Foldout = EditorGUILayout.Foldout(showDispertionAndReverb.Foldout, "Indirect Sends", true);
                if (showDispertionAndReverb.Foldout)
                {
                    EditorGUI.indentLevel += 1;
                    showLevelsDispersion.Foldout = EditorGUILayout.Foldout(showLevelsDispersion.Foldout, "Dispersion", true);
                    if (showLevelsDispersion.Foldout)
                    {
                        EditorGUI.indentLevel += 1;
                        dispersionSendLevel.OnGUI();
                        EditorGUI.indentLevel -= 1;
                    }

                    EditorGUILayout.Separator();

                    showLevelsReverb.Foldout = EditorGUILayout.Foldout(showLevelsReverb.Foldout, "Reverb", true);
                    if (showLevelsReverb.Foldout)
                    {
                        EditorGUI.indentLevel += 1;
                        reverbSendLevel.OnGUI();
                        EditorGUI.indentLevel -= 1;
                    }

                    EditorGUI.indentLevel -= 1;
                }

                EditorGUI.indentLevel -= 1;
            }



            // GUI.changed is set by any control that changed during this pass; only then are
            // serialized edits written back, which also records them for undo, and the object
            // marked dirty.
            if (GUI.changed)
            {
                serializedObject.ApplyModifiedProperties();
                SetDirty(source.gameObject);
            }
        }

        /// <summary>
        /// Marks the active scene as unsaved only when not in play mode, which makes the editor
        /// offer to save it, and in either case flags the given object itself as changed.
        /// </summary>
        public static void SetDirty(GameObject gameObject)
        {
            Scene activeScene = SceneManager.GetActiveScene();
            if (!EditorApplication.isPlaying)
            {
                UnityEditor.SceneManagement.EditorSceneManager.MarkSceneDirty(activeScene);
            }

            EditorUtility.SetDirty(gameObject);
        }
    }
}
