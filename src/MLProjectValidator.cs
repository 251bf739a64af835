/*
 * Checks scene setup and logs warnings whenever a scene loads and whenever play mode is entered.
 * InitializeOnLoad runs the static constructor at editor load, which subscribes both handlers.
 * Leaving edit mode first calls MLListener.ImporterShutdown. Validation may also create a listener
 * if the global settings asset allows it.
 */
using UnityEngine;
using UnityEditor;
using UnityEngine.SceneManagement;

namespace MelreNix.Soundfield
{
    [InitializeOnLoadAttribute]
    class MLProjectValidator
    {
        static MLProjectValidator()
        {
            // Subscribed once per editor load through the static constructor.
            EditorApplication.playModeStateChanged += PlayModeStateChanged;
            SceneManager.sceneLoaded += SceneLoaded;
        } // MLProjectValidator

        static void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Validate();
        } // SceneLoaded

        // Throw warnings on multiple MLListener, no MSA Spatializer and no MLListener.
        static void Validate()
        {
            MLPointSource[] msaPointSources = MonoBehaviour.FindObjectsOfType<MLPointSource>();
            MLListener[] msaListeners = MonoBehaviour.FindObjectsOfType<MLListener>();

            if (msaListeners.Length > 1)
                Debug.LogWarning("[MSA] Multiple MLListener components present");

            // Resources.Load returns null when no such asset exists; in that case a missing
            // listener is neither auto-created nor reported.
            MSAGlobalScriptableObject asset = Resources.Load<MSAGlobalScriptableObject>("MSAGlobalScriptableObject");

            // The else binds to the inner if, so the warning appears only when the asset exists
            // and auto-creation is turned off.
            if (asset != null && msaListeners.Length == 0)
                if (asset.autoCreateMLListener)
                    MLListener.CheckCreateInstance();
                else
                    Debug.LogWarning("[MSA] MLListener component is not present");

            // The spatializer check applies only when the scene holds a listener or a point
            // source.
            if (msaListeners.Length > 0 || msaPointSources.Length > 0)
            {
                if (!MSASpatializerIsSet())
                    Debug.LogWarning("[MSA] MSA Spatializer plugin is not set");
            }
        } // Validate

        // If entering play mode check everything then.
        // If exiting edit mode then cleanup MLListener objects.
        static void PlayModeStateChanged(PlayModeStateChange state)
        {
            if (state == PlayModeStateChange.EnteredPlayMode)
                Validate();
            // ExitingEditMode fires before EnteredPlayMode, so the shutdown runs before validation
            // on entering play.
            if (state == PlayModeStateChange.ExitingEditMode)
                MLListener.ImporterShutdown();
        } // PlayModeStateChanged

        static bool MSASpatializerIsSet()
        {
            // An exact, case-sensitive comparison against the spatializer name selected in the
            // project's audio settings.
            return AudioSettings.GetSpatializerPluginName() == "MSA Spatializer";
        } // MSASpatializerIsSet
    } // MLProjectValidator
} // MelreNix.Soundfield
