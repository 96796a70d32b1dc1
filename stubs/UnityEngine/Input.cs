// Stand-in for UnityEngine.Input: the pointer (mouse or one touch) and key presses the host sets for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static bool pressed;
        internal static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool wasPressed;
        static bool down;
        static bool up;

        public static Vector3 mousePosition { get; internal set; }

        internal static void BeginFrame()
        {
            down = pressed && !wasPressed;
            up = !pressed && wasPressed;
            wasPressed = pressed;
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
        }

        internal static void Reset()
        {
            pressed = wasPressed = down = up = false;
            keysPressed.Clear();
            keysDown.Clear();
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is tracked here, so buttons 1 and 2 always give false; Unity reports
            // them.
            return button == 0 && down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && pressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }
}
