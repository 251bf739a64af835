/*
 * Repairs missing script references by rewriting asset identifiers in every .meta file under the
 * project's Assets folder. The menu command first runs UpdateGUIDs, which reads the runtime
 * library's meta file and package.json. If either stored identifier is absent, it seeds both from
 * the first identifier found, then loads them into the static oldGuid and newGuid fields. The
 * window lets the user edit those two fields, and Apply passes them to FindAndReplaceGUIDs. That
 * method replaces every "guid: old" text with "guid: new" in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MelreNix.Soundfield
{
	/// <summary>
	/// Mirrors package.json for JsonUtility; writing the object back emits only these public
	/// fields.
	/// </summary>
	[Serializable]
	class JsonPackage
	{
		public string name;
		public string displayName;
		public string version;
		public string unity;
		public string description;
		public string lastGUID;
		public string currentGUID;
		public string[] keywords;
	}
	class MLGUIDResolver : EditorWindow
	{
		static string oldGuid = "";
		static string newGuid = "";
		private const string RuntimeDLLMetaPath = "Packages/com.melrenix.soundfield/Runtime/msa_runtime.dll.meta";
		private const string PackageJsonPath = "Packages/com.melrenix.soundfield/package.json";

		[MenuItem("MelreNix/MSA/Resolve Missing Scripts")]
		private static void Init()
		{
			UpdateGUIDs();
			GetWindow(typeof(MLGUIDResolver), true, "Resolve Missing Scripts");
		}

		public static void UpdateGUIDs()
		{
			// Turns off asset database auto refresh while package.json may be rewritten; the
			// AllowAutoRefresh call at the end turns it back on, so the two calls must stay
			// paired.
			AssetDatabase.DisallowAutoRefresh();
			// Get guids from the runtime dll meta file, and the last guid from our package json file
			List<string> guids = GetGuids(System.IO.File.ReadAllText(System.IO.Path.GetFullPath(RuntimeDLLMetaPath)));
			var package = JsonUtility.FromJson<JsonPackage>(System.IO.File.ReadAllText(System.IO.Path.GetFullPath(PackageJsonPath)));
			// When the package json has no guids yet, seed both from the runtime dll meta file
			if (package.lastGUID == null || package.currentGUID == null)
			{
				package.currentGUID = guids[0];
				package.lastGUID = guids[0];
				System.IO.File.WriteAllText(PackageJsonPath, JsonUtility.ToJson(package));
			}
			oldGuid = package.lastGUID;
			newGuid = package.currentGUID;

			AssetDatabase.AllowAutoRefresh();
		}

        void OnGUI()
        {
			oldGuid = EditorGUILayout.TextField("Old GUID", oldGuid);
			newGuid = EditorGUILayout.TextField("New GUID", newGuid);
			// When either field is empty, the GUI is disabled, so the Apply button below is drawn
			// but cannot be pressed.
			if (String.IsNullOrEmpty(oldGuid) || String.IsNullOrEmpty(newGuid))
			{
				GUI.enabled = false;
				EditorGUILayout.LabelField("Please provide both GUIDs");
			}
			if (GUILayout.Button(new GUIContent("Apply")))
			{
				FindAndReplaceGUIDs(oldGuid, newGuid);
			}
		}

		/// <summary>
		/// For example, going from C:/Proj/Assets to C:/Proj/Assets/Audio/a.meta gives
		/// Assets/Audio/a.meta, because the base path has no trailing separator; unescaping turns
		/// %20 back into spaces.
		/// </summary>
		static string MakeRelativePath(string fromPath, string toPath)
		{
			Uri fromUri = new Uri(fromPath);
			Uri toUri = new Uri(toPath);

			return Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());
		}

		static void FindAndReplaceGUIDs(string oldGuid, string newGuid)
		{
			string[] searchableFileExstensions = new string[] { "*.meta" };

			string projectPath = System.IO.Path.GetFullPath(".") + System.IO.Path.DirectorySeparatorChar + "Assets";
			List<string> filesToFix = new List<string>();

			foreach (string extension in searchableFileExstensions)
				filesToFix.AddRange(System.IO.Directory.GetFiles(projectPath, extension, System.IO.SearchOption.AllDirectories));

			int index = 0;
			foreach (string file in filesToFix)
			{
				// The bar shows the share of files handled so far; for example, 3 of 12 gives
				// 0.25.
				if (!EditorUtility.DisplayCancelableProgressBar("Fixing Assets...", MakeRelativePath(projectPath, file), (float)index / filesToFix.Count))
				{
					string text = System.IO.File.ReadAllText(file);
					text = text.Replace("guid: " + oldGuid, "guid: " + newGuid);
					System.IO.File.WriteAllText(file, text);
					index++;
				}
			}

			EditorUtility.ClearProgressBar();
			EditorUtility.DisplayDialog("Resolve Missing Scripts", "Re-import the broken assets to see any changes", "OK");
		}

		/// <summary>
		/// Checks only the characters and accepts digits and lowercase letters; the caller fixes
		/// the length at 32.
		/// </summary>
		static bool IsGuid(string text)
		{
			// expected guid format is 00112233445566778899aabbccddeeff
			for (int i = 0; i < text.Length; ++i)
			{
				char c = text[i];
				if (c >= '0' && c <= '9')
					continue;
				if (c >= 'a' && c <= 'z')  // guid can't have capitals
					continue;
				return false;
			}
			return true;
		}

		static List<string> GetGuids(string text)
		{
			int n = text.Length;
			int tagLength = "guid: ".Length;
			List<string> result = new List<string>();

			int pos = 0;
			// For example, a tag found at index 10 yields the 32 characters from 16 to 47, and the
			// scan resumes at 48.
			while (pos + tagLength + 32 < n)
			{
				pos = text.IndexOf("guid: ", pos, StringComparison.Ordinal);
				if (pos == -1) break;

				pos += tagLength;

				string guid = text.Substring(pos, 32);
				pos += 32;

				if (IsGuid(guid))
				{
					result.Add(guid);
				}
			}
			return result;
		}
	}
}
