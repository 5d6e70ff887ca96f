// Stand-in for UnityEngine.RenderTexture (the Unity engine is not part of this project): nothing is rendered into it.
// A render texture holds its size, depth-buffer bits and format; a blank one is 2×2.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() : this(Texture2D.BlankSize, Texture2D.BlankSize, 24, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        // The render texture drawn into (null: the screen).
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }
}
