// Stand-in for UnityEngine.SpriteRenderer (the Unity engine is not part of this project): nothing is drawn; it holds its sprite.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
