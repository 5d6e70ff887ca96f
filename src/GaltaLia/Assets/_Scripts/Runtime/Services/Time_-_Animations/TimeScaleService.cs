/*
 * Sets Time.timeScale either at once or eased over a duration by a timer. The timer's update
 * callback lerps from the starting scale to the target by its ratio, and its done callback lands
 * exactly on the target. Pausing forces the scale to 1, and resuming restores the value saved at
 * pause.
 */
using UnityEngine;

public class TimeScaleService : GGTGameService
{
    protected float m_StartTimeScale = 0f;
    protected float m_TargetTimeScale = 0f;
    protected Timer m_UpdateTimer = new Timer (0, false);
    protected float m_TimeScaleBeforePause = 1f;

    /// <summary>
    /// Resets the scale to 1 on destruction so that a changed scale does not outlive the service.
    /// </summary>
    protected void OnDestroy()
    {
        CleanUp();
    }

    protected void Update()
    {
        if(m_UpdateTimer != null)
        {
            m_UpdateTimer.Update();
        }
    }

    /// <summary>
    /// Must run before an eased SetTimeScale, because the timer's callbacks are only assigned here.
    /// </summary>
    public override void Init ()
    {
        base.Init ();

        m_UpdateTimer.IsHandlingPauseManager = true;
        m_UpdateTimer.m_OnUpdate = new Timer.OnUpdate (OnTimerUpdate);
        m_UpdateTimer.m_OnDone = new Timer.OnDone (OnTimerDone);
    }

    public override void CleanUp()
    {
        base.CleanUp ();

        m_TimeScaleBeforePause = 1f;
        SetTimeScale(1f, 0f);
    }

    public override void Reset ()
    {
        base.Reset ();

        m_TimeScaleBeforePause = 1f;
        SetTimeScale(1f, 0f);
    }

    public override void OnPause()
    {
        base.OnPause();

        m_TimeScaleBeforePause = Time.timeScale;

        Time.timeScale = 1f;
    }

    public override void OnResume()
    {
        base.OnResume ();

        Time.timeScale = m_TimeScaleBeforePause;
    }
    
    /// <summary>
    /// Any running ease is stopped first so it cannot overwrite the new target. For example, easing
    /// from 1 to 0.2, the halfway point gives Lerp(1, 0.2, 0.5) = 0.6.
    /// </summary>
    public void SetTimeScale(float timeScale, float easeDuration = 0f)
    {
        m_UpdateTimer.Stop ();
        m_TargetTimeScale = timeScale;

        if(easeDuration == 0f)
        {
            m_StartTimeScale = timeScale;
            Time.timeScale = timeScale;
        }
        else
        {
            m_StartTimeScale = Time.timeScale;
            m_UpdateTimer.Start (easeDuration);
        }
    }

    public void ResetTimeScale(float duration = 0f)
    {
        SetTimeScale (1f, duration);
    }

    protected void OnTimerUpdate()
    {
        Time.timeScale = Mathf.Lerp (m_StartTimeScale, m_TargetTimeScale, m_UpdateTimer.Ratio);
    }

    protected void OnTimerDone()
    {
        Time.timeScale = m_TargetTimeScale;
    }
}
