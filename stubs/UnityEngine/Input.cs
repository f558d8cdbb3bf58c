// Stand-in for the Unity engine: Input (keys and mouse buttons, the mouse position, touches, axes),
// KeyCode and Touch, read from UnityEngine.StandIn.Device, where the host puts what the player's
// device would report. A key is down or up only during the frame after the change.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum KeyCode { None = 0, D = 100, T = 116, Mouse0 = 323 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Device.MousePosition; } }

        public static bool GetKey(KeyCode key) { return Device.held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return Device.down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return Device.up.Contains(key); }

        public static float GetAxis(string axisName) { return Device.Axes.TryGetValue(axisName, out float value) ? value : 0f; }

        public static int touchCount { get { return Device.Touches.Length; } }

        public static Touch[] touches { get { return (Touch[])Device.Touches.Clone(); } }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What the device reports, set by the host between frames (not an engine class the game calls).</summary>
    public static class Device
    {
        /// <summary>The screen in pixels; screen (0, 0) is its bottom-left corner.</summary>
        public static Vector2 ScreenSize = new Vector2(1080, 1920);

        public static Vector3 MousePosition;

        /// <summary>A desktop player has no touches unless the host adds some.</summary>
        public static Touch[] Touches = new Touch[0];

        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        /// <summary>The UI objects under the pointer, topmost first, as the host lays out the screen; empty over the world.</summary>
        public static readonly List<GameObject> UnderPointer = new List<GameObject>();

        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        /// <summary>Presses a key or mouse button (KeyCode.Mouse0 at MousePosition for a tap).</summary>
        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }

        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }

        public static void SeedRandom(int seed) { Random.generator = new System.Random(seed); }

        internal static void EndFrame() { down.Clear(); up.Clear(); }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            Axes.Clear();
            UnderPointer.Clear();
            Touches = new Touch[0];
            MousePosition = Vector3.zero;
        }
    }
}
