// Stand-in for UnityEngine.UI.Selectable and SpriteState (the Unity engine is not part of this project):
// a UI control holds the image it shows and the sprites it swaps in by state. Scene data would point a
// control at the Image on its own object; one never set stands for that.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        Image m_Image;

        public Image image
        {
            get { return m_Image != null ? m_Image : GetComponent<Image>(); }
            set { m_Image = value; }
        }

        public SpriteState spriteState { get; set; }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }
}
