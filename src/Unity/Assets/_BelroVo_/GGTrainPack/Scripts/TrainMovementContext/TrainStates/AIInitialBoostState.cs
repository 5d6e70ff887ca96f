/*
 * Plays the AI side of the initial boost window by tapping on a timer and firing the boost after a
 * delay. InitializeState wires a tap timer to OnTap and a boost timer to OnBoost, OnBegin starts
 * tapping, and UpdateState ticks both timers. The boost wait is carried between states through
 * RacingStats.BoostDelayTimeElapsed, so time already waited is not repeated.
 */
using UnityEngine;

//----------------------------------------------------------------------------------------------
/// AIInitialBoostState defines the AI train's behavior during the early window of the race, where it taps and performs
/// the initial boost maneuver at the start of the race.
//----------------------------------------------------------------------------------------------
public class AIInitialBoostState : TrainInitialBoostState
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
        // The interval is reread from the stats on each tap, while the first tap uses the value
        // cached in InitializeState.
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
        // Saves how long the boost timer has run so the next state can wait only the remainder.
        RacingStats.BoostDelayTimeElapsed = m_BoostReadyTimer.TimeSpent;
    }

    #endregion

    //--------------------------------------------------------------
    #region State Management

    public override void OnBoost()
    {
        if (!ApplicationServices.IsInstanceNull && !ApplicationServices.Instance.VideoRecordingMode)
        {
            base.OnBoost();
        }
    }
    
    protected override void OnBoostReady()
    {
        // Waits only what is left of the delay: a delay of 1.5 with 0.4 already elapsed waits 1.1,
        // and elapsed time beyond the delay gives 0. The carried time is then cleared so it is
        // used once.
        m_BoostReadyTimer.Start(Mathf.Max(0, RacingStats.AIBoostDelay - RacingStats.BoostDelayTimeElapsed));
        RacingStats.BoostDelayTimeElapsed = 0;
    }
    
    #endregion
}
