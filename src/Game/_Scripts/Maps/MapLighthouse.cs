/*
 * Turns the lighthouse light anchor around its local Y axis continuously at a constant speed.
 */
using DG.Tweening;
using UnityEngine;

public class MapLighthouse : MonoBehaviour
{
    private static readonly Vector3 ROTATION = new Vector3(0, 360, 0);
    private const float ROTATION_DURATION = 15.0f; 

    [SerializeField] private Transform m_RotationAnchor;

    private Tweener m_RotationTweener;

    private void Awake()
    {
        // LocalAxisAdd adds a full 360 degrees every 15 s, and the linear ease keeps a steady 24
        // degrees per second across loop boundaries.
        m_RotationTweener = m_RotationAnchor.DOLocalRotate(ROTATION, ROTATION_DURATION, RotateMode.LocalAxisAdd)
            .SetEase(Ease.Linear)
            .SetLoops(-1);
    }

    private void OnDestroy()
    {
        // Kills the infinite tween when the object goes away.
        if (m_RotationTweener != null)
            m_RotationTweener.Kill();
    }
}
