/*
 * Plays one-off stunt rotations on an animation anchor, chosen from a configurable list through a
 * shuffle bag. Init must run before PlayStuntAnimation so the bag exists. A stunt starts only
 * while none is running, and the DOTween rotation's completion callback returns the anchor to
 * identity and clears the current stunt. Reset and CleanUp kill any running tween without
 * completing it; CleanUp also drops the bag, so Init is needed again before the next random stunt.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public class TrainBodyAnimationController : MonoBehaviour
{
    public enum eStuntType
    {
        NONE,
        BARREL_LEFT,
        BARREL_RIGHT,
        FRONT_FLIP,
        BACK_FLIP,
        THREE_SIXTY_LEFT,
        THREE_SIXTY_RIGHT
    }

    [SerializeField] protected Transform m_AnimationAnchor;
    [SerializeField] protected List<eStuntType> m_PossibleStunts = new List<eStuntType>();

    /// <summary>
    /// Built in Init from m_PossibleStunts; null before Init and after CleanUp.
    /// </summary>
    protected ProbabilityShuffleBag<eStuntType> m_ProbabilityShuffleBag;

    /// <summary>
    /// NONE means no stunt is playing; OnStuntCompleted, Reset and CleanUp set it back, and
    /// PlayStuntAnimation checks it to avoid overlapping stunts.
    /// </summary>
    protected eStuntType m_CurrentStuntType;
    public eStuntType CurrentStuntType { get { return m_CurrentStuntType; } }

    protected Tweener m_StuntTweener;

    protected void OnDestroy()
    {
        CleanUp();
    }

    public void Init()
    {
        m_ProbabilityShuffleBag = new ProbabilityShuffleBag<eStuntType>(m_PossibleStunts);
    }

    public void Reset()
    {
        if (m_StuntTweener != null)
        {
            // Killed without completing, so OnStuntCompleted does not run; the anchor is reset by
            // hand below instead.
            m_StuntTweener.Kill(false);
            m_StuntTweener = null;
        }

        m_AnimationAnchor.localPosition = Vector3.zero;
        m_AnimationAnchor.localEulerAngles = Vector3.zero;
        m_AnimationAnchor.localScale = Vector3.one;

        m_CurrentStuntType = eStuntType.NONE;
    }

    public void CleanUp()
    {
        if (m_StuntTweener != null)
        {
            m_StuntTweener.Kill(false);
            m_StuntTweener = null;
        }

        m_ProbabilityShuffleBag = null;

        m_CurrentStuntType = eStuntType.NONE;
    }

    public void PlayStuntAnimation(float currentVelocity, bool isHuman)
    {
        // Nothing starts if a stunt is already playing or the list is empty, and the voice-over
        // plays only when a stunt actually starts.
        if (m_CurrentStuntType == eStuntType.NONE && m_PossibleStunts.Count > 0)
        {
            m_CurrentStuntType = m_ProbabilityShuffleBag.GetNext();
            PlaySpecificStuntAnimation(m_CurrentStuntType, currentVelocity);

            if (isHuman)
            {
                VOController.PlayVoiceOver(VOUtilities.GetRandomStuntVO());
            }
        }
    }

    public void PlaySpecificStuntAnimation(eStuntType stuntType, float currentVelocity)
    {
        if (m_StuntTweener != null)
        {
            // Kill(true) completes the running tween first, which fires OnStuntCompleted and snaps
            // the anchor back before the new rotation is added. NONE matches no case, so it only
            // ends the running stunt.
            m_StuntTweener.Kill(true);
        }

        float stuntDuration = GetStuntDuration(currentVelocity);

        switch (stuntType)
        {
            case eStuntType.BARREL_LEFT:
                // LocalAxisAdd adds one full turn around the local axis from the current rotation;
                // the sign of 360 picks the direction.
                m_StuntTweener = m_AnimationAnchor.DOLocalRotate(new Vector3(0f, 0f, -360f), stuntDuration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).OnComplete(OnStuntCompleted);
                break;

            case eStuntType.BARREL_RIGHT:
                m_StuntTweener = m_AnimationAnchor.DOLocalRotate(new Vector3(0f, 0f, 360f), stuntDuration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).OnComplete(OnStuntCompleted);
                break;

            case eStuntType.THREE_SIXTY_RIGHT:
                m_StuntTweener = m_AnimationAnchor.DOLocalRotate(new Vector3(0f, 360f, 0f), stuntDuration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).OnComplete(OnStuntCompleted);
                break;

            case eStuntType.THREE_SIXTY_LEFT:
                m_StuntTweener = m_AnimationAnchor.DOLocalRotate(new Vector3(0f, -360f, 0f), stuntDuration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).OnComplete(OnStuntCompleted);
                break;

            case eStuntType.FRONT_FLIP:
                m_StuntTweener = m_AnimationAnchor.DOLocalRotate(new Vector3(360f, 0f, 0f), stuntDuration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).OnComplete(OnStuntCompleted);
                break;

            case eStuntType.BACK_FLIP:
                m_StuntTweener = m_AnimationAnchor.DOLocalRotate(new Vector3(-360f, 0f, 0f), stuntDuration, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad).OnComplete(OnStuntCompleted);
                break;
        }
    }

    protected void OnStuntCompleted()
    {
        m_AnimationAnchor.localPosition = Vector3.zero;
        m_AnimationAnchor.localEulerAngles = Vector3.zero;
        m_AnimationAnchor.localScale = Vector3.one;
        m_CurrentStuntType = eStuntType.NONE;
    }

    protected float GetStuntDuration(float currentVelocity)
    {
        // Faster trains get shorter stunts: at velocity 4 the stunt lasts 0.6 s, at 8 it lasts 0.3
        // s, at 2 it lasts 1.2 s.
        return 0.6f / (currentVelocity / 4f);
    }
}
