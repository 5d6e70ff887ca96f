/*
 * Plays a repeating hint on a card collection entry: a god ray spins and fades in and out, a row
 * of circles pulses one after another, and on every second row a star burst fires. Init builds the
 * timers and a private copy of the ray material. PlayHint starts the ray tweens and the first row
 * of pulses. The pulse timers' callbacks step m_TimerDoneCount through the circles and, when
 * looping, start the loop timer that restarts the row. Update ticks every timer, Stop and Reset
 * halt the pulses, and CleanUp (also run on destroy) stops everything, kills the tweens and
 * destroys the material copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TelraTia.BelnoTra.Utilities;
using DG.Tweening;

public class GGTCardCollectionHint : MonoBehaviour
{
    private const float DELAY_BETWEEN_PULSE = 1.5f;
    private const float EXPLOSION_DELAY = 0.2f;

    [SerializeField]
    protected ParticleSystem m_StarParticles = null;
    [SerializeField]
    protected MeshRenderer m_GodRay = null;

    /// <summary>
    /// Calls ShowStarExplosion 0.2 seconds after the last circle pulses, on rounds that get a
    /// burst.
    /// </summary>
    protected Timer m_ExplosionTimer = new Timer(EXPLOSION_DELAY, false);
    [SerializeField]
    protected List<PulseHintCircle> m_PulseHintCircles = new List<PulseHintCircle>();
    protected List<Timer> m_PulseTimers = null;
    protected Timer m_LoopTimer = null;
    protected bool m_IsLooping = false;
    /// <summary>
    /// Index of the next circle to pulse. All pulse timers start together and timer i waits i*1.5
    /// s, so they finish in index order and this count matches the circle index.
    /// </summary>
    protected int m_TimerDoneCount = 0;
    /// <summary>
    /// Starts false and flips after each last-circle pulse, so the burst plays on the 2nd, 4th, 6th
    /// round and so on.
    /// </summary>
    private bool m_ShowStarBurst = false;
    private float m_LoopInterval;

    private static readonly Vector3 FULL_Z_ROTATION = new Vector3(0, 0, 360);
    private Tweener m_WhiteRayRotationTweener = null;
    private Tweener m_WhiteRayAppearTweener = null;
    private Tweener m_WhiteRayFadeTweener = null;
    private Material m_CacheWhiteRayMaterial = null;

    #region Lifecycle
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

        if (m_ExplosionTimer != null)
        {
            m_ExplosionTimer.Update();
        }
    }
    #endregion

    #region Public Methods
    public void Init(float loopInterval)
    {
        m_LoopInterval = loopInterval;

        m_LoopTimer = new Timer(loopInterval, false);
        for (int i = 0; i < m_PulseHintCircles.Count; i++)
        {
            m_PulseHintCircles[i].Init(8.0f);
        }

        // Init pulse timers
        m_PulseTimers = new List<Timer>(m_PulseHintCircles.Count);
        for (int i = 0; i < m_PulseHintCircles.Count; i++)
        {
            // The delays are staggered by index, so three circles get 0, 1.5 and 3.0 seconds.
            m_PulseTimers.Add(new Timer(i * DELAY_BETWEEN_PULSE, false));
            m_PulseTimers[i].IsHandlingPauseManager = true;
            m_PulseTimers[i].m_OnDone = OnTimerDone;
        }

        m_LoopTimer.IsHandlingPauseManager = true;
        m_LoopTimer.m_OnDone = RestartLoop;

        // Init explosion
        m_ExplosionTimer.IsHandlingPauseManager = true;
        m_ExplosionTimer.m_OnDone = ShowStarExplosion;

        if (m_GodRay != null)
        {
            // The ray is given its own copy of the material, so its fades affect only this
            // instance. CleanUp destroys the copy.
            m_CacheWhiteRayMaterial = new Material(m_GodRay.material);
            m_GodRay.material = m_CacheWhiteRayMaterial;
        }
    }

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

        if (m_ExplosionTimer != null)
        {
            m_ExplosionTimer.Stop();
        }

        if (m_StarParticles != null)
        {
            m_StarParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        if (m_WhiteRayRotationTweener != null)
        {
            m_WhiteRayRotationTweener.Kill();
            m_WhiteRayRotationTweener = null;
        }

        if(m_WhiteRayFadeTweener != null)
        {
            m_WhiteRayFadeTweener.Kill();
            m_WhiteRayFadeTweener = null;
        }

        if(m_WhiteRayAppearTweener != null)
        {
            m_WhiteRayAppearTweener.Kill();
            m_WhiteRayAppearTweener = null;
        }

        if(m_CacheWhiteRayMaterial != null)
        {
            Destroy(m_CacheWhiteRayMaterial);
            m_CacheWhiteRayMaterial = null;
        }
    }

    public void Reset()
    {
        // A non-looping hint leaves the count equal to the number of circles. Reset must therefore
        // run before that hint plays again, or OnTimerDone would index past the last circle.
        m_TimerDoneCount = 0;
        for (int i = 0; i < m_PulseHintCircles.Count; i++)
        {
            m_PulseHintCircles[i].Reset();
        }

        Stop();
    }
    
    public void PlayHint(bool loop)
    {
        m_IsLooping = loop;

        // White ray appear 
        m_GodRay.enabled = true;
        // Adds one full turn to the ray's local rotation every 5 seconds, forever, at constant
        // speed.
        m_WhiteRayRotationTweener = m_GodRay.transform.DORotate(FULL_Z_ROTATION, 5.0f, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);

        FadeInWhiteRay();

        RestartLoop();
    }

    public void Stop()
    {
        // Requires that Init has run and CleanUp has not. Both the pulse list and the loop timer
        // are used here without null checks.
        for (int i = 0; i < m_PulseTimers.Count; i++)
        {
            m_PulseTimers[i].Stop();
        }
        m_LoopTimer.Stop();
       
        if (m_StarParticles != null)
        {
            m_StarParticles.Stop();
        }
    }
    #endregion

    #region Private Methods
    protected void OnTimerDone()
    {
        m_PulseHintCircles[m_TimerDoneCount].Pulse();

        // On the last circle of the row, the burst flag decides whether this round gets the star
        // explosion.
        if (m_TimerDoneCount == m_PulseTimers.Count - 1)
        {
            if (m_ShowStarBurst)
            {
                m_ExplosionTimer.Start();
            }
            m_ShowStarBurst = !m_ShowStarBurst;
        }

        m_TimerDoneCount++;

        // When looping, a finished row waits loopInterval on the loop timer, whose callback
        // RestartLoop starts all pulse timers again.
        if (m_IsLooping && m_TimerDoneCount == m_PulseTimers.Count)
        {
            m_TimerDoneCount = 0;
            m_LoopTimer.Start();
        }
    }

    protected void RestartLoop()
    {
        for (int i = 0; i < m_PulseTimers.Count; i++)
        {
            m_PulseTimers[i].Start();
        }
    }
    
    protected void ShowStarExplosion()
    {
        if (m_StarParticles != null)
        {
            m_StarParticles.Play();

            // Play new unseen card VO
            if (!ApplicationServices.Instance.GameStatusService.NewCardVOPlayedInCurrentSession)
            {
                VOController.PlayVoiceOver(VOConstants.COLLECTION_NEW_CARDS);
                ApplicationServices.Instance.GameStatusService.NewCardVOPlayedInCurrentSession = true;
            }
        }
    }



    private void FadeInWhiteRay()
    {
        // Reappear white ray and repeat the transparent->visible->transparent cycle
        if (m_WhiteRayAppearTweener == null)
        {
            // Created once with auto-kill off, so each cycle rewinds and replays it: a 3 s fade to
            // alpha 0.2 on the shader's _TintColor.
            m_WhiteRayAppearTweener = m_GodRay.material.DOFade(0.2f, "_TintColor", 3.0f);
            m_WhiteRayAppearTweener.SetAutoKill(false);
        }
        m_WhiteRayAppearTweener.Rewind();
        m_WhiteRayAppearTweener.Play().OnComplete(FadeOutWhiteRay);
    }

    private void FadeOutWhiteRay()
    {
        // Fade out as the last pulse is rippling out
        // This fade should take as long as pulse's ripple duration
        if (m_WhiteRayFadeTweener == null)
        {
            // The fade to 0.1 lasts one pulse gap plus the loop wait, for example 1.5 + 2.0 = 3.5
            // s with a 2 s interval. Its completion calls FadeInWhiteRay, so the two fades
            // alternate until CleanUp kills them.
            m_WhiteRayFadeTweener = m_GodRay.material.DOFade(0.1f, "_TintColor", DELAY_BETWEEN_PULSE + m_LoopInterval);
            m_WhiteRayFadeTweener.SetAutoKill(false);
        }
        m_WhiteRayFadeTweener.Rewind();
        m_WhiteRayFadeTweener.Play().OnComplete(FadeInWhiteRay);
    }
    #endregion
}
