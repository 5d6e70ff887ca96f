/*
 * Runs the race-start countdown. After a start delay, it plays a DOTween sequence that shows 3, 2,
 * 1 and Go on one sprite, with a voice line and a race-gate light step for each. A separate timer
 * fires the completion callback. StartCountdown arms the delay timer, whose callback
 * OnCountdownDelayDone starts the countdown timer and builds the sequence; Update ticks both
 * timers. Init must run first, because it wires the timer callbacks and records the sprite's
 * resting position that ResetSprite restores. Reset, CleanUp and a focus change while racing all
 * kill the sequence and reset or stop the timers.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaceCountdown : MonoBehaviour
{
	/// <summary>
	/// Length of the countdown timer, which alone decides when m_OnCountdownDone runs; the tween
	/// keeps playing after it. Each number takes a 0.8 s scale-up plus a 0.2 s fade, so the step
	/// callbacks fire at 0, 1, 2 and 3 s, and the timer ends 0.3 s into Go's scale-up.
	/// </summary>
	private const float COUNTDOWN_DURATION = 3.3f;
	private static readonly List<string> COUNTDOWN_SPRITE_LIST = new List<string>()
	{
		"Number_3",
		"Number_2",
		"Number_1",
		"Go"
	};

	/// <summary>
	/// Read by the same index as the sprite list in OnCountdownDelayDone; Init appends the Go line
	/// after these three entries.
	/// </summary>
	private static readonly List<string> COUNTDOWN_VO_LIST = new List<string>()
	{
		"RACESTART_COUNTDOWN_3",
		"RACESTART_COUNTDOWN_2",
		"RACESTART_COUNTDOWN_1"
	};

	private const float NUMBER_SCALE_UP_DURATION = 0.8f;
	private const float NUMBER_FADE_OUT_DURATION = 0.2f;

	private const float COUNTDOWN_GO_TEXT_Y_ADJUST = 200f;

	public Action m_OnCountdownDone;

	[SerializeField]
	protected AlriLix m_CountdownSprite;
	[SerializeField]
	protected AudioClip m_CountdownAudio;

	private Sequence m_CountdownSequence; 
	private Vector3 m_InitialLocalPosition;

	private Timer m_CountdownTimer = new Timer(COUNTDOWN_DURATION);
	private Timer m_CountDownDelayTimer = new Timer(0f);
	//----------------------------------------
	// MONOBEHAVIOUR METHODS
	//----------------------------------------
	protected void OnDestroy()
	{
		CleanUp();
	}

	protected void Update()
	{
		m_CountdownTimer.Update();
		m_CountDownDelayTimer.Update();
	}

	protected void OnApplicationFocus(bool hasFocus)
	{
		// A focus change while the delay or the countdown is running, once the race is already in
		// RACING state, resets the countdown, which hides the sprite and kills its tween.
		if(m_CountdownTimer.IsStarted || m_CountDownDelayTimer.IsStarted)
		{
			if(GameSceneServices.Instance.RaceController.RaceContext.CurrentRaceState.StateId == eRaceStateId.RACING)
			{
				Reset();
			}
		}
	}

	//----------------------------------------
	// PUBLIC METHODS
	//----------------------------------------
	public void Init()
	{
		// Picks one of the two Go lines at random and appends it, so this list lines up with the
		// four sprite names read alongside it.
		COUNTDOWN_VO_LIST.Add(VOUtilities.GetRandomVO("RACESTART_COUNTDOWN_GO", "RACESTART_COUNTDOWN_GO_ALT"));
		m_InitialLocalPosition = m_CountdownSprite.transform.localPosition;

		// Neither countdown timer is set to handle the pause manager, while the boost cooldown
		// timer in PlayerControls is.
		m_CountdownTimer.IsHandlingPauseManager = false;
		m_CountdownTimer.m_OnDone = OnCountdownTimerDone;

		m_CountDownDelayTimer.IsHandlingPauseManager = false;
		m_CountDownDelayTimer.m_OnDone = OnCountdownDelayDone;

		Reset();
	}

	public void CleanUp()
	{
		KillSequence();

		// KillSequence leaves the reference set, so it is cleared here. Dropping m_OnCountdownDone
		// means a later OnCountdownTimerDone finds no callback to run.
		m_CountdownSequence = null;
		m_CountdownTimer.Stop();
		m_CountDownDelayTimer.Stop();
		m_OnCountdownDone = null;
	}

	public void Reset()
	{
		m_CountdownTimer.Reset();
		m_CountDownDelayTimer.Reset();

		KillSequence();
		ResetSprite();
	}
		
	public void StartCountdown(Action onCountdownDone = null, float startDelay = 1.5f)
	{
		// Resetting first lets a repeated call restart the countdown from the beginning.
		Reset();

		m_OnCountdownDone = onCountdownDone;

		// The numbers begin after this delay, 1.5 s by default.
		m_CountDownDelayTimer.Start(startDelay);

		VOController.StopAllVoiceOvers();
		VOController.PlayVoiceOver(VOName: "RACESTART_COUNTDOWN_READY", delay: 30f);
	}
		
	//----------------------------------------
	// PRIVATE
	//----------------------------------------
	// sequence of the countdown
	protected void OnCountdownDelayDone()
	{
		m_CountdownTimer.Start(COUNTDOWN_DURATION);

		AudioManager.Instance.PlaySFX(m_CountdownAudio);
		m_CountdownSequence = DOTween.Sequence();

		// True when the last mission failed, or when the first-boost flag was never cleared (its
		// default when unsaved is true), and the audio service still allows this once-per-session
		// line. In that case the per-number lines below are skipped and INITIAL_BOOST plays
		// instead.
		bool playFTUXVo = (SaveManager.Instance.Load("LAST_MISSION_FAILED", false) || SaveManager.Instance.Load("FTUX_INITIAL_BOOST", true)) &&
		                  ApplicationServices.Instance.AudioService.CanPlayOncePerSessionVO(voName: "INITIAL_BOOST");

		if(playFTUXVo)
		{
        	VOController.PlayVoiceOverQueuedOnce(VOName: "INITIAL_BOOST", delay: 0f);
			ApplicationServices.Instance.AudioService.AddToOncePerSaveVOs("INITIAL_BOOST");
			// Clearing the flag means later countdowns play this line only after a failed mission.
			SaveManager.Instance.Save("FTUX_INITIAL_BOOST", false);
		}
		for(int i = 0; i < COUNTDOWN_SPRITE_LIST.Count; i++)
		{
			// Copied into per-iteration locals so each callback captures its own step's sprite and
			// line rather than the shared loop variable.
			string spriteId = COUNTDOWN_SPRITE_LIST[i];
			string voiceOver = COUNTDOWN_VO_LIST[i];

			m_CountdownSequence.AppendCallback(delegate 
				{
					// Each step starts from zero scale, a 180-degree turn and zero alpha; the
					// scale, alpha and rotation tweens then run together over 0.8 s.
					ResetSprite();
					m_CountdownSprite.CurrentSprite = spriteId;

					OnCountdownChange();

					if(!playFTUXVo)
					{
						VOController.StopAllVoiceOvers();
						VOController.PlayVoiceOver(voiceOver, delay: 2f);
					}
				})
				.Append(m_CountdownSprite.transform.DOScale(1f, NUMBER_SCALE_UP_DURATION).SetEase(Ease.InOutElastic))
				.Join(DOTween.To(() => m_CountdownSprite.Alpha, x => m_CountdownSprite.Alpha = x, 1f, NUMBER_SCALE_UP_DURATION).SetEase(Ease.OutExpo))
				.Join(m_CountdownSprite.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), NUMBER_SCALE_UP_DURATION, RotateMode.Fast).SetEase(Ease.InOutExpo));

			// Go also drops 200 units below its resting height while growing. It then fades over
			// 0.2 s while sliding to local Y 0 over 0.8 s, so this last step lasts 1.6 s against 1
			// s for each number.
			if(i == COUNTDOWN_SPRITE_LIST.Count - 1)
			{
				m_CountdownSequence.Join(m_CountdownSprite.transform.DOLocalMoveY(m_CountdownSprite.transform.localPosition.y - COUNTDOWN_GO_TEXT_Y_ADJUST, NUMBER_SCALE_UP_DURATION))
				.Append(DOTween.To(() => m_CountdownSprite.Alpha, x => m_CountdownSprite.Alpha = x, 0f, NUMBER_FADE_OUT_DURATION))
				.Join(m_CountdownSprite.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), NUMBER_FADE_OUT_DURATION, RotateMode.Fast))
				.Join(m_CountdownSprite.transform.DOLocalMoveY(0f, NUMBER_SCALE_UP_DURATION));
			}
			else
			{
				m_CountdownSequence.Append(DOTween.To(() => m_CountdownSprite.Alpha, x => m_CountdownSprite.Alpha = x, 0f, NUMBER_FADE_OUT_DURATION).SetEase(Ease.OutExpo))
					.Join(m_CountdownSprite.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), NUMBER_FADE_OUT_DURATION, RotateMode.Fast).SetEase(Ease.InQuint));
			}
		}
	}

	/// <summary>
	/// Invoked by the countdown timer 3.3 s after the delay ends.
	/// </summary>
	protected void OnCountdownTimerDone()
	{
		if(m_OnCountdownDone != null)
		{
			m_OnCountdownDone.Invoke();
		}
	}

	// Fire every time countdown is change
	protected void OnCountdownChange()
	{
		// Called once per step, four times per countdown, to advance the race gate lights when a
		// gate exists.
		if(RaceUtilities.Instance.RaceGate != null)
		{
			RaceUtilities.Instance.RaceGate.TriggerNextLights();
		}
	}

	private void KillSequence()
	{
		if(m_CountdownSequence != null)
		{
			m_CountdownSequence.Kill();
		}
	}

	/// <summary>
	/// Puts the sprite into the pre-step pose: invisible, zero scale, turned 180 degrees, at the
	/// position Init recorded.
	/// </summary>
	private void ResetSprite()
	{
		m_CountdownSprite.transform.localScale = Vector3.zero;
		m_CountdownSprite.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
		m_CountdownSprite.transform.localPosition = m_InitialLocalPosition;

		m_CountdownSprite.Alpha = 0f;
	}
}
