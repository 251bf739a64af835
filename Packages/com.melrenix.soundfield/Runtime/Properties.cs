/*
 * Inspector-facing values: a Property holds a value together with its definition (label, tooltip
 * and range), and the attributes below tell the editor drawers how to show a field.
 */
using UnityEngine;

namespace MelreNix.Soundfield
{
    public class PropertyBase { }

    public class PropertyDefinition<T>
    {
        public string label;
        public string tooltip;
        public T min;
        public T max;

        public PropertyDefinition(string label, string tooltip, T min, T max)
        {
            this.label = label;
            this.tooltip = tooltip;
            this.min = min;
            this.max = max;
        }
    }

    public class Property<T> : PropertyBase
    {
        public PropertyDefinition<T> _propertyDefinition;

        public T Value { get; set; }

        public Property(PropertyDefinition<T> definition, T value)
        {
            _propertyDefinition = definition;
            Value = value;
        }
    }

    /// <summary>
    /// An empty label or tooltip leaves the drawer's own; postEditChangeProperty names a method of
    /// the component that is called with the Property after an edit.
    /// </summary>
    public class PropertyBaseAttribute : PropertyAttribute
    {
        public string label = "";
        public string tooltip = "";
        public string postEditChangeProperty = "";
    }

    public class TooltipAttribute : PropertyBaseAttribute { }
    public class FloatAttribute : PropertyBaseAttribute { }
    public class IntAttribute : PropertyBaseAttribute { }
    public class BoolAttribute : PropertyBaseAttribute { }
    public class DecibelsSliderAttribute : PropertyBaseAttribute { }

    public enum SliderAttributeType { Linear, DecibelVolume }

    public class SliderAttribute : PropertyBaseAttribute
    {
        public SliderAttributeType type = SliderAttributeType.Linear;
    }

    public class MinFloat : PropertyAttribute
    {
        public float min;
        public MinFloat(float min) { this.min = min; }
    }

    /// <summary>Disables the field while the bool field named target equals active.</summary>
    public class DisableIfPropertyIsActive : PropertyAttribute
    {
        public string target;
        public bool active;

        public DisableIfPropertyIsActive(string target, bool active)
        {
            this.target = target;
            this.active = active;
        }
    }

    public class NotifyIfPropertyIsChanged : PropertyAttribute
    {
        public string postEditChangeProperty;
        public NotifyIfPropertyIsChanged(string postEditChangeProperty) { this.postEditChangeProperty = postEditChangeProperty; }
    }

    /// <summary>Four-band level: main, low, mid and high frequency gains, linear from 0 to 1.</summary>
    public class MultibandLevel
    {
        [Slider(type = SliderAttributeType.DecibelVolume)] public Property<float> main;
        [Slider(type = SliderAttributeType.DecibelVolume)] public Property<float> lf;
        [Slider(type = SliderAttributeType.DecibelVolume)] public Property<float> mf;
        [Slider(type = SliderAttributeType.DecibelVolume)] public Property<float> hf;

        public MultibandLevel(float value)
        {
            main = new Property<float>(new PropertyDefinition<float>("Main", "Gain over all frequencies", 0, 1), value);
            lf = new Property<float>(new PropertyDefinition<float>("LF", "Low frequency gain", 0, 1), value);
            mf = new Property<float>(new PropertyDefinition<float>("MF", "Mid frequency gain", 0, 1), value);
            hf = new Property<float>(new PropertyDefinition<float>("HF", "High frequency gain", 0, 1), value);
        }
    }
}
