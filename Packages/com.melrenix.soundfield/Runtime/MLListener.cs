/*
 * The scene's single listener with the acoustic scene defaults. When the project settings ask for
 * it, the validator creates a temporary listener (not saved with the scene) that the inspector
 * can make permanent; ImporterShutdown removes the temporary ones again.
 */
using UnityEngine;

namespace MelreNix.Soundfield
{
    public class MLListener : MonoBehaviour
    {
        public class DispersionDefault
        {
            public MultibandLevel gain = new MultibandLevel(1);
            [MinFloat(0)] public float preDelay = 0.01f;
        }

        public class ReverbDefault
        {
            public MultibandLevel gain = new MultibandLevel(1);
            [MinFloat(0)] public float preDelay = 0.02f;
            [MinFloat(0)] public float decayTime = 1.5f;
            [MinFloat(0)] public float decayTimeLFRatio = 1;
            [MinFloat(0)] public float decayTimeHFRatio = 0.5f;
        }

        [NotifyIfPropertyIsChanged("OnAcousticMapChanged")] public bool enableAcousticMap;
        public bool enableIndirectObstructions;
        public MultibandLevel transmissionDefault = new MultibandLevel(1);
        public DispersionDefault dispersionDefault = new DispersionDefault();
        public ReverbDefault reverbDefault = new ReverbDefault();

        /// <summary>The first active listener of the scene, or null.</summary>
        public static MLListener Instance
        {
            get
            {
                MLListener[] listeners = FindObjectsOfType<MLListener>();
                return listeners.Length > 0 ? listeners[0] : null;
            }
        }

        public bool EnableIndirectObstructions
        {
            get { return enableIndirectObstructions; }
            set { enableIndirectObstructions = value; }
        }

        void OnAcousticMapChanged(bool enabled)
        {
            MLDebugLog.LogInfo("Acoustic map " + (enabled ? "enabled" : "disabled"));
        }

        /// <summary>Draws the line from the listener to the point source with that ID.</summary>
        public void DrawGizmo(int id)
        {
            foreach (MLPointSource source in FindObjectsOfType<MLPointSource>())
                if (source.ID == id)
                    Debug.DrawLine(transform.position, source.transform.position, Color.red);
        }

        /// <summary>Creates a temporary listener when the scene has none.</summary>
        public static void CheckCreateInstance()
        {
            if (Instance == null)
            {
                MLListener listener = new GameObject("MSA Listener").AddComponent<MLListener>();
                listener.hideFlags = HideFlags.DontSave;
            }
        }

        /// <summary>Removes the temporary listeners, which are never saved.</summary>
        public static void ImporterShutdown()
        {
            foreach (MLListener listener in FindObjectsOfType<MLListener>(true))
                if ((listener.hideFlags & HideFlags.DontSave) == HideFlags.DontSave)
                    DestroyImmediate(listener.gameObject);
        }
    }
}
