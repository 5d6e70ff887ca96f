/*
 * Fades a renderer in and out by tweening its own material's color with DOTween, tracking the
 * phase in m_CurrentStatus. Init must run first. It gives the renderer a private material copy and
 * hides it instantly without a callback, which leaves the state HIDDEN and the renderer object
 * off. Show tweens to the given color and Hide tweens only alpha to zero. Each is gated by the
 * current state unless the duration is zero. OnAnimationComplete sets the end state and the
 * renderer's activity, then fires OnCompleteCallback.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class WhiteScreenController : MonoBehaviour
{
    public enum eWhiteScreenStatus
    {
        NONE,
        SHOWN,
        SHOWING,
        HIDDEN,
        HIDING,
    }

    protected const float                           DEFAULT_EASE_DURATION = 1f;
    protected const Ease                            DEFAULT_SHOW_EASE = Ease.Linear;
    protected const Ease                            DEFAULT_HIDE_EASE = Ease.Linear;
    
    [SerializeField] protected Renderer             m_Renderer;

    protected Action<bool, WhiteScreenController>   m_OnCompleteCallback;
    protected eWhiteScreenStatus                    m_CurrentStatus;
    protected Tweener                               m_Tweener;
    protected Material                              m_Material;

    public Action<bool, WhiteScreenController>      OnCompleteCallback { get { return m_OnCompleteCallback; } set { m_OnCompleteCallback = value; } }
    public eWhiteScreenStatus                       CurrentStatus { get { return m_CurrentStatus; } }
    
    protected void OnDestroy()
    {
        m_OnCompleteCallback = null;

        if (m_Tweener != null)
        {
            m_Tweener.Kill();
            m_Tweener = null;
        }

        if (m_Material != null)
        {
            Destroy(m_Material);
            m_Material = null;
        }
    }

    public void Init()
    {
        // The copy is kept in m_Material so OnDestroy can destroy it.
        m_Material = new Material(m_Renderer.material);
        m_Renderer.material = m_Material;
        Hide(0f, Ease.Linear, false);
    }

    public void Show(Color color, float easeDuration = DEFAULT_EASE_DURATION, Ease ease = DEFAULT_SHOW_EASE, bool triggerCallback = true)
    {
        // Show runs from NONE, HIDDEN or HIDING, or from any state with zero duration; Hide
        // mirrors this with NONE, SHOWN or SHOWING.
        if (easeDuration == 0
            || m_CurrentStatus == eWhiteScreenStatus.NONE
            || m_CurrentStatus == eWhiteScreenStatus.HIDDEN
            || m_CurrentStatus == eWhiteScreenStatus.HIDING)
        {
            // Activated first so the fade is visible, since a finished hide turns the object off.
            m_Renderer.gameObject.SetActive( true );
            m_CurrentStatus = eWhiteScreenStatus.SHOWING;
            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }

            if (easeDuration == 0)
            {
                m_Material.color = color;
                OnAnimationComplete(false, triggerCallback);
            }
            else
            {
                m_Tweener = m_Material.DOColor(color, easeDuration).SetEase(ease).OnComplete(()=>
                {
                    OnAnimationComplete(false, triggerCallback);
                });
            }
        }
    }

    public void Hide(float easeDuration = DEFAULT_EASE_DURATION, Ease ease = DEFAULT_HIDE_EASE, bool triggerCallback = true)
    {
        if (easeDuration == 0 
            || m_CurrentStatus == eWhiteScreenStatus.NONE
            || m_CurrentStatus == eWhiteScreenStatus.SHOWN
            || m_CurrentStatus == eWhiteScreenStatus.SHOWING) 
        { 
            m_CurrentStatus = eWhiteScreenStatus.HIDING;
            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }

            // Only alpha drops while the color is kept: white at alpha 1 becomes white at alpha 0,
            // so a later Show of the same color changes only alpha.
            Color hiddenColor = m_Material.color;
            hiddenColor.a = 0;
            if (easeDuration == 0)
            {
                m_Material.color = hiddenColor;
                OnAnimationComplete(true, triggerCallback);
            }
            else
            {
                m_Tweener = m_Material.DOColor(hiddenColor, easeDuration).SetEase(ease).OnComplete(()=>
                {
                    OnAnimationComplete(true, triggerCallback);
                });
            }
        }
    }
    
    protected virtual void OnAnimationComplete(bool isHidden, bool triggerCallback)
    {
        m_CurrentStatus = isHidden ? eWhiteScreenStatus.HIDDEN : eWhiteScreenStatus.SHOWN;
        // Turned off once fully hidden and on once fully shown.
        m_Renderer.gameObject.SetActive( !isHidden );

        // Skipped for the silent hide made by Init.
        if (m_OnCompleteCallback != null && triggerCallback == true)
        {
            m_OnCompleteCallback( isHidden, this );
        }
    }
}
