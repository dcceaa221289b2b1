// Stand-in for Unity's Standard Assets the game uses: BloomOptimized (an image effect; nothing is rendered,
// it holds the intensity the game animates) and CrossPlatformInputManager (virtual axes; the start or a
// test sets them with SetAxis, unset axes read 0).
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float intensity = 0.75f;
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        public static void SetAxis(string name, float value) => axes[name] = value;
        internal static void Reset() => axes.Clear();
    }
}
