/*
 * Spins the windmill fan around its local Y axis continuously at a steady speed.
 */
using DG.Tweening;
using UnityEngine;

public class MapWindmill : MonoBehaviour
{
    private static readonly Vector3 FULL_ROTATION = new Vector3(0, 360, 0);
    private const float ROTATION_DURATION = 10.0f;

    [SerializeField] protected Transform m_Fan;

    private Tweener m_RotationTweener;

    private void Awake()
    {
        // Adds 360 degrees every 10 s (36 degrees per second); Incremental loops continue from
        // each loop's end rather than resetting.
        m_RotationTweener = m_Fan.DOLocalRotate(FULL_ROTATION, ROTATION_DURATION, RotateMode.LocalAxisAdd)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Incremental);
    }

    private void OnDestroy()
    {
        // Kills the infinite tween when the windmill is destroyed.
        if (m_RotationTweener != null)
            m_RotationTweener.Kill();
    }
}
