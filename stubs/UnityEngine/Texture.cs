// Stand-in for UnityEngine.Texture and Texture2D (the Unity engine is not part of this project).
// No pixels: a texture holds its size; a blank one is 2×2.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
    }

    public class Texture2D : Texture
    {
        internal const int BlankSize = 2;

        // A blank texture, as a placeholder asset.
        internal Texture2D() : this(BlankSize, BlankSize) { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }
}
