// Stand-in for Unity's Input and Touch: no device; the engine's input stand-in may set touches and pressed keys for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        // Set by the engine's input stand-in between frames; empty otherwise.
        internal static Touch[] s_Touches = new Touch[0];
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => s_Touches.Length > 0 ? (Vector3)s_Touches[0].position : Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began;
    }
}
