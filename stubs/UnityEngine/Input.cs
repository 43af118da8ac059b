// Stand-in for Unity's Input: key and mouse-button state that the host sets between frames; *Down/*Up are true only on the frame of the change.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only a few of Unity's key codes are defined, with the numbers Unity gives them;
    /// GetMouseButton(1) and higher reach codes past Mouse0 that have no name here.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        I = 105,
        P = 112,
        Q = 113,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323
    }

    public class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_pendingDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_pendingUp = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        // The host moves no pointer and tilts no device.
        public static Vector3 mousePosition { get; }

        public static Vector3 acceleration { get; }

        /// <summary>
        /// Only stores the value; no touch input exists in this stub.
        /// </summary>
        public static bool multiTouchEnabled { get; set; }

        // Host side: a key goes down (true) or up (false) before the next frame.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_held.Add(key))
            {
                s_pendingDown.Add(key);
            }
            else if (!down && s_held.Remove(key))
            {
                s_pendingUp.Add(key);
            }
        }

        internal static void BeginFrame()
        {
            s_down = s_pendingDown;
            s_up = s_pendingUp;
            s_pendingDown = new HashSet<KeyCode>();
            s_pendingUp = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_pendingDown.Clear();
            s_pendingUp.Clear();
            s_down.Clear();
            s_up.Clear();
        }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey((KeyCode)((int)KeyCode.Mouse0 + button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown((KeyCode)((int)KeyCode.Mouse0 + button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp((KeyCode)((int)KeyCode.Mouse0 + button)); }
        public static bool anyKey { get { return s_held.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }
    }
}
