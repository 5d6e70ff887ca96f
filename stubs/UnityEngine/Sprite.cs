// Stand-in for UnityEngine.Sprite (the Unity engine is not part of this project).
// A sprite holds the texture, rect and pivot it was cut with.
namespace UnityEngine
{
    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public sealed class Sprite : Object
    {
        internal Texture2D m_Texture;
        internal Rect m_Rect;
        internal Vector2 m_Pivot;

        // A blank sprite, as a placeholder asset.
        internal Sprite()
        {
            m_Texture = new Texture2D();
            m_Rect = new Rect(0f, 0f, Texture2D.BlankSize, Texture2D.BlankSize);
            m_Pivot = new Vector2(0.5f, 0.5f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot);
        }
    }
}
