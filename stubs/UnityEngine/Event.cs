// Stand-in for UnityEngine.Event and EventType, the immediate-mode GUI's events (the Unity engine is not part of this project).
// The player never sends OnGUI, so, as outside OnGUI in Unity, there is no current event.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5
    }

    public sealed class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public Vector2 mousePosition { get; set; }
    }
}
