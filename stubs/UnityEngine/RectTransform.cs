// Stand-in for UnityEngine.RectTransform (the Unity engine is not part of this project): the transform of a UI
// object, with Unity's defaults for a new one (100 × 100 around its pivot at the centre). Adding one to a
// GameObject takes the place of its plain Transform, as in Unity.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Rect rect { get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }
    }
}
