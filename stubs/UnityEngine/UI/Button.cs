// Stand-in for UnityEngine.UI.Button (the Unity engine is not part of this project).
namespace UnityEngine.UI
{
    public class Button : Selectable
    {
    }
}
