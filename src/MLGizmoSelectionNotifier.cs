/*
 * On each selection change that leaves at least one object selected, clears the private gizmo-draw
 * flag on the point sources marked last time. It then gathers the MLPointSource components on the
 * selected objects and their children and sets the flag on those. The static list carries the
 * marked sources from one selection change to the next.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEditor;
using UnityEngine;


namespace MelreNix.Soundfield
{
    /// <summary>
    /// Notifies selection change of GameObjects from the editor.
    /// Needed to address existence of multiple instances of MLPointSource scripts (e.g. in a prefab derivative)
    /// at the time Selection.selectionChanged triggers, thus potentially incorrectly activating MLPointSource isGizmoDrawEnabled flags.
    ///
    /// @see MLPointSource
    /// </summary>
    [InitializeOnLoad]
    class MLGizmoSelectionNotifier
    {
        /// <summary>
        /// Holds exactly the sources whose flag was set true by the last non-empty selection
        /// change.
        /// </summary>
        private static List<MLPointSource> pointSources = new List<MLPointSource>();

        static MLGizmoSelectionNotifier()
        {
            Selection.selectionChanged += selectionChanged;
        }

        private static void selectionChanged()
        {
            // An empty selection returns early, so sources marked earlier keep their flag set.
            if (Selection.gameObjects.Length > 0)
            {
                // Disable gizmoDraw on all sources
                foreach (var item in pointSources)
                {
                    // The field is looked up by name on each item's runtime type and must exist
                    // there as a private instance field.
                    item.GetType().GetField("isGizmoDrawEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, false);
                }
                pointSources.Clear();

                foreach (var gameObject in Selection.gameObjects)
                {
                    var components = new List<MLPointSource>();

                    // This overload searches the object itself as well as its children; selecting
                    // a parent together with its child adds the child's sources twice, which only
                    // sets their flag twice.
                    gameObject.GetComponentsInChildren<MLPointSource>(components);
                    pointSources.AddRange(components);
                }

                // Enable gizmoDraw on activated sources
                foreach (var item in pointSources)
                {
                    item.GetType().GetField("isGizmoDrawEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, true);
                }
            }
        } // selectionChanged
    } // MLGizmoSelectionNotifier
} // MelreNix.Soundfield
