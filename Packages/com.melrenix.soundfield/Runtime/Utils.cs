/*
 * Shared helpers of the runtime: gain conversions between linear and decibels, where -80 dB stands
 * for silence, the global settings asset, and the package's log prefix.
 */
using System;
using UnityEngine;

namespace MelreNix.Soundfield
{
    public static class Utils
    {
        public const float MinDB = -80.0f;

        public static float LinearToDB(float linear)
        {
            return linear <= 0 ? MinDB : Math.Max(MinDB, 20.0f * (float)Math.Log10(linear));
        }

        public static float DBToLinear(float db)
        {
            return db <= MinDB ? 0 : (float)Math.Pow(10, db / 20.0f);
        }
    }

    public static class MLDebugLog
    {
        public static void LogInfo(string message) { Debug.Log("[MSA] " + message); }
        public static void LogError(string message) { Debug.LogError("[MSA] " + message); }
    }

    /// <summary>Project-wide settings, loaded from Resources/MSAGlobalScriptableObject.</summary>
    public class MSAGlobalScriptableObject : ScriptableObject
    {
        public bool autoCreateMLListener;
    }
}
