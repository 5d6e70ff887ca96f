/*
 * Shows and hides a text container by scaling it between zero and one with DOTween, tracking the
 * phase in m_TextScaleStatus. Show and Hide start only from a state that allows them, or from any
 * state when easeDuration is 0, and they kill any running tween first. OnAnimationComplete then
 * records the end state, turns the container off after hiding and reports (isHidden, this) to
 * OnCompleteCallback.
 */
using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
/// Resizing tet container so animation support should only be used with boundedText.
/// </summary>
public class UITextController : MonoBehaviour
{
    public enum eTextScaleStatus
    {
        NONE,
        SHOWN,
        SHOWING,
        HIDDEN,
        HIDING,
    }

    protected const float DEFAULT_EASE_DURATION = 0.5f;
    protected const Ease DEFAULT_SHOW_EASE = Ease.OutBack;
    protected const Ease DEFAULT_HIDE_EASE = Ease.Linear;

    [SerializeField] protected Transform            m_TextContainer = null;
    [SerializeField] protected BoundedText          m_BoundedText = null;

    protected Action<bool, UITextController>        m_OnCompleteCallback;
    protected eTextScaleStatus                      m_TextScaleStatus;
    protected Tweener                               m_Tweener = null;

    public Action<bool, UITextController>           OnCompleteCallback {   get { return m_OnCompleteCallback;  } set { m_OnCompleteCallback = value; } }

    protected void OnDestroy()
    {
        m_OnCompleteCallback = null;
        if (m_Tweener != null)
        {
            m_Tweener.Kill();
            m_Tweener = null;
        }
    }

    public void Show(string text, Color color, float easeDuration = DEFAULT_EASE_DURATION, Ease ease = DEFAULT_SHOW_EASE, bool triggerCallback = true)
    {
        // Show runs from NONE (the default state), HIDDEN or HIDING; calling it while SHOWING or
        // SHOWN with a nonzero duration does nothing.
        if (easeDuration == 0
            || m_TextScaleStatus == eTextScaleStatus.NONE
            || m_TextScaleStatus == eTextScaleStatus.HIDDEN
            || m_TextScaleStatus == eTextScaleStatus.HIDING)
        {
            m_TextScaleStatus = eTextScaleStatus.SHOWING;

            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }

            // Activated before any scaling so the text is visible while it grows.
            m_TextContainer.gameObject.SetActive(true);
            m_BoundedText.UpdateText(text);
            m_BoundedText.SetTextColor(color);

            if (easeDuration == 0)
            {
                // The instant path refreshes the text once itself, since no tween update will.
                m_TextContainer.localScale = Vector3.one;
                m_BoundedText.ForceRefresh();
                OnAnimationComplete(false, triggerCallback);
            }
            else
            {
                // Each tween step refreshes the bounded text so it follows the changing scale; the
                // default OutBack ease overshoots past 1 before settling.
                m_Tweener = m_TextContainer.DOScale(Vector3.one, easeDuration).SetEase(ease).OnUpdate(OnScalingUp).OnComplete(()=>
                {
                    OnAnimationComplete(false, triggerCallback);
                });
            }
        }
    }

    public void Hide(float easeDuration = DEFAULT_EASE_DURATION, Ease ease = DEFAULT_HIDE_EASE, bool triggerCallback = true)
    {
        // Mirrors Show: Hide runs from NONE, SHOWN or SHOWING, or from any state when the duration
        // is zero.
        if (easeDuration == 0 
            || m_TextScaleStatus == eTextScaleStatus.NONE
            || m_TextScaleStatus == eTextScaleStatus.SHOWN
            || m_TextScaleStatus == eTextScaleStatus.SHOWING)         
        {
            m_TextScaleStatus = eTextScaleStatus.HIDING;

            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }

            if (easeDuration == 0)
            {
                m_TextContainer.localScale = Vector3.zero;
                OnAnimationComplete(true, triggerCallback);
            }
            else
            {
                m_Tweener = m_TextContainer.DOScale(Vector3.zero, easeDuration).SetEase(ease).OnComplete(()=>
                {
                    OnAnimationComplete(true, triggerCallback);
                });
            }
        }
    }
    
    /// <summary>
    /// Virtual so subclasses can react to each step of the scale-up.
    /// </summary>
    protected virtual void OnScalingUp()
    {
        m_BoundedText.ForceRefresh();
    }
    
    protected virtual void OnAnimationComplete(bool isHidden, bool triggerCallback)
    {
        m_TextScaleStatus = isHidden ? eTextScaleStatus.HIDDEN : eTextScaleStatus.SHOWN;

        if (isHidden)
        {
            m_TextContainer.gameObject.SetActive( false );
        }
        // With triggerCallback false, the state still updates but listeners are not told.
        if (m_OnCompleteCallback != null && triggerCallback == true)
        {
            m_OnCompleteCallback( isHidden , this);
        }
    }
}
