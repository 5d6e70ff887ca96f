/*
 * Drives a train's velocity while the player taps. Each tap raises a target velocity, and every
 * update pulls the current velocity toward it and then applies a speed-dependent deceleration.
 * That deceleration is held off for a grace period after each tap. On entry the state subscribes
 * to the controls' boost-ready event, which starts a boost hint timer and, with player evaluation
 * on, a boost delay timer; the delay is reported on boost and carried into RacingStats on exit.
 * InitializeState must run before OnBegin, since it wires every timer callback and fetches the
 * looping sounds.
 */
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;

/// <summary>
/// Tap state for the train.
/// </summary>
public class TrainTapState : BasicTrainState
{
	/// <summary>
	/// Deceleration grows with speed along an ease-in sine curve; the ease function is built once
	/// from this type and shared by every instance.
	/// </summary>
	private static Ease m_DecelerationEaseType = Ease.InSine;
	private static EaseFunction m_DecelerationEaseFunction = EaseManager.ToEaseFunction(m_DecelerationEaseType);

	/// <summary>
	/// Multiplier on deceleration: 0 right after a tap, and 1 when the state begins or the grace
	/// period timer finishes.
	/// </summary>
	private float m_DecelerationGracePeriodValue;
	/// <summary>
	/// Velocity the taps push toward. It may reach TargetVelocityCapMultiplier times
	/// TapMaxVelocity, while the actual velocity is clamped to TapMaxVelocity.
	/// </summary>
	private float m_TargetVelocity;
	
	private Timer m_GracePeriodTimer = new Timer(0f, false);
	private Timer m_BoostDelayTimer = new Timer(0f, false);

	/// <summary>
	/// Seconds from boost becoming ready to the player boosting, including time carried over in
	/// RacingStats.BoostDelayTimeElapsed; reported to the evaluation service and zeroed on boost.
	/// </summary>
	private float m_BoostDelayTime = 0f;
	private const float BOOST_HINT_COOLDOWN = 5f;
	private Timer m_AccelerationHintTimer = new Timer(ACCELERATION_HINT_COOLDOWN, false);
	private Timer m_BoostHintTimer = new Timer(BOOST_HINT_COOLDOWN, false);
	private Timer m_FailedRaceAccelerationHintTimer = new Timer(ACCEL_HINT_DELAY, false);

	private const float ACCELERATION_HINT_COOLDOWN = 10f;
	private const float ACCEL_HINT_DELAY = 3f;
	private const float ACCEL_HINT_MIN_VELOCITY = 3f;

	private const float PITCH_BASE = 0.9f;
	private const float PITCH_MIN = 1f;
	private const float PITCH_MAX = 1.5f;
	private const float PITCH_DIVIDER = 10f;

	private const float ACCELERATION_NEEDLE_BOOST = 1.1f;

	private TrainMovementSFXController.Looping3DSFXWithPitch m_TrainLoopingSFX;
	private TrainMovementSFXController.Looping3DSFXWithPitch m_TrainWindLoopingSFX;

	private float TapAcceleration
	{
		get
		{
			// Each acceleration stat point adds to the multiplier, e.g. base 2, stat multiplier 1,
			// stat 3, 0.1 per stat gives 2 × (1 + 0.3) = 2.6 target velocity per tap.
			return RacingStats.BaseTapAcceleration * (RacingStats.BaseTapAccelerationStatMultiplier + RacingStats.AccelerationStat * RacingStats.TapAccelerationMultiplierIncreasePerStat);
		}
	}

	protected float TapMaxVelocity
	{
		get
		{
			return RacingStats.TapMaxVelocity;
		}
	}

	/// <summary>
	/// Called when the instance is being destroyed.
	/// </summary>
	protected override void OnDestroy() 
	{
		if (m_BoostHintTimer != null)
		{
			m_BoostHintTimer.Stop();
			m_BoostHintTimer.m_OnDone = null;
		}

		if (m_AccelerationHintTimer != null)
		{
			m_AccelerationHintTimer.Stop();
			m_AccelerationHintTimer.m_OnDone = null;
		}

		if (m_FailedRaceAccelerationHintTimer != null)
		{
			m_FailedRaceAccelerationHintTimer.Stop();
			m_FailedRaceAccelerationHintTimer.m_OnDone = null;
		}

		if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady != null)
		{
			TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady -= OnBoostReady;
		}

		if (m_BoostDelayTimer != null)
		{
			m_BoostDelayTimer.Stop();
			m_BoostDelayTimer.m_OnUpdate -= OnBoostDelayTimerUpdate;
			m_BoostDelayTimer.m_OnDone -= OnBoostDelayTimeDone;
		}
	}

	/// <summary>
	/// Initializes the state.
	/// </summary>
	public override void InitializeState()
    {
        base.InitializeState();
        m_TrainLoopingSFX = TrainMovementContext.TrainMovementSFXController.GetLoopingSFX("GGT2_IG_TrainNormalSpeed");
		m_TrainWindLoopingSFX = TrainMovementContext.TrainMovementSFXController.GetLoopingSFX("GGT2_IG_NormalWind_LOOP");

		m_BoostHintTimer.m_OnDone = PlayBoostHintVO;
		m_AccelerationHintTimer.m_OnDone = PlayAccelerationHintVO;

		m_FailedRaceAccelerationHintTimer.m_OnDone += TryPlayFailedAccelHintVO;
		m_FailedRaceAccelerationHintTimer.IsHandlingPauseManager = true;

		m_GracePeriodTimer.IsHandlingPauseManager = true;
		m_GracePeriodTimer.m_OnDone = OnGracePeriodTimerDone;

		m_BoostHintTimer.IsHandlingPauseManager = true;
		m_AccelerationHintTimer.IsHandlingPauseManager = true;

		m_BoostDelayTimer.IsHandlingPauseManager = true;
		m_BoostDelayTimer.m_OnUpdate += OnBoostDelayTimerUpdate;
		m_BoostDelayTimer.m_OnDone += OnBoostDelayTimeDone;
    }

	/// <summary>
	/// Called when the state has begun.
	/// </summary>
	public override void OnBegin()
    {
		base.OnBegin();

		// Starting the target at the current velocity, capped at the tap maximum, means a faster
		// entry speed (for instance, after a boost) is not kept as a target.
		m_TargetVelocity = Mathf.Min(TrainMovementContext.CurrentVelocity, TapMaxVelocity);
		m_DecelerationGracePeriodValue = 1f;
		TrainMovementContext.TrainController.TrainVisual.TrainVFXController.CancelBoostAnimation();

		TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.AccelerationButtonPanel.Show(false, true);

		// Prevent duplicates for when re-entering the state
		TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady = null; 
		TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady += OnBoostReady;

		m_FailedRaceAccelerationHintTimer.Start();
		// If boost was already ready before this state subscribed, the event will not fire for it,
		// so the handler is run directly to start the hint and delay timers.
		if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.IsBoostReady)
		{
			OnBoostReady();
		}

		if (RacingStats.UpdatePlayerEvaluation)
		{
			GameSceneServices.Instance.PlayerEvaluationService.ResumeTapSampling();
		}
	}

	/// <summary>
	/// Called when a tap occurs.
	/// </summary>
	public override void OnTap()
	{
		base.OnTap();

		if (RacingStats.UpdatePlayerEvaluation)
		{
			GameSceneServices.Instance.PlayerEvaluationService.NotifyPlayerTap();
		}

		// Target velocity gets the tap acceleration added per tap
		m_TargetVelocity += TapAcceleration;
		m_TargetVelocity = Mathf.Clamp(m_TargetVelocity, 0f, TapMaxVelocity * RacingStats.TargetVelocityCapMultiplier);

		// Train will resist the deceleration immediately after a tap, this is the train's "grace period"
		m_DecelerationGracePeriodValue = 0f;
		// Restarting on every tap measures the deceleration-free window from the latest tap.
		m_GracePeriodTimer.Start(RacingStats.TapDecelerationGracePeriod);
		
		// The acceleration hint only plays after ACCELERATION_HINT_COOLDOWN seconds with no tap,
		// because each tap restarts the countdown.
		m_AccelerationHintTimer.Start();
	}
	
	/// <summary>
	/// Updates the state.
	/// </summary>
	public override void UpdateState()
    {
		base.UpdateState();

		// Timers tick before the velocity step, so a grace period that ends this frame already
		// affects this frame's deceleration.
		m_BoostDelayTimer.Update();
		m_GracePeriodTimer.Update();
		m_BoostHintTimer.Update();
		m_AccelerationHintTimer.Update();
		m_FailedRaceAccelerationHintTimer.Update();

		float currentVelocity = TrainMovementContext.CurrentVelocity;
		
		// Target velocity - the extra speed we will get from taping
		float additionalVelocity = (m_TargetVelocity - currentVelocity) / RacingStats.TimeToReachTargetVelocity;
		// Negative values become 0, so being above the target never pulls speed down; only the
		// deceleration does. E.g. target 10, current 6, TimeToReachTargetVelocity 0.5 gives 8 per
		// second.
		additionalVelocity = Mathf.Clamp(additionalVelocity, 0f, additionalVelocity);
		
		// Train's velocity over time
		currentVelocity += additionalVelocity * Time.deltaTime;

		// Train's deceleration based on its velocity ("wind resistance" eased in sine), scaled by the "grace period" modifier
		float deceleration = CalculateDeceleration(currentVelocity);
		// The result is added to the velocity, so it lowers speed only if
		// RacingStats.TapDeceleration is negative.
		deceleration *= m_DecelerationGracePeriodValue;

		// Train's deceleration based on velocity and if the grace period is over
		deceleration *= Time.deltaTime;

		currentVelocity += deceleration;

		// If our velocity is just going down, we shouldn't gain extra velocity from target velocity when we reach max velocity
		m_TargetVelocity += deceleration;

		// Taps can bank target velocity above the cap the train is held to, e.g. max 20 and cap
		// multiplier 1.2 let the target reach 24 while speed stays at 20.
		currentVelocity = Mathf.Clamp(currentVelocity, 0f, TapMaxVelocity);
		m_TargetVelocity = Mathf.Clamp(m_TargetVelocity, 0f, TapMaxVelocity * RacingStats.TargetVelocityCapMultiplier);

		TrainMovementContext.CurrentVelocity = currentVelocity;

		if (TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton != null)
		{
			// The needle reads velocity as a fraction of the tap maximum times 1.1, so a train at
			// 20 of 20 shows 1.1.
			TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.GoButton.UpdateVelocity(TrainMovementContext.TrainController.CurrentVelocity * ACCELERATION_NEEDLE_BOOST / TapMaxVelocity);
		}
	}

	/// <summary>
	/// Called at the end of Update() per update.
	/// </summary>
	public override void LateUpdateState()
	{
		base.LateUpdateState();

		TrainMovementContext.TrainMovementSFXController.UpdateLoopingTrainSFX(m_TrainLoopingSFX, PITCH_BASE, PITCH_MIN, PITCH_MAX, PITCH_DIVIDER);
		TrainMovementContext.TrainMovementSFXController.UpdateLoopingTrainSFX(m_TrainWindLoopingSFX, PITCH_BASE, PITCH_MIN, PITCH_MAX, PITCH_DIVIDER);
	}

	/// <summary>
	/// Called when a boost is activated based on the current state and if a boost is available.
	/// </summary>
	public override void OnBoost()
    {
		base.OnBoost();

		if (RacingStats.UpdatePlayerEvaluation)
		{
			// The delay is reported before reset so the next boost-ready window starts from zero.
			GameSceneServices.Instance.PlayerEvaluationService.NotifyPlayerBoost(m_BoostDelayTime);
			m_BoostDelayTime = 0f;
		}

		m_BoostHintTimer.Stop();
		// Hands control to the BOOST state, as the boost transition state also does.
		CancelState(eTrainStateID.BOOST);
    }

	/// <summary>
	/// Called when the state has ended.
	/// </summary>
	public override void OnEnd()
    {
		base.OnEnd();
		TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.m_OnBoostReady -= OnBoostReady;

		// Only the wind loop is stopped here; the normal-speed loop is not.
		TrainMovementContext.TrainMovementSFXController.StopLoopingTrainSFX(m_TrainWindLoopingSFX);
		m_BoostHintTimer.Stop();
		m_AccelerationHintTimer.Stop();
		m_FailedRaceAccelerationHintTimer.Stop();

		if (RacingStats.UpdatePlayerEvaluation)
		{
			GameSceneServices.Instance.PlayerEvaluationService.PauseTapSampling();	
		}

		// The time already spent waiting is saved, so the next OnBoostReady shortens its timer by
		// that amount.
		RacingStats.BoostDelayTimeElapsed = m_BoostDelayTimer.TimeSpent;
	}
	
	/// <summary>
	/// Called when the grace period timer has finished.
	/// </summary>
	protected void OnGracePeriodTimerDone()
	{
		// Grace period over, we are now subject to wind resitance
		m_DecelerationGracePeriodValue = 1f;
	}

	protected virtual void OnBoostReady()
	{
		m_BoostHintTimer.Start();
		if (RacingStats.UpdatePlayerEvaluation)
		{
			// The timer covers only what remains of the comparison window, e.g. window 5 s with 2
			// s spent earlier gives 3 s, and a window already used up gives 0.
			m_BoostDelayTimer.Start(Mathf.Max(0f, PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME - RacingStats.BoostDelayTimeElapsed));
			RacingStats.BoostDelayTimeElapsed = 0f;
		}
	}

	private float CalculateDeceleration(float currentVelocity)
	{
		// Normalize velocity from 0 - 1 floats
		var normalizedModifier = EaseManager.Evaluate(m_DecelerationEaseType, m_DecelerationEaseFunction, currentVelocity, TapMaxVelocity, 0f, 0f);
		// At speed 0 this equals TapDeceleration and at TapMaxVelocity it equals TapDeceleration ×
		// TapDecelerationMultiplier. E.g. multiplier 3 at half speed: InSine gives about 0.293, so
		// the factor is 1 + 0.293 × 2 ≈ 1.59.
		return (1f + normalizedModifier * (RacingStats.TapDecelerationMultiplier - 1f)) * RacingStats.TapDeceleration;
	}

	private void OnBoostDelayTimerUpdate()
	{
		m_BoostDelayTime = RacingStats.BoostDelayTimeElapsed + m_BoostDelayTimer.TimeSpent;
	}

	private void OnBoostDelayTimeDone()
	{
		// The player did not boost within the window, so the full comparison time is recorded as
		// the delay.
		m_BoostDelayTime = PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME;
		RacingStats.BoostDelayTimeElapsed = 0f;
	}

	#region VO
	protected void PlayBoostHintVO()
	{
		if (TrainMovementContext.TrainController.IsHuman)
		{
			VOController.PlayVoiceOverQueuedOnce(VOController.eVOID.RACING_BOOST_HINT);
		}
	}

	protected void PlayAccelerationHintVO()
	{
		if (TrainMovementContext.TrainController.IsHuman)
		{
			VOController.PlayVoiceOverQueuedOnce(VOController.eVOID.FTUX_ACCELERATION_HINT_1);
			// Restarting makes the hint repeat every cooldown period until a tap restarts or the
			// state ends.
			m_AccelerationHintTimer.Start();
		}
	}

	protected void TryPlayFailedAccelHintVO()
	{
		// Reaching this hint requires a human player at 3 or less velocity, single-player mode, a
		// failed last mission, and the hint not yet saved as played.
		if (TrainMovementContext.TrainController.IsHuman && 
			TrainMovementContext.CurrentVelocity <= ACCEL_HINT_MIN_VELOCITY &&
			ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER &&
			SaveManager.Instance.Load(SaveDataConstants.LAST_MISSION_FAILED, false) &&
			!SaveManager.Instance.Load(SaveDataConstants.LAST_MISSION_FAILED_VO_PLAYED, true))
		{
			VOController.PlayVoiceOverQueuedOnce(VOController.eVOID.FTUX_ACCELERATION_HINT_2);
			// Saving the played flag keeps this hint from playing again while that flag stays set.
			SaveManager.Instance.Save(SaveDataConstants.LAST_MISSION_FAILED_VO_PLAYED, true);
			m_FailedRaceAccelerationHintTimer.Stop();
		}
	}
	#endregion
}
