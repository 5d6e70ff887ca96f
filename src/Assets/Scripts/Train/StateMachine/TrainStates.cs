/*
 * Holds the train movement states, each driven by callbacks from a state machine. The flow these
 * states support starts with a race-start state that turns taps into a tachometer needle ratio for
 * a fixed timer, then locks it into RacingStats.InitialBoostResultVelocity and
 * InitialBoostResultDuration. TrainInitialBoostState reads those values to ramp the train up, then
 * steers velocity toward a tap-raised target until boost is pressed (to BOOST) or its timer ends
 * (to TAP). TrainBoostState accelerates along an ease curve for a stat-based duration, then
 * cancels to TAP. Every Timer here is advanced only by explicit Update calls inside UpdateState,
 * and all states share velocity through TrainMovementContext.CurrentVelocity.
 */
using DG.Tweening;
using UnityEngine;
using Newtonsoft.Json;

public class TrainBoostState : BasicTrainState
{
    /// <summary>
    /// Passed unchanged to UpdateLoopingTrainSFX each LateUpdateState; how they map velocity to
    /// pitch is decided by that method.
    /// </summary>
    const float PITCH_BASE = 0.9f;
    const float PITCH_MIN = 1.0f;
    const float PITCH_MAX = 1.6f;
    const float PITCH_DIVIDER = 10;

    /// <summary>
    /// Static fields initialize in textual order, so the ease function on the next line is built
    /// from this value once; changing the ease type here changes both the type and the function
    /// used by all boost states.
    /// </summary>
    protected static Ease m_AccelerationEaseType = Ease.OutExpo;
    protected static EaseFunction m_AccelerationEaseFunction = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(m_AccelerationEaseType);

    /// <summary>
    /// Created with zero duration; the real durations are passed to Start in OnBegin, and callbacks
    /// are bound once in InitializeState.
    /// </summary>
    protected Timer m_BoostDurationTimer = new Timer(0, false);
    protected Timer m_BoostAccelerationTimer = new Timer(0, false);
    /// <summary>
    /// Acceleration in velocity units per second, reset to 0 in OnBegin and rewritten by
    /// OnAccelerationTimerUpdate; since OnAccelerationTimerDone does nothing, the last value
    /// computed stays in effect until velocity hits the BoostMaxVelocity clamp.
    /// </summary>
    protected float m_BoostAcceleration;

    TrainMovementSFXController.Looping3DSFXWithPitch m_TrainLoopingSFX;
    /// <summary>
    /// Grows linearly with BoostStat, e.g. base 3 s, BoostStat 2, multiplier 0.5 gives 4 s; the
    /// same value drives the timer, the UI drain, the meter and the animation.
    /// </summary>
    public virtual float BoostDuration
    {
        get
        {
            return RacingStats.BaseBoostDuration + (RacingStats.BoostStat * RacingStats.BoostDurationStatMultiplier);
        }
    }

    protected virtual float AccelerationDuration
    {
        get
        {
            return RacingStats.BoostAccelerationDuration;
        }
    }

    protected virtual float BoostMaxVelocity
    {
        get
        {
            // The evolution index must be a valid position in this table or the lookup throws.
            return RacingStats.BoostBaseMaxVelocity + EngineRacingStats.s_CardLevelToBoostMaxVelocityIncrease[RacingStats.CurrentEvolutionIndex];
        }
    }
    /// <summary>
    /// Cooldown shrinks as BoostStat grows, e.g. 10 - 2 * 1 = 8 s; it is handed to the UI in OnEnd.
    /// </summary>
    protected virtual float BoostCooldownDuration
    {
        get
        {
            return RacingStats.BoostCooldown - (RacingStats.BoostStat * RacingStats.BaseBoostCooldownDurationMultiplier);
        }
    }


    /// <summary>
    /// Binds timer callbacks once; OnBegin relies on this having run, otherwise the timers would
    /// tick without changing acceleration or ending the state.
    /// </summary>
    public override void InitializeState()
    {
        base.InitializeState();

        m_TrainLoopingSFX = TrainMovementContext.TrainMovementSFXController.GetLoopingSFX("GGT2_IG_TrainNormalSpeed");

        m_BoostDurationTimer.IsHandlingPauseManager = true;
        m_BoostDurationTimer.m_OnDone = OnBoostTimerDone;

        m_BoostAccelerationTimer.IsHandlingPauseManager = true;
        m_BoostAccelerationTimer.m_OnUpdate = OnAccelerationTimerUpdate;
        m_BoostAccelerationTimer.m_OnDone = OnAccelerationTimerDone;

        InitializeBoostMeter();
    }

    public override void OnBegin()
    {
        base.OnBegin();

        // Cleared before the timers start so no acceleration from a previous boost carries into
        // the first frame.
        m_BoostAcceleration = 0;
        m_BoostDurationTimer.Start(BoostDuration);
        m_BoostAccelerationTimer.Start(AccelerationDuration);

        if (TrainMovementContext.TrainController.PlayerRaceUI != null)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.StartBoostDrain(BoostDuration);
        }

        StartBoostMeter();
        PlayBoostAnimation();

        if (TrainMovementContext.TrainController.IsHuman && !GameSceneServices.IsInstanceNull)
        {
            PlayerCamerasController playerCamerasController = GameSceneServices.Instance.GameCamerasController.GetPlayerCamerasController(TrainMovementContext.TrainController.Vehicle);
            if (playerCamerasController != null && playerCamerasController.CameraStateMachine != null && playerCamerasController.CameraStateMachine.CameraFovController != null)
            {
                // The camera widens from one degree below the target FOV to the target over the
                // acceleration phase: 115 on iPad, 85 otherwise.
                float fov = GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD ? 115.0f : 85.0f;
                playerCamerasController.CameraStateMachine.CameraFovController.StartFovTransition(AccelerationDuration, Ease.OutQuad, fov - 1.0f, fov);
            }

            Telemetry.Race_BoostTapped(ApplicationServices.Instance.GameStatusService.GameMode.ToString(), TrainMovementContext.TrainController.TrainId.ToString());
        }
    }

    /// <summary>
    /// Order matters: the acceleration timer runs first so this frame's m_BoostAcceleration is
    /// current before integrating, and the duration timer runs last so the final frame's velocity
    /// is applied before OnBoostTimerDone cancels to TAP.
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();

        m_BoostAccelerationTimer.Update();


        float velocity = TrainMovementContext.CurrentVelocity;
        // Simple Euler step, e.g. 20 + 30 * 0.02 = 20.6, then kept within 0..BoostMaxVelocity.
        velocity += m_BoostAcceleration * Time.deltaTime;
        velocity = Mathf.Clamp(velocity, 0.0f, BoostMaxVelocity);
        TrainMovementContext.CurrentVelocity = velocity;

        if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton != null)
        {
            // The button shows velocity as a fraction of the normal tap top speed, not of the
            // boost top speed.
            TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton.UpdateVelocity(velocity / RacingStats.TapMaxVelocity);
        }

        m_BoostDurationTimer.Update();
    }

    public override void LateUpdateState()
    {
        base.LateUpdateState();

        TrainMovementContext.TrainMovementSFXController.UpdateLoopingTrainSFX(m_TrainLoopingSFX, PITCH_BASE, PITCH_MIN, PITCH_MAX, PITCH_DIVIDER);
    }

    public override void OnEnd()
    {
        base.OnEnd();

        if (TrainMovementContext.TrainController.PlayerRaceUI != null)
        {
            // Hands the cooldown to the UI, which decides when boost can be used again.
            TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.StartBoostTimer(BoostCooldownDuration);
        }

        if (TrainMovementContext.TrainController.IsHuman && !GameSceneServices.IsInstanceNull)
        {
            PlayerCamerasController playerCamerasController = GameSceneServices.Instance.GameCamerasController.GetPlayerCamerasController(TrainMovementContext.TrainController.Vehicle);
            if (playerCamerasController != null && playerCamerasController.CameraStateMachine != null && playerCamerasController.CameraStateMachine.CameraFovController != null)
            {
                // Returns the camera to its normal FOV over 0.75 s.
                playerCamerasController.CameraStateMachine.CameraFovController.ResetFovTransition(0.75f, Ease.OutQuad);
            }
        }

        HideBoostMeter();
    }

    protected virtual void OnBoostTimerDone()
    {
        CancelState(eTrainStateID.TAP);
    }

    protected virtual void OnAccelerationTimerUpdate()
    {
        // EaseManager.Evaluate with TimeSpent as time and StartTime as duration yields the OutExpo
        // fraction 1 - 2^(-10t/d); the last two arguments are overshoot and period, unused by
        // OutExpo. Example: target 40 at half duration gives about 40 * 0.97 = 38.8.
        m_BoostAcceleration = RacingStats.BoostTargetAcceleration * DG.Tweening.Core.Easing.EaseManager.Evaluate(m_AccelerationEaseType, m_AccelerationEaseFunction, m_BoostAccelerationTimer.TimeSpent, m_BoostAccelerationTimer.StartTime, 0, 0);
    }

    protected virtual void OnAccelerationTimerDone()
    {

    }

    /// <summary>
    /// These four hooks are virtual so TrainInitialBoostState can turn them into no-ops.
    /// </summary>
    protected virtual void InitializeBoostMeter()
    {

        TrainMovementContext.TrainController.PlayerRaceUI.BoostMeter.SetupMeter(RacingStats.BoostStat, TrainMovementContext.TrainController.TrainId);
    }

    protected virtual void StartBoostMeter()
    {
        TrainMovementContext.TrainController.PlayerRaceUI.BoostMeter.StartMeter(BoostDuration);
    }

    protected virtual void HideBoostMeter()
    {
        TrainMovementContext.TrainController.PlayerRaceUI.BoostMeter.HideMeter();
    }

    protected virtual void PlayBoostAnimation()
    {
        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.PlayBoostAnimation(BoostDuration);
    }
}

/// <summary>
/// Slows to a fixed velocity of 1, removes boost visuals and the acceleration buttons, and still
/// fires lap events so laps keep counting while every other track event is declined.
/// </summary>
public class TrainEndAutopilotState : BasicTrainState
{
    public override void OnBegin()
    {
        base.OnBegin();

        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.CancelBoostAnimation();
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.AccelerationButtonPanel.Hide(false, true);
        TrainMovementContext.TrainController.CurrentVelocity = 1.0f;
    }

    #region Events

    public override bool TryTriggerEventComponent(TrackAttachedEventComponent component)
    {
        if (component.TrackAttachedEvent.IsEventActive && IsEventCompatible(component) && component is LapTrackAttachedEventComponent)
        {
            component.Trigger(TrainMovementContext.TrainController.Vehicle);
            return true;
        }

        return false;

    }

    #endregion
}

#region END STATE

/// <summary>
/// Silences loops, switches VFX to the end-of-race look and lets velocity decay from 1 toward zero.
/// </summary>
public class TrainEndState : BasicTrainState
{
    private const float DECELERATION_DURATION = 3;

    public override void OnBegin()
    {
        base.OnBegin();

        TrainMovementContext.TrainMovementSFXController.StopAllLoopingTrainSFX();

        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.SetToEndRaceState();
        TrainMovementContext.TrainController.CurrentVelocity = 1.0f;
    }

    public override void UpdateState()
    {
        base.UpdateState();
        float velocity = TrainMovementContext.CurrentVelocity;
        // Deceleration is proportional to the current velocity, giving exponential decay with a 3
        // s time constant; e.g. velocity 1, dt 0.02 gives 1 - 0.333 * 0.02 = 0.9933, so it
        // approaches but never exactly reaches zero.
        float deceleration = (0 - velocity) / DECELERATION_DURATION;
        velocity += deceleration * Time.deltaTime;
        velocity = Mathf.Clamp(velocity, 0.0f, RacingStats.TapMaxVelocity);
        TrainMovementContext.CurrentVelocity = velocity;
    }

    #region Events

    public override bool TryTriggerEventComponent(TrackAttachedEventComponent component)
    {
        return false;
    }

    /// <summary>
    /// Left empty so cancel requests cannot move the train out of the end state.
    /// </summary>
    public override void CancelState(eTrainStateID nextStateId)
    {
    }
    #endregion
}

#endregion

#region IDLE STATE
/// <summary>
/// Keeps the train silent: loops are stopped on entry and again on every event attempt, and no
/// event is ever triggered.
/// </summary>
public class TrainIdleState : BasicTrainState
{
    public override void OnBegin()
    {
        base.OnBegin();

        TrainMovementContext.TrainMovementSFXController.StopAllLoopingTrainSFX();
    }

    #region Events

    public override bool TryTriggerEventComponent(TrackAttachedEventComponent component)
    {
        TrainMovementContext.TrainMovementSFXController.StopAllLoopingTrainSFX();
        return false;
    }

    #endregion
}

#endregion

/// <summary>
/// Reuses the boost timers but replaces OnBegin, UpdateState and OnEnd without calling the base
/// versions, so the base FOV change, telemetry, boost meter and cooldown start do not happen here.
/// </summary>
public class TrainInitialBoostState : TrainBoostState
{
    /// <summary>
    /// These hide the base class constants of the same name, with identical values.
    /// </summary>
    const float PITCH_BASE = 0.9f;
    const float PITCH_MIN = 1.0f;
    const float PITCH_MAX = 1.6f;
    const float PITCH_DIVIDER = 10;

    private static Ease m_DecelerationEaseType = Ease.InSine;
    private static EaseFunction m_DecelerationEaseFunction = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(m_DecelerationEaseType);

    /// <summary>
    /// After each tap the deceleration multiplier is set to 0 and this timer restores it to 1 when
    /// done, giving a window with no slowdown.
    /// </summary>
    private Timer m_GracePeriodTimer = new Timer(0, false);
    /// <summary>
    /// Measures how long the player waits after boost becomes ready, with earlier waits carried in
    /// RacingStats.BoostDelayTimeElapsed so the total across visits is capped at
    /// BOOST_DELAY_COMPARISON_TIME.
    /// </summary>
    private Timer m_BoostDelayTimer = new Timer(0f, false);
    private float m_DecelerationGracePeriodValue;

    private float m_BoostDelayTime;
    TrainMovementSFXController.Looping3DSFXWithPitch m_BoostLoopingSFX;
    /// <summary>
    /// Separate from the base class's private field of the same name; both are fetched with the
    /// same SFX name.
    /// </summary>
    TrainMovementSFXController.Looping3DSFXWithPitch m_TrainLoopingSFX;

    /// <summary>
    /// Velocity the train is pulled toward in the tap phase; taps raise it and deceleration lowers
    /// it alongside velocity.
    /// </summary>
    float m_TargetVelocity;

    public override float BoostDuration
    {
        get
        {
            return RacingStats.InitialBoostResultDuration;
        }
    }
    protected override float AccelerationDuration
    {
        get
        {
            return RacingStats.InitialBoostAccelerationDuration;
        }
    }

    protected override float BoostMaxVelocity
    {
        get
        {
            return RacingStats.InitialBoostResultVelocity;
        }
    }

    protected float TapMaxVelocity
    {
        get
        {
            return RacingStats.InitialBoostBaseMaxVelocity;
        }
    }

    /// <summary>
    /// Scales with AccelerationStat, e.g. base 2, multiplier 1, stat 3, increase 0.1 gives 2 * 1.3
    /// = 2.6 per tap.
    /// </summary>
    float TapAcceleration
    {
        get
        {
            return RacingStats.BaseTapAcceleration * (RacingStats.BaseTapAccelerationStatMultiplier + RacingStats.AccelerationStat * RacingStats.TapAccelerationMultiplierIncreasePerStat);
        }
    }

    /// <summary>
    /// This timer's handlers were added with += in InitializeState, so they are removed here to
    /// drop the subscriptions when the state is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();


        if (m_BoostDelayTimer != null)
        {
            m_BoostDelayTimer.Stop();
            m_BoostDelayTimer.m_OnUpdate -= OnBoostDelayTimerUpdate;
            m_BoostDelayTimer.m_OnDone -= OnBoostDelayTimeDone;
        }
    }

    public override void InitializeState()
    {
        base.InitializeState();

        m_BoostLoopingSFX = TrainMovementContext.TrainMovementSFXController.GetLoopingSFX("GGT2_IG_SpeedBoost_LOOP");
        m_TrainLoopingSFX = TrainMovementContext.TrainMovementSFXController.GetLoopingSFX("GGT2_IG_TrainNormalSpeed");

        m_GracePeriodTimer.IsHandlingPauseManager = true;
        m_GracePeriodTimer.m_OnDone = OnGracePeriodTimerDone;

        m_BoostDelayTimer.IsHandlingPauseManager = true;
        m_BoostDelayTimer.m_OnUpdate += OnBoostDelayTimerUpdate;
        m_BoostDelayTimer.m_OnDone += OnBoostDelayTimeDone;
    }

    /// <summary>
    /// Timers start before the velocity check so that, on an early cancel, the state still has
    /// started timers.
    /// </summary>
    public override void OnBegin()
    {
        m_BoostAcceleration = 0;
        m_BoostDurationTimer.Start(BoostDuration);
        m_BoostAccelerationTimer.Start(AccelerationDuration);

        // A locked meter zone worth almost no velocity skips the initial boost and goes straight
        // to TAP.
        if (BoostMaxVelocity < 0.1f)
        {
            CancelState(eTrainStateID.TAP);
            return;
        }

        // Clearing the delegate before adding drops any earlier subscribers, so this state is the
        // only listener; if boost is already ready the event will not fire again, hence the direct
        // call.
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady = null;
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady += OnBoostReady;
        if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.IsBoostReady)
        {
            OnBoostReady();
        }

        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.AccelerationButtonPanel.Show(false, true);


        // The target starts no higher than the tap cap even if the train is currently faster.
        m_TargetVelocity = Mathf.Min(TrainMovementContext.CurrentVelocity, TapMaxVelocity);

        m_DecelerationGracePeriodValue = 1.0f;

        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.PlayTrainVFX(TrainVFXController.eTrainVFX.SPEED_LINES, BoostDuration);
        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.PlayTrainVFX(TrainVFXController.eTrainVFX.SPARKLES_TRAIL, BoostDuration);


        if (TrainMovementContext.TrainController.IsHuman)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.SpeedLinesUI.Play();
        }
    }

    public override void OnTap()
    {
        base.OnTap();

        m_TargetVelocity += TapAcceleration;
        // The floor is the initial boost result velocity; the ceiling exceeds TapMaxVelocity by
        // TargetVelocityCapMultiplier so the target can stay above the velocity cap and keep
        // pulling the train toward it.
        m_TargetVelocity = Mathf.Clamp(m_TargetVelocity, RacingStats.InitialBoostResultVelocity, TapMaxVelocity * RacingStats.TargetVelocityCapMultiplier);

        m_DecelerationGracePeriodValue = 0.0f;
        m_GracePeriodTimer.Start(RacingStats.TapDecelerationGracePeriod);
    }

    public override void OnBoost()
    {
        base.OnBoost();

        // The measured wait is reported once and cleared before switching to BOOST.
        if (RacingStats.UpdatePlayerEvaluation)
        {
            GameSceneServices.Instance.PlayerEvaluationService.NotifyPlayerBoost(m_BoostDelayTime);
            m_BoostDelayTime = 0;
        }

        CancelState(eTrainStateID.BOOST);
    }

    /// <summary>
    /// While the acceleration timer runs, OnAccelerationTimerUpdate sets velocity directly; the
    /// tap-driven block below runs only after that and only while velocity is below TapMaxVelocity.
    /// </summary>
    public override void UpdateState()
    {
        m_BoostAccelerationTimer.Update();
        m_BoostDurationTimer.Update();
        m_BoostDelayTimer.Update();

        if (m_BoostAccelerationTimer.IsDone && TrainMovementContext.CurrentVelocity < TapMaxVelocity)
        {
            m_GracePeriodTimer.Update();

            float velocity = TrainMovementContext.CurrentVelocity;

            float targetVelocityChangeRate = (m_TargetVelocity - velocity) / RacingStats.TimeToReachTargetVelocity;
            // Clamp(x, 0, x) yields max(0, x), so the pull only ever raises velocity, e.g. target
            // 30, velocity 20, 0.5 s gives 20 per second; slowing comes solely from the
            // deceleration term.
            targetVelocityChangeRate = Mathf.Clamp(targetVelocityChangeRate, 0.0f, targetVelocityChangeRate);

            velocity += targetVelocityChangeRate * Time.deltaTime;

            // Multiplied by the grace value (0 during the grace window, 1 otherwise) and added, so
            // it slows the train only when RacingStats.TapDeceleration is negative; applying it to
            // the target too keeps the gap from widening.
            float deceleration = m_DecelerationGracePeriodValue * CalculateDeceleration(velocity) * Time.deltaTime;
            velocity += deceleration;
            m_TargetVelocity += deceleration;

            velocity = Mathf.Clamp(velocity, RacingStats.InitialBoostResultVelocity, TapMaxVelocity);
            m_TargetVelocity = Mathf.Clamp(m_TargetVelocity, RacingStats.InitialBoostResultVelocity, TapMaxVelocity * RacingStats.TargetVelocityCapMultiplier);

            TrainMovementContext.CurrentVelocity = velocity;
        }

        // UPDATE GO BUTTON
        if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton != null)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton.UpdateVelocity(TrainMovementContext.CurrentVelocity / RacingStats.TapMaxVelocity);
        }
    }

    public override void LateUpdateState()
    {
        base.LateUpdateState();

        if (TrainMovementContext.TrainController.IsHuman)
        {
            TrainMovementContext.TrainMovementSFXController.UpdateLoopingTrainSFX(m_BoostLoopingSFX, PITCH_BASE, PITCH_MIN, PITCH_MAX, PITCH_DIVIDER);
            TrainMovementContext.TrainMovementSFXController.UpdateLoopingTrainSFX(m_TrainLoopingSFX, PITCH_BASE, PITCH_MIN, PITCH_MAX, PITCH_DIVIDER);
        }
    }

    /// <summary>
    /// Does not call base.OnEnd, so the base cooldown timer and FOV reset are skipped; the delay
    /// time spent is stored so the next OnBoostReady subtracts it.
    /// </summary>
    public override void OnEnd()
    {
        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.CancelTrainVFX(TrainVFXController.eTrainVFX.SPEED_LINES);
        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.CancelTrainVFX(TrainVFXController.eTrainVFX.SPARKLES_TRAIL);

        if (TrainMovementContext.TrainController.IsHuman)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.SpeedLinesUI.Stop();
            TrainMovementContext.TrainMovementSFXController.StopLoopingTrainSFX(m_BoostLoopingSFX);
        }
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady -= OnBoostReady;
        RacingStats.BoostDelayTimeElapsed = m_BoostDelayTimer.TimeSpent;
    }

    protected virtual void OnBoostReady()
    {
        if (RacingStats.UpdatePlayerEvaluation)
        {
            // Runs only for the remaining comparison time, e.g. 5 - 2 = 3 s; Mathf.Max keeps it
            // non-negative, and the stored elapsed value is cleared once consumed.
            m_BoostDelayTimer.Start(Mathf.Max(0, PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME - RacingStats.BoostDelayTimeElapsed));
            RacingStats.BoostDelayTimeElapsed = 0;
        }
    }

    protected override void OnAccelerationTimerUpdate()
    {
        // Replaces the base acceleration curve with a velocity curve: velocity is set outright to
        // the result velocity times the OutExpo fraction, so taps and m_BoostAcceleration have no
        // effect during the ramp.
        TrainMovementContext.CurrentVelocity = BoostMaxVelocity * DG.Tweening.Core.Easing.EaseManager.Evaluate(m_AccelerationEaseType, m_AccelerationEaseFunction, m_BoostAccelerationTimer.TimeSpent, m_BoostAccelerationTimer.StartTime, 0, 0);
    }

    protected override void InitializeBoostMeter()
    {
        // No Boost Bar for Initial Boost
    }

    protected override void StartBoostMeter()
    {
    }

    protected override void HideBoostMeter()
    {
        // No Boost Bar for Initial Boost
    }

    protected override void PlayBoostAnimation()
    {
        // No Boost anim for Initial Boost
    }

    float CalculateDeceleration(float currentVelocity)
    {
        // InSine evaluated with velocity as time and TapMaxVelocity as duration gives 0 at rest
        // rising to 1 at the cap.
        float deceleration = DG.Tweening.Core.Easing.EaseManager.Evaluate(m_DecelerationEaseType, m_DecelerationEaseFunction, currentVelocity, TapMaxVelocity, 0, 0);
        // Scales TapDeceleration from 1x up to TapDecelerationMultiplier x, e.g. multiplier 3 and
        // a fraction of 0.5 gives 2x.
        return (1.0f + (deceleration * (RacingStats.TapDecelerationMultiplier - 1.0f))) * RacingStats.TapDeceleration;
    }

    void OnBoostDelayTimerUpdate()
    {
        // Includes the wait carried in from earlier visits, so the reported delay covers the whole
        // wait.
        m_BoostDelayTime = RacingStats.BoostDelayTimeElapsed + m_BoostDelayTimer.TimeSpent;
    }

    void OnBoostDelayTimeDone()
    {
        // Once the comparison time is reached the delay is reported as that maximum, and the
        // carried time is cleared.
        m_BoostDelayTime = PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME;
        RacingStats.BoostDelayTimeElapsed = 0;
    }

    protected void OnGracePeriodTimerDone()
    {
        m_DecelerationGracePeriodValue = 1.0f;
    }
}

/// <summary>
/// Starts the idle engine loop under a tag; TrainRaceStartState.OnEnd stops it by that tag.
/// </summary>
public class TrainInitState : BasicTrainState
{
    public override void OnBegin()
    {
        base.OnBegin();

        AudioManager.Instance.Play3DLoopingSFXUnderTransform(
           TrainMovementContext.gameObject,
           AudioManager.eSfxType.SFX,
           TrainMovementContext.gameObject.transform,
           AudioManager.Instance.GetSFXClip(GameConstants.TRAIN_IDLE_LOOPING_SFX.m_StartSFXName),
           AudioManager.Instance.GetSFXClip(GameConstants.TRAIN_IDLE_LOOPING_SFX.m_LoopingSFXName),
           AudioManager.Instance.GetSFXClip(GameConstants.TRAIN_IDLE_LOOPING_SFX.m_EndSFXName),
           GameConstants.TRAIN_IDLE_LOOPING_SFX.m_TagName,
           GameConstants.TRAIN_IDLE_AUDIO_SOURCE_DATA
        );
    }
}

/// <summary>
/// Taps raise a target ratio, the needle follows it while draining, and when the meter lock timer
/// ends the needle's zone sets the initial boost velocity and duration for TrainInitialBoostState.
/// </summary>
public class TrainRaceStartState : BasicTrainState
{
    /// <summary>
    /// Lets the tap target exceed the needle cap by 12%, e.g. cap 0.8 gives 0.896, so the needle
    /// can stay pinned while the extra drains.
    /// </summary>
    private const float VELOCITY_CAP_OVERSHOOT = 1.12f;
    private const float SMOOTH_DAMP_TIME = 0.05f;
    /// <summary>
    /// Save key holding how many trial trains have been used, incremented in OnEnd.
    /// </summary>
    private const string SAVE_TRIAL_COUND_KEY = "TELEMETRY_TRIALS_DONE_COUNT";
    private const string LOOP_SFX_REV_TAG = "REV_LOOP_TAG";

    protected float m_InitialBoostMaxRatioCap;

    private float m_InitialBoostCurrentRatio;
    private float m_InitialBoostRatioTarget;

    protected bool m_RevvedEngine;
    /// <summary>
    /// Constructed with 4 and started in OnBegin with no argument; its update callback moves the
    /// needle and its done callback locks the meter.
    /// </summary>
    private Timer m_MeterLockTimer = new Timer(4, false);

    public override void InitializeState()
    {
        base.InitializeState();

        m_MeterLockTimer.IsHandlingPauseManager = true;
        m_MeterLockTimer.m_OnUpdate = OnSpeedTimerUpdate;
        m_MeterLockTimer.m_OnDone = OnSpeedTimerDone;

        if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.BoostSequenceManager != null)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.BoostSequenceManager.Init(RacingStats.BoostStat, TrainMovementContext.TrainController.IsHuman);
        }
    }

    public override void OnBegin()
    {
        base.OnBegin();

        m_RevvedEngine = false;
        m_InitialBoostCurrentRatio = 0;
        m_InitialBoostRatioTarget = 0;

        if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton != null)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton.Init(RacingStats.AccelerationStat);
            TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton.gameObject.SetActive(true);
        }

        // The meter returns the highest reachable ratio for this InitialBoostStat, used as the
        // needle cap.
        float maxRatio = TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.InitializeMeter(RacingStats.InitialBoostStat);
        TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.ShowVisual();

        ShowHint();

        m_InitialBoostMaxRatioCap = maxRatio;

        m_MeterLockTimer.Start();
        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.PlayTrainVFX(TrainVFXController.eTrainVFX.TILT, 0);
    }

    public override void OnTap()
    {
        base.OnTap();

        // The rev loop starts only on the first tap of each visit.
        if (!m_RevvedEngine)
        {
            AudioManager.Instance.PlayLoopingSFX(LOOP_SFX_REV_TAG,
                                                    "GGT2_IG_TrainRev_START",
                                                    "GGT2_IG_TrainRev_LOOP",
                                                    "GGT2_IG_TrainRev_END", 1, false);

            m_RevvedEngine = true;
        }

        m_InitialBoostRatioTarget += RacingStats.InitialBoostMeterTapPercent;
        // Clamped to 0 up to the overshoot cap.
        m_InitialBoostRatioTarget = Mathf.Clamp(m_InitialBoostRatioTarget, 0, m_InitialBoostMaxRatioCap * VELOCITY_CAP_OVERSHOOT);

        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.TapPulseHint.Stop();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        m_MeterLockTimer.Update();
    }

    public override void OnEnd()
    {
        base.OnEnd();

        m_RevvedEngine = false;

        AudioManager.Instance.StopLoopingSFX(LOOP_SFX_REV_TAG, false);
        // A boost counts as perfect when the locked zone is the highest unlocked zone.
        bool perfectBoost = TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.CurrentZoneIndex == TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.HightestUnlockedZoneIndex;

        if (perfectBoost && TrainMovementContext.TrainController.IsHuman && ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
            VOController.PlayVoiceOverQueuedOnce("INITIAL_BOOST_PERFECT", null, 0);
        }

        AudioManager.Instance.StopLooping3DSFX(GameConstants.TRAIN_IDLE_LOOPING_SFX.m_TagName, TrainMovementContext.gameObject);

        if (TrainMovementContext.TrainController.PlayerRaceUI != null)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.HideVisual();
        }

        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.TapPulseHint.Stop();
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.StartBoostTimer(RacingStats.BoostDelay);
        // When the player races with a trial train, the trial is marked used, the saved count is
        // incremented and sent to telemetry, and the trial is cleared so this runs once.
        if (ApplicationServices.Instance.GameStatusService.TrialTrainInUse == TrainMovementContext.TrainController.TrainId)
        {
            ABTestConfiguration.SaveTrialUsed(ApplicationServices.Instance.GameStatusService.TrialTrainInUse);
            int trialsCompletedBeforeMatchStart = SaveManager.Instance.Load(SAVE_TRIAL_COUND_KEY, 0);
            trialsCompletedBeforeMatchStart++;
            Telemetry.Multi_Trial(trialsCompletedBeforeMatchStart.ToString());
            SaveManager.Instance.Save(SAVE_TRIAL_COUND_KEY, trialsCompletedBeforeMatchStart);
            ApplicationServices.Instance.GameStatusService.TrialTrainInUse = GameEnums.eTrainIDs.NONE;
        }
    }

    protected void OnSpeedTimerUpdate()
    {
        // Starts at zero on each call, so each frame's step depends only on the current gap,
        // deltaTime and SMOOTH_DAMP_TIME.
        float needleRatioDampVelocity = 0;
        m_InitialBoostCurrentRatio = Mathf.SmoothDamp(m_InitialBoostCurrentRatio, m_InitialBoostRatioTarget, ref needleRatioDampVelocity, SMOOTH_DAMP_TIME);

        // Subtracted from both needle and target so the gap between them is preserved while both
        // drain.
        float deceleration = CalculateDeceleration(m_InitialBoostCurrentRatio) * Time.deltaTime;
        m_InitialBoostCurrentRatio -= deceleration;
        m_InitialBoostRatioTarget -= deceleration;

        m_InitialBoostCurrentRatio = Mathf.Clamp(m_InitialBoostCurrentRatio, 0, m_InitialBoostMaxRatioCap);

        if (TrainMovementContext.TrainController.PlayerRaceUI != null)
        {
            TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.UpdateNeedleRatio(m_InitialBoostCurrentRatio);
        }
    }

    protected void OnSpeedTimerDone()
    {
        // OnMeterLock returns the zone the needle stopped in; that zone picks the result velocity.
        int meterZone = TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.OnMeterLock();

        RacingStats.InitialBoostResultVelocity = CalculateInitialBoostSpeed(meterZone);
        RacingStats.InitialBoostResultDuration = RacingStats.InitialBoostDuration;

        if(RacingStats.UpdatePlayerEvaluation)
        {
           // Zone index normalized against the highest unlocked zone, e.g. zone 2 of highest 3
           // gives 3 / 4 = 0.75.
           float inNormalizedMeterZone  = (float)(TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.CurrentZoneIndex + 1) / (float)(TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.HightestUnlockedZoneIndex + 1);
            GameSceneServices.Instance.PlayerEvaluationService.NotifyPlayerInitialBoost(inNormalizedMeterZone);
        }
    }

    protected float CalculateDeceleration(float needleRatio)
    {
        // Drain grows with the needle, e.g. ratio 0.5, multiplier 3, base 0.1 gives (1 + 0.5 * 2)
        // * 0.1 = 0.2 per second.
        return (1.0f + needleRatio * (RacingStats.InitialBoostMeterLossMultiplier - 1.0f)) * RacingStats.InitialBoostBaseMeterLossPercent;
    }

    protected virtual void ShowHint()
    {
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.TapPulseHint.PlayHint(true, true);
    }

    protected float CalculateInitialBoostSpeed(int meterZoneIndex)
    {
        // The zone index must lie within this table or the lookup throws.
        return EngineRacingStats.s_TachometerZonesToInitialBoostVelocity[meterZoneIndex];
    }
}
