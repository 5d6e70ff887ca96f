/*
 * Drives the AI train in the tap state. A pause-aware timer taps repeatedly, and in OnBoostReady a
 * second timer is armed to fire the boost after the AI delay. Both timers advance only through
 * UpdateState. OnEnd saves the boost timer's elapsed time to RacingStats.BoostDelayTimeElapsed,
 * and OnBoostReady subtracts it, so the delay spans state changes instead of restarting.
 */
using UnityEngine;

//----------------------------------------------------------------------------------------------
/// AITapState defines the AI train's behavior when it is stopped at the start of the race. The train taps
/// at regular intervals to start moving.
//----------------------------------------------------------------------------------------------
public class AITapState : TrainTapState
{
    //--------------------------------------------------------------
    #region Members

    protected float         m_TapInterval;
    protected Timer         m_TapIntervalTimer   = new Timer(0, false);
    private   Timer         m_BoostReadyTimer    = new Timer(0, false);

    #endregion

    //--------------------------------------------------------------
    #region Unity

    public override void InitializeState()
    {
        base.InitializeState();
        m_TapInterval                       = RacingStats.AIntervalBetweenTaps;
        m_TapIntervalTimer.IsHandlingPauseManager = true;
        m_TapIntervalTimer.m_OnDone               += OnTap;
        
        m_BoostReadyTimer.IsHandlingPauseManager = true;
        m_BoostReadyTimer.m_OnDone               += OnBoost;
    }

    public override void OnBegin()
    {
        base.OnBegin();
        m_TapIntervalTimer.Start(m_TapInterval);
    }

    public override void OnTap()
    {
        base.OnTap();
        float tapInterval = RacingStats.AIntervalBetweenTaps;
        // Each tap re-arms the timer, keeping the taps going at the current stats interval.
        m_TapIntervalTimer.Start(tapInterval);
    }

    public override void UpdateState()
    {
        base.UpdateState();
        m_TapIntervalTimer.Update();
        m_BoostReadyTimer.Update();
    }

    public override void OnEnd()
    {
        base.OnEnd();
        RacingStats.BoostDelayTimeElapsed = m_BoostReadyTimer.TimeSpent;
    }

    #endregion

    //--------------------------------------------------------------
    #region State Management

    public override void OnBoost()
    {
        if (!ApplicationServices.IsInstanceNull && !ApplicationServices.Instance.VideoRecordingMode)
        {
            // Boosting is suppressed in video recording mode or when application services are
            // absent; the tap loop continues either way.
            base.OnBoost();
        }
    }

    protected override void OnBoostReady()
    {
        // Example: an AIBoostDelay of 2 with 0.5 carried over waits 1.5; Mathf.Max keeps the wait
        // from going negative.
        m_BoostReadyTimer.Start(Mathf.Max(0, RacingStats.AIBoostDelay - RacingStats.BoostDelayTimeElapsed));
        RacingStats.BoostDelayTimeElapsed = 0;
    }
    
    #endregion
}
