// Stand-in for UnityEngine.UI.Slider (the Unity engine is not part of this project): a UI slider holds its value.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public virtual float value { get; set; }
    }
}
