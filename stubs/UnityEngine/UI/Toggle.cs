// Stand-in for UnityEngine.UI.Toggle (the Unity engine is not part of this project): a UI toggle holds whether it is on.
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }
}
