/*
 * Reads analysis values of the user's voice and the ambient sound; each last value is shown only
 * as enabled while its read flag is set.
 */
using UnityEngine;

namespace MelreNix.Soundfield
{
    public class MLAcousticAnalysis : MonoBehaviour
    {
        public bool readUserVoicePresence;
        [DisableIfPropertyIsActive("readUserVoicePresence", false)] public float userVoicePresenceLastValue;
        public bool readUserVoiceLevel;
        [DisableIfPropertyIsActive("readUserVoiceLevel", false)] public float userVoiceLevelDbfsLastValue;
        public bool readUserVoicePitch;
        [DisableIfPropertyIsActive("readUserVoicePitch", false)] public float userVoicePitchLastValue;
        public bool readAmbientSound;
        [DisableIfPropertyIsActive("readAmbientSound", false)] public float ambientSoundLevelDbfsLastValue;
        public bool readMFCC;
        [DisableIfPropertyIsActive("readMFCC", false)] public float[] mfcc = new float[13];
    }
}
