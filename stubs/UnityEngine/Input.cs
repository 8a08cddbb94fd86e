// Stand-in for the Unity engine: Input, fed by the host or a test through the stand-in's own SetKey,
// SetMouseButton and the mousePosition setter. A key's Down (or Up) holds for the one Frame after it
// was pressed (or released). Mouse buttons are the keys Mouse0..Mouse6, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetKeyUp(KeyCode key) => released.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // The stand-in's own.
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld && held.Add(key)) pressed.Add(key);
            if (!isHeld && held.Remove(key)) released.Add(key);
        }

        // The stand-in's own.
        public static void SetMouseButton(int button, bool isHeld)
        {
            SetKey(KeyCode.Mouse0 + button, isHeld);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
