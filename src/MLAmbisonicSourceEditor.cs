/*
 * Provides the inspector for MLAmbisonicSource, which exposes only its gain, plus a menu entry
 * that creates the component under the current selection. It also defines the static SetDirty
 * helper that marks a GameObject, and outside play mode the active scene, as modified so that
 * edits are saved.
 */
using UnityEngine;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;


namespace MelreNix.Soundfield
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(MLAmbisonicSource))]
    public class MLAmbisonicSourceEditor : UnityEditor.Editor
    {
        SerializedProperty gain;

        MLAmbisonicSource source;

        [MenuItem("GameObject/MelreNix/MLAmbisonicSource")]
        static void MenuItemCreate()
        {
            GameObject ambisonicSource = new GameObject("MLAmbisonicSource");
            GameObject selection = Selection.activeGameObject;
            if (selection != null)
            {
                ambisonicSource.transform.parent = selection.transform;
            }
            ambisonicSource.AddComponent<MLAmbisonicSource>();
        } // MenuItemCreate

        void OnEnable()
        {
            source = target as MLAmbisonicSource;
            this.gain = this.serializedObject.FindProperty("gain");
        } // OnEnable

        public override void OnInspectorGUI()
        {
            // Reads the targets' current values, which undo or a script may have changed.
            this.serializedObject.Update();
            EditorGUILayout.PropertyField(this.gain);
            if (GUI.changed)
            {
                this.serializedObject.ApplyModifiedProperties();
                // Calls the static helper below, which handles the play-mode case.
                SetDirty(source.gameObject);
            }
        } // OnInspectorGUI

        public static void SetDirty(GameObject gameObject)
        {
            Scene activeScene = SceneManager.GetActiveScene();
            // Scene dirtying is skipped in play mode, where play-time edits are not saved to the
            // scene.
            if (!EditorApplication.isPlaying)
                EditorSceneManager.MarkSceneDirty(activeScene);
            // The object itself is marked dirty in both modes.
            EditorUtility.SetDirty(gameObject);
        }
    } // MLAmbisonicSourceEditor
} // MelreNix
