// Stand-in for UnityEngine.RenderTexture (the Unity engine is not part of this project): nothing is rendered into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        internal RenderTexture() { }
    }
}
