// Stand-in for the engine's Input: the host sets the pointer and presses; down/up and keys last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Menu = 319
    }

    public class Input
    {
        internal static bool downThisFrame;
        internal static bool upThisFrame;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButtonDown(int button) => button == 0 && downThisFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && upThisFrame;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// GetKey is true only on the frame the key is pressed, like GetKeyDown, whereas in Unity
        /// GetKey stays true as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        internal static void Press(bool down)
        {
            if (down)
            {
                downThisFrame = true;
            }
            else
            {
                upThisFrame = true;
            }
        }

        internal static void PressKey(KeyCode key) => keys.Add(key);

        internal static void EndFrame()
        {
            downThisFrame = false;
            upThisFrame = false;
            keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
