/*
 * Pulses a row of hint circles one after another, optionally repeating. Init builds one timer per
 * circle, where circle i waits i times the pulse delay, plus a loop timer. PlayHint starts the
 * pulse timers, and each finished timer runs OnTimerDone. OnTimerDone plays star particles, raises
 * the voice-over action on the first timer, and pulses the circle indexed by m_TimerDoneCount.
 * When looping, it starts the loop timer once every circle has fired. Timers only advance in
 * Update, and Init must run before PlayHint, Stop or Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// This class is used to pulse hints with an optional timer delay between each pulse.
/// </summary>
public class TapPulseHint : MonoBehaviour {
    protected const float DELAY_BETWEEN_PULSE = 0.75f;
    protected const float DELAY_BETWEEN_LOOP = 1.5f;
    
    [SerializeField] protected List<PulseHintCircle> m_PulseHintCircles = new List<PulseHintCircle>();

    [SerializeField] protected ParticleSystem m_StarParticles;

    protected bool m_IsPulsing = true;
    protected List<Timer> m_PulseTimers;
    protected Timer m_LoopTimer;
    protected bool m_IsLooping;
    /// <summary>
    /// Counts finished timers in the current pass and picks the circle to pulse; timers finish in
    /// list order because their delays grow with the index.
    /// </summary>
    protected int m_TimerDoneCount;

    private Action m_PlayVO;
    private float m_DelayBetweenPulse = 0.3f;
    private float m_DelayBetweenLoop = 2.0f;

    /// <summary>
    /// Removing before adding keeps each handler subscribed at most once.
    /// </summary>
    public event Action OnPlayVOAction
    {
        add
        {
            m_PlayVO -= value;
            m_PlayVO += value;
        }
        remove
        {
            m_PlayVO -= value;
        }
    }

    protected void OnDestroy()
    {
        CleanUp();
    }

    protected void Update()
    {
        if (m_PulseTimers != null)
        {
            for (int i = 0; i < m_PulseTimers.Count; i++)
            {
                m_PulseTimers[i].Update();
            }
        }

        if (m_LoopTimer != null)
        {
            m_LoopTimer.Update();
        }
    }

    /// <summary>
    /// Example: loop 2 and pulse 0.3 with three circles give pulse timers of 0, 0.3 and 0.6, then a
    /// wait of 2 before the next pass.
    /// </summary>
    public void Init(float loop = 2.0f, float pulse = 0.3f)
    {
        m_DelayBetweenPulse = pulse;
        m_DelayBetweenLoop = loop;
        
        m_LoopTimer = new Timer(m_DelayBetweenLoop, autoCloseOnDone: false);
        for (int i = 0; i < m_PulseHintCircles.Count; i++)
        {
            m_PulseHintCircles[i].Init();
        }

        m_PulseTimers = new List<Timer>(m_PulseHintCircles.Count);
        for (int i = 0; i < m_PulseHintCircles.Count; i++)
        {
            m_PulseTimers.Add(new Timer(i * m_DelayBetweenPulse, autoCloseOnDone: false));
            m_PulseTimers[i].IsHandlingPauseManager = true;
            // Assigned rather than added, so each timer calls only OnTimerDone.
            m_PulseTimers[i].m_OnDone = OnTimerDone;
        }

        m_LoopTimer.IsHandlingPauseManager = true;
        m_LoopTimer.m_OnDone = RestartLoop;
    }

    /// <summary>
    /// Afterwards the pulse timer list is null, so Init must run again before PlayHint or Stop;
    /// voice-over handlers are dropped too.
    /// </summary>
    public void CleanUp()
    {
        if (m_PulseTimers != null)
        {
            for (int i = 0; i < m_PulseTimers.Count; i++)
            {
                m_PulseTimers[i].Stop();
            }

            m_PulseTimers.Clear();
            m_PulseTimers = null;
        }

        if (m_LoopTimer != null)
        {
            m_LoopTimer.Stop();
        }

        if(m_StarParticles != null)
        {
            m_StarParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        m_PlayVO = null;
    }

    /// <summary>
    /// Zeroing the count makes the next pass start at the first circle and raise the voice-over
    /// again.
    /// </summary>
    public void Reset()
    {
        m_TimerDoneCount = 0;
        for (int i = 0; i < m_PulseHintCircles.Count; i++)
        {
            m_PulseHintCircles[i].Reset();
        }

        Stop();
    }

    /// <summary>
    /// With isPulsing false, the particles and voice-over still run but no circle pulses.
    /// </summary>
    public void PlayHint(bool loop, bool isPulsing = true)
    {
        m_IsLooping = loop;
        m_IsPulsing = isPulsing;

        for (int i = 0; i < m_PulseTimers.Count; i++)
        {
            m_PulseTimers[i].Start();
        }
    }

    public void Stop()
    {
        for (int i = 0; i < m_PulseTimers.Count; i++)
        {
            m_PulseTimers[i].Stop();
        }
        m_LoopTimer.Stop();
        if (m_StarParticles != null)
        {
            m_StarParticles.Stop(true);
        }
    }

    protected void OnTimerDone()
    {
        if (m_StarParticles != null)
        {
            m_StarParticles.Play();
        }

        if (m_TimerDoneCount == 0)
        {
            if (m_PlayVO != null)
            {
                m_PlayVO();
            }
        }

        if (m_IsPulsing)
        {
            m_PulseHintCircles[m_TimerDoneCount].Pulse();
        }

        ++m_TimerDoneCount;

        // A looping pass resets the count and waits for the loop timer, whose RestartLoop calls
        // PlayHint again.
        if (m_IsLooping && m_TimerDoneCount == m_PulseTimers.Count)
        {
            m_TimerDoneCount = 0;
            m_LoopTimer.Start();
        }
    }

    protected void RestartLoop()
    {
        PlayHint(true, m_IsPulsing);
    }
}
