// Stand-in for Unity's Standard Assets the game uses: BloomOptimized (an image effect; nothing is rendered,
// it holds the intensity the game animates), CrossPlatformInputManager (virtual axes; unset axes read 0) and
// the on-screen Joystick that sets them while it is dragged.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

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

    /// <summary>An on-screen stick: a drag sets both axes from its offset (MovementRange is full tilt), release sets them to 0.</summary>
    public class Joystick : MonoBehaviour, IDragHandler, IPointerUpHandler
    {
        public int MovementRange = 100;
        public string horizontalAxisName = "Horizontal";
        public string verticalAxisName = "Vertical";

        public void OnDrag(PointerEventData data)
        {
            var offset = data.position - (Vector2)transform.position;
            CrossPlatformInputManager.SetAxis(horizontalAxisName, Mathf.Clamp(offset.x, -MovementRange, MovementRange) / MovementRange);
            CrossPlatformInputManager.SetAxis(verticalAxisName, Mathf.Clamp(offset.y, -MovementRange, MovementRange) / MovementRange);
        }

        public void OnPointerUp(PointerEventData data)
        {
            CrossPlatformInputManager.SetAxis(horizontalAxisName, 0f);
            CrossPlatformInputManager.SetAxis(verticalAxisName, 0f);
        }
    }
}
