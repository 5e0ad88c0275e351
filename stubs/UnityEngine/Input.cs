// Stand-in for UnityEngine.Input and KeyCode: keys pressed by the player program (Input.Press), each
// down in the next frame and up in the frame after.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32, KeypadEnter = 271
    }

    public static class Input
    {
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static HashSet<KeyCode> toPress = new HashSet<KeyCode>(), toRelease = new HashSet<KeyCode>();

        public static void Press(KeyCode key) { toPress.Add(key); }

        internal static void BeginFrame()
        {
            down = toPress;
            up = toRelease;
            toRelease = new HashSet<KeyCode>(down);
            toPress = new HashSet<KeyCode>();
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
    }
}
