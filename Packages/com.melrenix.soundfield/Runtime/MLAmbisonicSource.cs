/*
 * An ambisonic sound field source; its only setting is the gain.
 */
using UnityEngine;

namespace MelreNix.Soundfield
{
    public class MLAmbisonicSource : MonoBehaviour
    {
        [DecibelsSlider] public Property<float> gain = new Property<float>(new PropertyDefinition<float>("Gain", "Sound field level", 0, 1), 1);
    }
}
