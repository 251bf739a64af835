/*
 * Opens a small window showing the installed version of the plugin's package. The menu item starts
 * an asynchronous package-list request and hooks Progress into the editor update loop. Progress
 * polls the request on each tick. When the package name matches, it stores the version in a static
 * field and opens the window, whose OnGUI reads that field. The hook is removed once the request
 * completes, whether it succeeded or failed.
 */
using System;
using UnityEngine;
using UnityEditor;

namespace MelreNix.Soundfield
{
    class MLAbout : EditorWindow
    {
        /// <summary>
        /// Shared between Progress and OnGUI; it stays null until a successful request finds the
        /// package, and the label then shows no version.
        /// </summary>
        static string packageVersion;

        static UnityEditor.PackageManager.Requests.ListRequest Request;

        [MenuItem("MelreNix/MSA/About...")]
        static void List()
        {
            // Client.List returns at once, so its completion has to be polled rather than awaited.
            Request = UnityEditor.PackageManager.Client.List();
            EditorApplication.update += Progress;
        }

        static void Progress()
        {
            // While the request is still running nothing happens, and the hook stays registered
            // for the next tick.
            if (Request.IsCompleted)
            {
                if (Request.Status == UnityEditor.PackageManager.StatusCode.Success)
                { 
                    foreach (var package in Request.Result)
                    {
                        if (package.name == "com.melrenix.soundfield")
                        {
                            packageVersion = package.version;
                            MLDebugLog.LogInfo("Version is " + packageVersion);

                            MLAbout aboutWindow = CreateInstance<MLAbout>();
                            aboutWindow.position = new Rect(Screen.width/2, Screen.height/2, 280, 60);                            
                            aboutWindow.Show();
                        }
                    }
                }
                    
                else if(Request.Status >= UnityEditor.PackageManager.StatusCode.Failure )
                        MLDebugLog.LogError(Request.Error.message);

                // Unsubscribing only after completion keeps polling alive until a result exists,
                // then stops Progress from running on every later tick.
                EditorApplication.update -= Progress;
            }
        }

        static void Init()
        {
            List();
        }

        /// <summary>
        /// Each label sits between two flexible spaces, which centres it horizontally in the
        /// window.
        /// </summary>
        void OnGUI()
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("MSA Plugin Version " + packageVersion);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(15.0f);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace(); 
            GUILayout.Label("By");
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(5.0f);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("MelreNix");
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
    } // MLAbout
} // MelreNix
