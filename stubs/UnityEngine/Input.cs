// Stand-in for UnityEngine.Input (the Unity engine is not part of this project).
// The host gives the touches, mouse buttons and keys of the coming frame; they last for that frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324
    }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }

        // Host side: what the device reports for the coming frame.
        public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition)
        {
            s_Touches.Add(new Touch { fingerId = fingerId, position = position, phase = phase, deltaPosition = deltaPosition, deltaTime = EngineHost.FrameStep, tapCount = 1 });
        }

        public static void PressKey(KeyCode key)
        {
            if (s_Held.Add(key)) s_Down.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (s_Held.Remove(key)) s_Up.Add(key);
        }

        public static void SetMousePosition(Vector2 position) { mousePosition = position; }

        internal static void EndFrame()
        {
            s_Touches.Clear();
            s_Down.Clear();
            s_Up.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_Held.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
