// Stand-in for UnityEngine.Font (the Unity engine is not part of this project).
// No glyphs: a font holds its material, whose texture is the (blank) font texture.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        // A blank font, as a placeholder asset.
        internal Font()
        {
            material = new Material { mainTexture = new Texture2D() };
        }

        public Material material { get; set; }
    }
}
