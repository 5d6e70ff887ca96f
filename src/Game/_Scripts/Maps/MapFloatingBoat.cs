/*
 * Rocks a boat model back and forth about its local X axis forever, first tipping toward a
 * randomly chosen side.
 */
using DG.Tweening;
using UnityEngine;

public class MapFloatingBoat : MonoBehaviour
{
    private static readonly Vector3 ROTATION = new Vector3(25.0f, 0, 0);
    private const float ROTATION_DURATION = 4.0f;

    [SerializeField] protected Transform m_Boat;
    [SerializeField] protected float m_RotationAmount;

    protected Tweener m_RockingTweener;

    private void Awake()
    {
        Vector3 finalRotation = Vector3.zero;
        // Range(0, 10) returns 0 to 9, so the five even values tilt positive first and the five
        // odd values tilt negative.
        finalRotation.x = UnityEngine.Random.Range(0, 10) % 2 == 0 ? m_RotationAmount : -m_RotationAmount;
        // SetRelative offsets from the current local rotation, and infinite Yoyo loops swing
        // between rest and the tilt, 4 s each way.
        m_RockingTweener = m_Boat.DOLocalRotate(finalRotation, ROTATION_DURATION)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine)
            .SetRelative();
    }

    private void OnDestroy()
    {
        // Kills the endless tween so it stops driving the destroyed transform.
        if (m_RockingTweener != null)
            m_RockingTweener.Kill();
    }
}
