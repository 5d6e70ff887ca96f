// Stand-in for UnityEngine.EventSystems.EventSystem (the Unity engine is not part of this project): the UI's input module.
// Scene data would set the current one; none is set here.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
    }
}
