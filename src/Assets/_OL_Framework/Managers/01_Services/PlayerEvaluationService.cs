/*
 * Gathers the player's input during a single-player race: tap counts sampled over repeating timer
 * windows, boost reaction delays, jump attempts and the initial boost meter. Each finished tap
 * window recomputes the tap score at once and broadcasts the score to listeners. OnEvaluationOver
 * turns the other counters into scores from 0 to 1, reports the average tap speed to telemetry,
 * resets the counters and saves the scores. Scores start from SaveManager values, with configured
 * defaults, and are loaded lazily or at Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class PlayerEvaluationService : GGTGameService
{
	[Serializable]
	public class PlayerScore
	{
		/// <summary>
		/// Each score is kept in the 0 to 1 range by its calculation, except the initial boost
		/// score, which stores the meter value as given.
		/// </summary>
		public float m_TapScore;
		public float m_BoostScore;
		public float m_JumpScore;
		public float m_InitialBoostScore;
	}

	private static class SaveManagerKeys
	{
		public const string PLAYER_TAP_SCORE = "PlayerTapScore";
		public const string PLAYER_BOOST_SCORE = "PlayerBoostScore";
		public const string PLAYER_JUMP_SCORE = "PlayerJumpScore";
		public const string PLAYER_INITIAL_BOOST_SCORE = "PlayerInitialBoostScore";
	}

	/// <summary>
	/// Telemetry user property that receives the mean of the per-window tap rates.
	/// </summary>
	private const string AVERAGE_TAP_SPEED_USER_PROPERTY = "avg.acceleration.tap.speed";

	/// <summary>
	/// Receives the current score after every tap sampling window.
	/// </summary>
	public Action<PlayerScore> m_OnPlayerScoreUpdated;

	private PlayerScore m_PlayerScore;
	public PlayerScore CurrentPlayerScore
	{
		get
		{
			if (m_PlayerScore == null)
				LoadPlayerScore();

			return m_PlayerScore;
		}
	}

	private List<float> m_BoostDelayTimes = new List<float>();
	private bool m_IsTapSamplingActive = false;
	/// <summary>
	/// Tap rate of each non-empty sampling window since the last telemetry report. Only
	/// UpdateTapSpeedUserProperty clears it, not Reset.
	/// </summary>
	private List<float> m_TapSampleAverages = new List<float>(1024);
	private Timer m_TapSampleTimer = new Timer(0f, false);
	private int m_TapCount;
	private int m_JumpAttemptsCount;
	private int m_JumpSuccessCount;
	private float m_InitialBoostPercentage;

	private bool m_IsInit;

	protected void Update()
	{
		// Drives the sampling timer each frame; the timer only runs between ResumeTapSampling and
		// PauseTapSampling.
		m_TapSampleTimer.Update();
	}

	public override void Init()
	{
		base.Init();

		// Only the first call in single-player mode sets up the timer, so the OnSamplingTimerDone
		// handler is not added twice.
		if(!m_IsInit && ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			m_IsInit = true;

			m_TapSampleTimer.StartTime = PlayerEvaluationConfiguration.TAPS_PER_SECOND_SAMPLE_TIME;
			m_TapSampleTimer.m_OnDone += OnSamplingTimerDone;
			m_TapSampleTimer.IsHandlingPauseManager = true;
			LoadPlayerScore();
		}
	}

	public override void CleanUp()
	{
		base.CleanUp();

		m_OnPlayerScoreUpdated = null;

		m_TapSampleTimer.m_OnDone -= OnSamplingTimerDone;
		m_TapSampleTimer.Stop();

		m_PlayerScore = null;

		m_BoostDelayTimes.Clear();
		m_BoostDelayTimes = null;
		m_TapSampleAverages.Clear();
		m_TapSampleAverages = null;
	}

	public override void OnPause()
	{
		base.OnPause();

		m_TapSampleTimer.Pause();
	}

	public override void OnResume()
	{
		base.OnResume();

		// Resumes only if sampling was active, so unpausing the game does not start sampling that
		// was never requested.
		if(m_IsTapSamplingActive)
			m_TapSampleTimer.Resume();
	}

	public override void Reset()
	{
		base.Reset();

		m_BoostDelayTimes.Clear();
		m_TapCount = 0;
		m_TapSampleTimer.Reset();
		m_IsTapSamplingActive = false;
		m_JumpAttemptsCount = 0;
		m_JumpSuccessCount = 0;
	}

	/// <summary>
	/// The scores are computed before Reset because Reset clears the counters they read. Saving
	/// comes last so the stored values are the new ones.
	/// </summary>
	public void OnEvaluationOver()
	{
		CalculateBoostScore();
		CalculateJumpScore();
		CalculateInitialBoostScore();
		UpdateTapSpeedUserProperty();
		Reset();
		SavePlayerScore();
	}

	public void NotifyPlayerTap()
	{
		m_TapCount++;
	}

	public void NotifyPlayerBoost(float playerBoostDelay)
	{
		// Clamping keeps every delay within the comparison time, so the boost score can never drop
		// below 0.
		playerBoostDelay = Mathf.Clamp(playerBoostDelay, 0f, PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME);
		m_BoostDelayTimes.Add(playerBoostDelay);
	}

	public void NotifyPlayerJump (bool success)
	{
		m_JumpAttemptsCount++;

		if (success)
			m_JumpSuccessCount++; 
	}

	public void NotifyPlayerInitialBoost(float meterPercent)
	{
		m_InitialBoostPercentage = meterPercent;
	}

	public void ResumeTapSampling()
	{
		m_TapSampleTimer.Resume();
		m_IsTapSamplingActive = true;
	}

	public void PauseTapSampling()
	{
		m_TapSampleTimer.Pause();
		m_IsTapSamplingActive = false;
	}

	protected void UpdateAI()
	{
		if(m_OnPlayerScoreUpdated != null)
			m_OnPlayerScoreUpdated(CurrentPlayerScore);
	}

	protected void LoadPlayerScore()
	{
		m_PlayerScore = new PlayerScore();
		m_PlayerScore.m_TapScore = SaveManager.Instance.Load<float>(SaveManagerKeys.PLAYER_TAP_SCORE, PlayerEvaluationConfiguration.DEFAULT_TAP_SCORE);
		m_PlayerScore.m_BoostScore = SaveManager.Instance.Load<float>(SaveManagerKeys.PLAYER_BOOST_SCORE, PlayerEvaluationConfiguration.DEFAULT_BOOST_SCORE);
		m_PlayerScore.m_JumpScore = SaveManager.Instance.Load<float>(SaveManagerKeys.PLAYER_JUMP_SCORE, PlayerEvaluationConfiguration.DEFAULT_JUMP_SCORE);
		m_PlayerScore.m_InitialBoostScore = SaveManager.Instance.Load<float>(SaveManagerKeys.PLAYER_INITIAL_BOOST_SCORE, PlayerEvaluationConfiguration.DEFAULT_INITIAL_BOOST_SCORE);
	}

	protected void SavePlayerScore()
	{
		if (m_PlayerScore != null)
		{
			SaveManager.Instance.Save(SaveManagerKeys.PLAYER_TAP_SCORE, m_PlayerScore.m_TapScore);
			SaveManager.Instance.Save(SaveManagerKeys.PLAYER_BOOST_SCORE, m_PlayerScore.m_BoostScore);
			SaveManager.Instance.Save(SaveManagerKeys.PLAYER_JUMP_SCORE, m_PlayerScore.m_JumpScore);
			SaveManager.Instance.Save(SaveManagerKeys.PLAYER_INITIAL_BOOST_SCORE, m_PlayerScore.m_InitialBoostScore);
		}
	}

	private void CalculateTapScore()
	{
		// The rate is taps per second over the window. If the window were 2 seconds, 10 taps would
		// give 5, and with a comparison rate of 10 the score would be 0.5. A window with no taps
		// scores 0 but adds no entry to the averages.
		float averageRate = (float) m_TapCount / PlayerEvaluationConfiguration.TAPS_PER_SECOND_SAMPLE_TIME;

		if(m_TapCount > 0)
			m_TapSampleAverages.Add(averageRate);

		m_PlayerScore.m_TapScore = Mathf.Clamp01(averageRate / PlayerEvaluationConfiguration.TAPS_PER_SECOND_COMPARISON_RATE);
		m_TapCount = 0;

		UpdateAI();
	}

	private void CalculateBoostScore()
	{
		// With no boosts recorded, the average equals the comparison time, which yields a boost
		// score of 0.
		float averageBoostDelayTime = (m_BoostDelayTimes == null || m_BoostDelayTimes.Count == 0) 
			? PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME
			: m_BoostDelayTimes.Average();

		m_PlayerScore.m_BoostScore = 1f - Mathf.Clamp01(averageBoostDelayTime / PlayerEvaluationConfiguration.BOOST_DELAY_COMPARISON_TIME);
	}

	private void CalculateJumpScore()
	{
		// With no jump attempts the previous jump score is kept.
		if (m_JumpAttemptsCount > 0)
			m_PlayerScore.m_JumpScore = m_JumpSuccessCount / (float)m_JumpAttemptsCount;
	}

	private void CalculateInitialBoostScore()
	{
		// Takes the last value passed to NotifyPlayerInitialBoost, which Reset does not clear.
		m_PlayerScore.m_InitialBoostScore = m_InitialBoostPercentage;
	}

	private void OnSamplingTimerDone()
	{
		CalculateTapScore();
		// Restarting here makes the sampling windows repeat back to back.
		m_TapSampleTimer.Start();
	}

	private void UpdateTapSpeedUserProperty()
	{
		// An empty list reports 0; the list is cleared after reporting so the next race starts
		// fresh.
		float averageOfAverages = (m_TapSampleAverages == null || m_TapSampleAverages.Count == 0) ? 0f : m_TapSampleAverages.Average();

		SingletonComponent<LandanoTelemetryWrapper>.Instance.SetUserProperty(AVERAGE_TAP_SPEED_USER_PROPERTY, averageOfAverages.ToString());
		SingletonComponent<LandanoTelemetryWrapper>.Instance.UpdateUserProperties();

		m_TapSampleAverages.Clear();
	}
}
