/*
 * Resizes a BoxCollider once, in Awake, to match the GUI camera's viewport in world units against
 * a design size. With no anchor, the collider's half-extents are scaled by the ratio of viewport
 * to design size on the axes the scale type selects. With an anchor, the scale type is ignored.
 * One extent grows or shrinks by a quarter of the size difference, and the center then shifts so
 * that the anchored edge stays in place. The z extent is never changed.
 */
using UnityEngine;

/// <summary>
/// Script that allows you to make changes to a gui scale when the viewport resizes
/// </summary>
public class ResizeColliderToResizeCam : MonoBehaviour
{
    /// <summary>
    /// Control edge anchoring a width reduction (or increase) will cause
    /// </summary>
    public enum eAnchorPos
    {
        NONE,
        LEFT,
        RIGHT,
        BOTTOM,
        TOP,
    }
    /// <summary>
    /// Control how to scale box collider dimensions
    /// </summary>
    public enum eScaleType
    {
        ALL,
        WIDTH_ONLY,
        HEIGHT_ONLY,
    }
    public eAnchorPos m_Anchor;
    public eScaleType m_ScaleType;
    public Vector2 m_DefaultSize = new Vector2(1024.0f, 768.0f);
    public BoxCollider m_BoxCollider;
    Vector3 m_StartExtents;
    float m_ScreenHeight;
    float m_ScreenWidth;

    private void Awake()
    {
        // Reads the viewport size once, so later camera changes do not resize the collider.
        m_ScreenHeight = CameraManager.Instance.GUICamera.orthographicSize * 2.0f;
        m_ScreenWidth = m_ScreenHeight * CameraManager.Instance.GUICamera.aspect;
        if (m_BoxCollider == null)
        {
            m_BoxCollider = GetComponent<Collider>() as BoxCollider;
            if (m_BoxCollider == null)
            {
                Debug.LogError("No BoxCollider on gameObject!");
            }
        }
        // Keeps half the collider size, because every adjustment below works on half-extents.
        m_StartExtents = m_BoxCollider.size / 2.0f;
        Resize();
    }

    void Resize()
    {
        float screenHeight = m_ScreenHeight;
        float screenWidth = m_ScreenWidth;
        // For example, a viewport 1365 wide against a design width of 1024 gives a ratio of about
        // 1.33. Scaling the width then makes the collider a third wider around its center.
        float ratioScaleX = (screenWidth / m_DefaultSize.x);
        float ratioScaleY = (screenHeight / m_DefaultSize.y);
        Vector3 newExtents = m_StartExtents;
        if (m_Anchor == eAnchorPos.NONE)
        {
            switch (m_ScaleType)
            {
                case eScaleType.ALL:
                    newExtents.x *= ratioScaleX;
                    newExtents.y *= ratioScaleY;
                    break;
                case eScaleType.WIDTH_ONLY:
                    newExtents.x *= ratioScaleX;
                    break;
                case eScaleType.HEIGHT_ONLY:
                    newExtents.y *= ratioScaleY;
                    break;
            }
        }
        else
        {
            // A positive difference means the viewport is smaller than the design size, so the
            // extent shrinks.
            float diffX = m_DefaultSize.x - screenWidth;
            float diffY = m_DefaultSize.y - screenHeight;
            switch (m_Anchor)
            {
                case eAnchorPos.NONE:
                default:
                    break;
                case eAnchorPos.LEFT:
                case eAnchorPos.RIGHT:
                    // For example, a viewport 1280 wide gives diffX of -256, so the half-extent
                    // grows by 64 and the full width grows by 128.
                    newExtents.x -= (diffX / 4.0f);
                    break;
                case eAnchorPos.BOTTOM:
                case eAnchorPos.TOP:
                    newExtents.y -= (diffY / 4.0f);
                    break;
            }
        }
        m_BoxCollider.size = ((newExtents * 2.0f));
        if (m_Anchor != eAnchorPos.NONE)
        {
            Vector3 newCenter = Vector3.zero;
            switch (m_Anchor)
            {
                case eAnchorPos.NONE:
                default:
                    break;
                case eAnchorPos.LEFT:
                    // Moving the center by the extent change keeps the left edge fixed. With the
                    // 64 unit growth above, the center moves 64 to the right, so the right edge
                    // moves out by 128.
                    newCenter.x = newExtents.x - m_StartExtents.x;
                    break;
                case eAnchorPos.RIGHT:
                    newCenter.x = -(newExtents.x - m_StartExtents.x);
                    break;
                case eAnchorPos.BOTTOM:
                    newCenter.y = newExtents.y - m_StartExtents.y;
                    break;
                case eAnchorPos.TOP:
                    newCenter.y = -(newExtents.y - m_StartExtents.y);
                    break;
            }
            // The shift is added to the center the collider already has, so any offset set in the
            // editor is kept.
            m_BoxCollider.center += newCenter;
        }
    }
}
