/*
 * Drifts the cloud layer toward a target anchor, then puts it back and repeats forever.
 */
using DG.Tweening;
using UnityEngine;

public class MapClouds : MonoBehaviour
{
    private const float DURATION = 60.0f;
    private const float DELAY = 15.0f;

    [SerializeField] protected Transform m_Clouds;
    [SerializeField] protected Transform m_TargetAnchor;

    protected Sequence m_Sequence;
    protected Vector3 m_CloudsStartingPos;

    public void Awake()
    {
        m_CloudsStartingPos = m_Clouds.localPosition;

        m_Sequence = DOTween.Sequence();
        // Each loop waits 15 s, then moves the clouds in world space linearly to the anchor's
        // position as of Awake over 60 s, giving a 75 s cycle.
        m_Sequence.Append(m_Clouds.DOMove(m_TargetAnchor.position, DURATION, false).SetEase(Ease.Linear).SetDelay(DELAY));
        // Restart loops send the clouds back to their start before each new drift.
        m_Sequence.SetLoops(-1, LoopType.Restart);
    }

    private void OnDestroy()
    {
        // Nulling the field after Kill keeps a second destroy path from touching the dead
        // sequence.
        if (m_Sequence != null)
        {
            m_Sequence.Kill();
            m_Sequence = null;
        }
    }
}
