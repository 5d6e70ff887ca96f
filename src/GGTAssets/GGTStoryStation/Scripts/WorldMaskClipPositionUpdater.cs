/*
 * Every frame, writes an anchor's world X/Y position into _MaskCenter and its local X/Y scale into
 * _MaskSize on two materials, leaving Z and W at zero.
 */
using UnityEngine;

public class WorldMaskClipPositionUpdater : MonoBehaviour
{
    private const string MASK_CENTER_NAME = "_MaskCenter";
    private const string MASK_SIZE_NAME = "_MaskSize";


    [SerializeField]
    protected Transform m_WorldAnchor = null;

    [SerializeField]
    protected Material m_ULRenderer = null;

    [SerializeField]
    protected Material m_OLRenderer = null;


    private Vector4 m_CachedVector4 = Vector4.zero;


    protected void Update()
    {
        m_CachedVector4 = new Vector4(m_WorldAnchor.position.x, m_WorldAnchor.position.y);

        m_ULRenderer.SetVector(MASK_CENTER_NAME, m_CachedVector4);
        m_OLRenderer.SetVector(MASK_CENTER_NAME, m_CachedVector4);


        // Example: a localScale of (4, 1, 1) gives (4, 1, 0, 0). Because localScale is read, any
        // scaling on the parent is not included.
        m_CachedVector4 = new Vector4(m_WorldAnchor.localScale.x, m_WorldAnchor.localScale.y);

        m_ULRenderer.SetVector(MASK_SIZE_NAME, m_CachedVector4);
        m_OLRenderer.SetVector(MASK_SIZE_NAME, m_CachedVector4);
    }
}
