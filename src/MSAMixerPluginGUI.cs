/*
 * Gives the mixer effect an inspector that links it to a point sound source through a float "ID"
 * parameter. OnGUI reads the stored ID, finds the scene source whose UniqueIDFloat matches it and
 * shows that source in an object field. Choosing a different source writes its ID back, and
 * clearing the field writes -1. The enum lists the spatializer parameter indices.
 */
using System;
using UnityEngine;
using UnityEditor;

namespace MelreNix.Soundfield
{
	public class MSAMixerPluginGUI : IAudioEffectPluginGUI
	{
		public override string Name
		{
			get { return "MSA Mixer"; }
		}

		public override string Description
		{
			get { return ""; }
		}

		public override string Vendor
		{
			get { return "MelreNix"; }
		}
		public override bool OnGUI(IAudioEffectPlugin plugin)
		{
			float[] id;
			plugin.GetFloatBuffer("ID", out id, 1);
			float id_value = id[0];
			MLPointSource _selected = null;

			// The true argument includes inactive objects; the first exact float match wins, and
			// if nothing matches the field shows empty.
			foreach (MLPointSource _point_source in UnityEngine.Object.FindObjectsOfType<MLPointSource>(true))
			{
				if (_point_source.UniqueIDFloat == id_value)
				{
					_selected = _point_source;
					break;
				}
			}

			MLPointSource _new_point_source = EditorGUILayout.ObjectField(new GUIContent("Point Source: "), _selected, typeof(MLPointSource), true) as MLPointSource;

			if (_new_point_source == null)
			{
				plugin.SetFloatParameter("ID", -1f);
			}
			else
			{
				// Writes only when the pick changes, so redrawing with the same source sets
				// nothing.
				if (_new_point_source != _selected)
				{
					plugin.SetFloatParameter("ID", _new_point_source.UniqueIDFloat);
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The values are implicit positions starting at 0, so P_NUM is 42, the number of entries
	/// before it; inserting or reordering entries shifts every later index.
	/// </summary>
	public enum SpatializerParameters
	{
		IS_LISTENER_PLUGIN,
		S_ID,
		S_BILLBOARDING,
		S_SEND_TO_MIXER_GROUP,
		S_OVERRIDE_3D_PROPERTIES,
		S_ATTENUATIONMIN,
		S_ATTENUATIONMAX,
		S_ROLLOFFFACTOR,
		S_OMNIDIRECTIONAL,
		S_INNERANGLE,
		S_OUTERANGLE,
		S_OUTERGAIN_MAIN,
		S_OUTERGAIN_LF,
		S_OUTERGAIN_MF,
		S_OUTERGAIN_HF,
		S_GAIN,
		S_OBSTRUCTION_OVERIDE_MAIN,
		S_OBSTRUCTION_OVERIDE_LF,
		S_OBSTRUCTION_OVERIDE_MF,
		S_OBSTRUCTION_OVERIDE_HF,
		S_DIRECT_LEVEL_MAIN,
		S_DIRECT_LEVEL_LF,
		S_DIRECT_LEVEL_MF,
		S_DIRECT_LEVEL_HF,
		S_INDIRECT_LEVEL_MAIN,
		S_INDIRECT_LEVEL_LF,
		S_INDIRECT_LEVEL_MF,
		S_INDIRECT_LEVEL_HF,
		S_REFLECTIONS_SEND_LEVEL_MAIN,
		S_REFLECTIONS_SEND_LEVEL_LF,
		S_REFLECTIONS_SEND_LEVEL_MF,
		S_REFLECTIONS_SEND_LEVEL_HF,
		S_DISPERSION_SEND_LEVEL_MAIN,
		S_DISPERSION_SEND_LEVEL_LF,
		S_DISPERSION_SEND_LEVEL_MF,
		S_DISPERSION_SEND_LEVEL_HF,
		S_REVERB_SEND_LEVEL_MAIN,
		S_REVERB_SEND_LEVEL_LF,
		S_REVERB_SEND_LEVEL_MF,
		S_REVERB_SEND_LEVEL_HF,
		S_CPU_USAGE,
		S_IS_APPLICATION_PAUSED,
		P_NUM
	};
}
