// Stand-in for UnityEngine.UI.Graphic (the Unity engine is not part of this project): nothing is drawn; a UI graphic holds its colour.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public virtual Material material { get; set; }
    }
}
