/*
 * Draws wireframe outlines of a capsule and a cylinder in the scene view. Each method builds a
 * fixed local shape with radius 0.5 and height 2 around the origin. A Handles drawing scope then
 * applies the given position, rotation and scale, so callers pass a transform rather than sizes.
 */
using UnityEditor;
using UnityEngine;

namespace MelreNix.Soundfield
{
	public class MLEditor : Editor
	{
		public static void DrawWireCapsule(Vector3 _pos, Quaternion _rot, Vector3 _scale)
		{
			float _main_radius = 0.5f;
			float _total_height = 2f;

			// The TRS matrix maps every Handles call inside the block from local to world space
			// until the scope is disposed; a non-uniform scale stretches the rounded ends as well.
			using (new Handles.DrawingScope(Matrix4x4.TRS(_pos, _rot, _scale)))
			{
				// The straight section's half-length is (2 - 0.5 * 2) / 2 = 0.5, so the cap
				// centers sit at y = ±0.5 and the rounded tips reach y = ±1.
				float _main_offset = (_total_height - _main_radius * 2) / 2f;
				// The top and bottom arcs use opposite angle signs so that each half-circle bulges
				// away from the body, in both planes.
				Handles.DrawWireArc(Vector3.up * _main_offset, Vector3.left, Vector3.back, -180, _main_radius);
				Handles.DrawLine(new Vector3(0, _main_offset, -_main_radius), new Vector3(0, -_main_offset, -_main_radius));
				Handles.DrawLine(new Vector3(0, _main_offset, _main_radius), new Vector3(0, -_main_offset, _main_radius));
				Handles.DrawWireArc(Vector3.down * _main_offset, Vector3.left, Vector3.back, 180, _main_radius);

				Handles.DrawWireArc(Vector3.up * _main_offset, Vector3.back, Vector3.left, 180, _main_radius);
				Handles.DrawLine(new Vector3(-_main_radius, _main_offset, 0), new Vector3(-_main_radius, -_main_offset, 0));
				Handles.DrawLine(new Vector3(_main_radius, _main_offset, 0), new Vector3(_main_radius, -_main_offset, 0));
				Handles.DrawWireArc(Vector3.down * _main_offset, Vector3.back, Vector3.left, -180, _main_radius);

				Handles.DrawWireDisc(Vector3.up * _main_offset, Vector3.up, _main_radius);
				Handles.DrawWireDisc(Vector3.down * _main_offset, Vector3.up, _main_radius);
			}
		}


		public static void DrawWireCilinder(Vector3 _pos, Quaternion _rot, Vector3 _scale)
		{
			float _main_radius = 0.5f;
			float _total_height = 2f;

			using (new Handles.DrawingScope(Matrix4x4.TRS(_pos, _rot, _scale)))
			{
				// The cylinder has no rounded caps, so the whole height of 2 is straight and its
				// end discs sit at y = ±1.
				float _main_offset = (_total_height) / 2f;
				Handles.DrawLine(new Vector3(0, _main_offset, -_main_radius), new Vector3(0, -_main_offset, -_main_radius));
				Handles.DrawLine(new Vector3(0, _main_offset, _main_radius), new Vector3(0, -_main_offset, _main_radius));
				Handles.DrawLine(new Vector3(-_main_radius, _main_offset, 0), new Vector3(-_main_radius, -_main_offset, 0));
				Handles.DrawLine(new Vector3(_main_radius, _main_offset, 0), new Vector3(_main_radius, -_main_offset, 0));

				Handles.DrawWireDisc(Vector3.up * _main_offset, Vector3.up, _main_radius);
				Handles.DrawWireDisc(Vector3.down * _main_offset, Vector3.up, _main_radius);
			}
		}


	}
}
