using UnityEngine;

/// <summary>
/// The track's lens flare: shown while its source is in the main camera's view.
/// </summary>
public class LensFlareController : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_Flare;

    protected Camera m_Camera;

    public void Init()
    {
        m_Camera = CameraManager.Instance.MainCamera;
    }

    protected void LateUpdate()
    {
        if (m_Camera == null || m_Flare == null)
        {
            return;
        }

        Vector3 viewport = m_Camera.WorldToViewportPoint(transform.position);
        m_Flare.SetActive(viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f);
    }
}
