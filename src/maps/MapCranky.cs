/*
 * Swings a crane head half a turn around its local Y axis and back, pausing before each swing, in
 * an endless loop.
 */
using DG.Tweening;
using UnityEngine;

public class MapCranky : MonoBehaviour
{
    private static readonly Vector3 ROTATION_AMOUNT = new Vector3(0, 180, 0);

    private const float ROTATION_DURATION = 8.0f;
    private const float HOOK_MOVE_DISTANCE = 100.0f;
    private const float ROPE_TARGET_SCALE_Z = 7.25f;
    private const float COMMON_DELAY = 3.0f;

    [SerializeField] protected Transform m_Head;
    [SerializeField] protected Transform m_Hook;
    [SerializeField] protected Transform m_Rope;

    protected Sequence m_Sequence;

    private void Awake()
    {
        Vector3 startingRopeScale = m_Head.localEulerAngles;
        m_Sequence = DOTween.Sequence();
        // The first step waits 3 s, then adds 180 degrees relative to the current local rotation
        // over 8 s.
        m_Sequence.Append(m_Head.DOLocalRotate(ROTATION_AMOUNT, ROTATION_DURATION).SetRelative().SetDelay(COMMON_DELAY));

        // The second step waits another 3 s and removes the same 180 degrees, returning to the
        // start pose, so each loop lasts 22 s.
        m_Sequence.Append(m_Head.DOLocalRotate(-ROTATION_AMOUNT, ROTATION_DURATION).SetRelative().SetDelay(COMMON_DELAY));

        // Because every loop ends where it began, Restart loops repeat without a visible jump.
        m_Sequence.SetLoops(-1, LoopType.Restart);
    }

    private void OnDestroy()
    {
        // Kills the sequence and clears the field so it stops driving the destroyed transforms.
        if (m_Sequence != null)
        {
            m_Sequence.Kill();
            m_Sequence = null;
        }
    }
}
