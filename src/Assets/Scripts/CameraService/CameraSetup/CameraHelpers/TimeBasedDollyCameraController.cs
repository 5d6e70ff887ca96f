/*
 * Moves a tracked dolly from path position 0 to its full path length with a DOTween tween over
 * m_Duration using m_EaseType. It then optionally waits m_EndDuration on a pause-aware timer
 * before raising m_OnDone. Init must come before Play, because it caches the dolly and its path
 * length and creates the end timer only when the end duration is positive. Skip cuts a running end
 * wait short, and after a skip a completing tween raises m_OnDone without waiting.
 */
using DG.Tweening;
using System;
using Cinemachine;
using UnityEngine;

/// <summary>
/// Allow to move the Cinemachine DollyTrack from position 0 to 1 using DOtween, with an optional end delay Timer
/// </summary>
public class TimeBasedDollyCameraController : MonoBehaviour
{
    /// <summary>
    /// Cached in Init. Multiplying it by Ratio gives the path position.
    /// </summary>
    protected float m_DollyTrackLenght;
    protected float m_Ratio;

    protected Tweener m_Tweener;
    protected Timer m_EndTimer;
    /// <summary>
    /// Set by Skip and cleared by Reset. While set, OnComplete skips the end wait.
    /// </summary>
    protected bool m_IsSkipping;


    public Action m_OnDone;

    [SerializeField] protected CinemachineVirtualCamera m_CinemachineVirtualCamera;

    [SerializeField] protected float m_Duration = 2.0f;
    [SerializeField] protected Ease m_EaseType = Ease.InOutQuad;

    /// <summary>
    /// Zero or less creates no timer, so m_OnDone fires as soon as the tween completes.
    /// </summary>
    [SerializeField] protected float m_EndDuration = 0.5f;

    protected CinemachineTrackedDolly m_CinemachineTrackedDolly;


    #region Property
    public float Duration => m_Duration;

    public Ease EaseType => m_EaseType;

    public float Ratio
    {
        get { return m_Ratio; }
        set
        {
            m_Ratio = value;
            if (m_CinemachineTrackedDolly != null)
            {
                // For example, a length of 20 and a ratio of 0.25 set the path position to 5.
                // Before Init or after CleanUp, only the field is stored.
                m_CinemachineTrackedDolly.m_PathPosition = m_DollyTrackLenght * m_Ratio;
            }
        }
    }
    #endregion

    #region MonoBehaviour functions
    protected void OnDestroy()
    {
        CleanUp();
    }

    protected void Update()
    {
        if(m_EndTimer != null)
        {
            m_EndTimer.Update();
        }
    }
    #endregion

    /// <summary>
    /// Initialize computing lenght and Timer if required
    /// </summary>
    public void Init()
    {
        m_CinemachineTrackedDolly = m_CinemachineVirtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>();
        m_DollyTrackLenght = m_CinemachineTrackedDolly.m_Path.PathLength;

        if (m_EndDuration > 0.0f)
        {
            m_EndTimer = new Timer(m_EndDuration);
            m_EndTimer.IsHandlingPauseManager = true;
            m_EndTimer.m_OnDone = OnEndTimerDone;
        }
    }

    /// <summary>
    /// Set Ratio to zero and reset Skipping property
    /// </summary>
    public void Reset()
    {
        Ratio = 0.0f;

        m_IsSkipping = false;
    }

    public void CleanUp()
    {
        m_CinemachineTrackedDolly = null;
        m_OnDone = null;

        if (m_Tweener != null)
        {
            m_Tweener.Kill();
        }

        if (m_EndTimer != null)
        {
            m_EndTimer.Stop();
        }
    }

    public void Play()
    {
        KillTweener();

        // The tween writes through the Ratio property, so each step moves the dolly.
        m_Tweener = DOTween.To(() => Ratio, x => Ratio = x, 1.0f, m_Duration).SetEase(m_EaseType).OnComplete(OnComplete);
    }

    /// <summary>
    /// Flag the dolly movement as skipped and stop the end timer if it is running
    /// </summary>
    public void Skip()
    {
        m_IsSkipping = true;

        // Only a running end timer is cut short: it is stopped and m_OnDone fires immediately.
        if(m_EndTimer != null && m_EndTimer.IsStarted)
        {
            m_EndTimer.Stop();
            OnEndTimerDone();
        }
    }

    public void KillTweener()
    {
        if (m_Tweener != null)
        {
            m_Tweener.Kill();
        }
    }

    protected void OnComplete()
    {
        // Waits m_EndDuration after the tween completes. If there is no end duration, or after a
        // skip, it goes straight to m_OnDone.
        if (m_EndDuration > 0.0f && !m_IsSkipping)
        {
            m_EndTimer.Start();
        }
        else
        {
            OnEndTimerDone();
        }
    }

    protected void OnEndTimerDone()
    {
        if (m_OnDone != null)
        {
            m_OnDone();
        }
    }
}
