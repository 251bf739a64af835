/*
 * A spatialized point sound source: gain, distance attenuation, radiation pattern, obstructions
 * and the level sends, each a Property shown by the editor drawers. Every source gets its own ID,
 * which the mixer plug-in stores as a float. The radiation gizmo is drawn only while the editor
 * marks the source as selected (isGizmoDrawEnabled) and the gizmo is enabled.
 */
using System;
using UnityEngine;

namespace MelreNix.Soundfield
{
    /// <summary>
    /// Each field that the editor may change is wrapped in a Property, so its drawer gets the
    /// label, tooltip and range from the definition; plain fields such as the gizmo settings carry
    /// no definition.
    /// </summary>
    public class MLPointSource : MonoBehaviour
    {
        public class DistanceProperties
        {
            /// <summary>
            /// A bool definition uses false and true as its range, so the min and max of a toggle
            /// carry no extra limit.
            /// </summary>
            [Bool] public Property<bool> override3DProperties = new Property<bool>(new PropertyDefinition<bool>("Override 3D Properties", "Use the values below instead of the audio source's 3D settings", false, true), false);
            /// <summary>
            /// postEditChangeProperty names ClampToDefinition below, so after an edit the value is
            /// pulled back into the range of 0 to 10000 given here.
            /// </summary>
            [Float(postEditChangeProperty = "ClampToDefinition")] public Property<float> minDistance = new Property<float>(new PropertyDefinition<float>("Min Distance", "Distance below which the level stays full", 0, 10000), 1);
            [Float(postEditChangeProperty = "ClampToDefinition")] public Property<float> maxDistance = new Property<float>(new PropertyDefinition<float>("Max Distance", "Distance beyond which the level stops falling", 0, 10000), 500);
            [Float(postEditChangeProperty = "ClampToDefinition")] public Property<float> rolloffFactor = new Property<float>(new PropertyDefinition<float>("Rolloff Factor", "How fast the level falls with distance", 0, 10), 1);
        }

        public class RadiationProperties
        {
            [Bool] public Property<bool> omnidirectional = new Property<bool>(new PropertyDefinition<bool>("Omnidirectional", "Radiate equally in every direction", false, true), true);
            [Slider] public Property<float> innerAngle = new Property<float>(new PropertyDefinition<float>("Inner Angle", "Cone with full level, in degrees", 0, 360), 360);
            [Slider] public Property<float> outerAngle = new Property<float>(new PropertyDefinition<float>("Outer Angle", "Cone outside which the outer gain applies, in degrees", 0, 360), 360);
            public MultibandLevel outerGain = new MultibandLevel(1);
        }

        /// <summary>
        /// One counter is shared by every MLPointSource. It is never reset, so IDs keep rising for
        /// as long as the process runs.
        /// </summary>
        static int lastID;

        /// <summary>
        /// The initializer runs once per constructed instance: the first source gets 1, the second
        /// 2, and so on. The ID cannot change afterwards.
        /// </summary>
        public int ID { get; } = ++lastID;
        /// <summary>
        /// A float holds every integer exactly only up to 16,777,216, so IDs beyond that can map to
        /// the same float.
        /// </summary>
        public float UniqueIDFloat { get { return ID; } }

        [DecibelsSlider] public Property<float> gain = new Property<float>(new PropertyDefinition<float>("Gain", "Source level", 0, 1), 1);
        public DistanceProperties distanceProperties = new DistanceProperties();
        public RadiationProperties radiationProperties = new RadiationProperties();
        /// <summary>
        /// The definition below has an empty label and tooltip, so the label and tooltip come from
        /// this attribute instead.
        /// </summary>
        [Tooltip(label = "Obstructions", tooltip = "Enables raycast requests for obstructions of this source")]
        public Property<bool> enableObstructions = new Property<bool>(new PropertyDefinition<bool>("", "", false, true), false);
        public Property<bool> isBillboarding = new Property<bool>(new PropertyDefinition<bool>("Billboarding", "Always face the listener", false, true), false);
        public MultibandLevel obstructionOverride = new MultibandLevel(1);
        public MultibandLevel directLevel = new MultibandLevel(1);
        public MultibandLevel indirectLevel = new MultibandLevel(1);
        public MultibandLevel dispersionSendLevel = new MultibandLevel(1);
        public MultibandLevel reverbSendLevel = new MultibandLevel(1);

        public bool sourceRadiationGizmoEnabled = true;
        [MinFloat(0)] public float sourceRadiationGizmoScale = 1;
        public float sourceRadiationGizmoAlpha = 0.5f;

        /// <summary>Set by the editor's selection notifier while the source is selected.</summary>
        private bool isGizmoDrawEnabled;

        /// <summary>
        /// Math.Clamp pulls the value into the definition's range. For maxDistance, 12000 becomes
        /// 10000 and -3 becomes 0. The same Property instance is returned, changed in place.
        /// </summary>
        Property<float> ClampToDefinition(Property<float> property)
        {
            property.Value = Math.Clamp(property.Value, property._propertyDefinition.min, property._propertyDefinition.max);
            return property;
        }

        void OnDrawGizmos()
        {
            // Both flags must be set for anything to be drawn. The sphere's radius is the gizmo
            // scale, and its colour is yellow with the configured alpha. For example, a scale of 2
            // with alpha 0.5 gives a half-transparent wire sphere of radius 2 around the source.
            if (isGizmoDrawEnabled && sourceRadiationGizmoEnabled)
            {
                Gizmos.color = new Color(1, 1, 0, sourceRadiationGizmoAlpha);
                Gizmos.DrawWireSphere(transform.position, sourceRadiationGizmoScale);
            }
        }
    }
}
