// Stand-in for UnityEngine.UI.Image (the Unity engine is not part of this project): nothing is drawn; it holds its sprite.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
