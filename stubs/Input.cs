// Stand-in for the Unity engine: input that the host sets before each frame. Keys held give
// GetKey, GetKeyDown on the first frame held and GetKeyUp on release; Horizontal and Vertical
// follow the arrow keys and WASD as Unity's default input manager does (without smoothing); any
// other axis, the joystick names and the mouse are set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape, Space, A, D, S, W, X, Z, UpArrow, DownArrow, RightArrow, LeftArrow, RightAlt, LeftAlt
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> previous = new HashSet<KeyCode>();
        static HashSet<KeyCode> current = new HashSet<KeyCode>();
        static HashSet<int> mouseHeld = new HashSet<int>();
        static HashSet<int> mousePrevious = new HashSet<int>();
        static HashSet<int> mouseCurrent = new HashSet<int>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joysticks = new string[0];

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Touch input is never reported here: the count is fixed at 0 and touches is always an
        /// empty array, unlike Unity, which reports the current touches.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        /// <summary>The keys held from the next frame on.</summary>
        public static void SetKeys(IEnumerable<KeyCode> keys)
        {
            held = new HashSet<KeyCode>(keys);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void SetJoystickNames(params string[] names)
        {
            joysticks = names;
        }

        public static void SetMouse(Vector3 position, params int[] buttons)
        {
            mousePosition = position;
            mouseHeld = new HashSet<int>(buttons);
        }

        internal static void Clear()
        {
            held.Clear();
            previous.Clear();
            current.Clear();
            mouseHeld.Clear();
            mousePrevious.Clear();
            mouseCurrent.Clear();
            axes.Clear();
            joysticks = new string[0];
            mousePosition = Vector3.zero;
        }

        internal static void NextFrame()
        {
            previous = current;
            current = new HashSet<KeyCode>(held);
            mousePrevious = mouseCurrent;
            mouseCurrent = new HashSet<int>(mouseHeld);
        }

        public static bool GetKey(KeyCode key) { return current.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return current.Contains(key) && !previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !current.Contains(key) && previous.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseCurrent.Contains(button) && !mousePrevious.Contains(button); }

        public static string[] GetJoystickNames()
        {
            return joysticks;
        }

        /// <summary>
        /// An axis name that was never set reads as 0 here (plus the key input for Horizontal and
        /// Vertical), unlike Unity, which throws an ArgumentException for an axis not set up in the
        /// input manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            axes.TryGetValue(axisName, out float value);
            if (axisName == "Horizontal")
            {
                value += Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
            }
            else if (axisName == "Vertical")
            {
                value += Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
            }
            return Mathf.Clamp(value, -1, 1);
        }

        static float Keys(KeyCode a, KeyCode b)
        {
            return GetKey(a) || GetKey(b) ? 1 : 0;
        }
    }
}
