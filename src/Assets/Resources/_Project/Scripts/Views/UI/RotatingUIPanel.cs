/*
 * Shows and hides the panel by rotating it instead of moving it. Initialize records the starting
 * local rotation as the shown pose, and the hidden pose is that rotation plus
 * m_HiddenPositionDiff.
 */
using DG.Tweening;
using UnityEngine;

public class RotatingUIPanel : EliteUIPanel
{
    protected Vector3 m_DefaultRotation;
    public Vector3 DefaultRotation { get { return m_DefaultRotation; } set { m_DefaultRotation = value; } }

    public override void Initialize()
    {
        // The hidden rotation is always computed from this captured value, so the panel must be in
        // its shown pose when Initialize runs.
        m_DefaultRotation = transform.localEulerAngles;

        base.Initialize();
    }

    public override void Show(float duration, bool playSFX = false, bool triggerCallback = true)
    {
        // A zero duration always goes through; otherwise Show runs only when the panel is not
        // already showing or shown, which stops a repeated call from restarting the tween.
        if (duration == 0 || m_PanelStatus == ePanelStatus.NONE || m_PanelStatus == ePanelStatus.HIDDEN || m_PanelStatus == ePanelStatus.HIDING)
        {
            m_PanelStatus = ePanelStatus.SHOWING;

            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }

            if (duration == 0f)
            {
                // With a zero duration the rotation is set at once and the completion runs
                // synchronously inside this call.
                transform.localEulerAngles = m_DefaultRotation;

                OnAnimationComplete(false, triggerCallback);
            }
            else
            {
                m_Tweener = transform.DOLocalRotate(m_DefaultRotation, duration, RotateMode.FastBeyond360)
                                     .SetEase(m_EaseType)
                                     .OnComplete(() => { OnAnimationComplete(false, triggerCallback); });
            }

            if (playSFX)
            {
                AudioManager.Instance.PlaySFX(m_SFXShow);
            }
        }
    }

    public override void Hide(float duration, bool playSFX = false, bool triggerCallback = true)
    {
        // Same guard in reverse: Hide is skipped while the panel is already hiding or hidden,
        // unless the duration is zero.
        if (duration == 0 || m_PanelStatus == ePanelStatus.NONE || m_PanelStatus == ePanelStatus.SHOWING || m_PanelStatus == ePanelStatus.SHOWN)
        {
            m_PanelStatus = ePanelStatus.HIDING;

            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }

            if (duration == 0f)
            {
                transform.localEulerAngles = m_DefaultRotation + m_HiddenPositionDiff;

                OnAnimationComplete(true, triggerCallback);
            }
            else
            {
                m_Tweener = transform.DOLocalRotate(m_DefaultRotation + m_HiddenPositionDiff, duration, RotateMode.FastBeyond360)
                                     .SetEase(m_EaseType)
                                     .OnComplete(() => { OnAnimationComplete(true, triggerCallback); });
            }

            if (playSFX)
            {
                AudioManager.Instance.PlaySFX(m_SFXHide);
            }
        }
    }
}
