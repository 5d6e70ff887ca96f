/*
 * Turns the tap, boost and event buttons into ePlayerInput values sent through m_OnPlayerInput,
 * and runs the boost cooldown that decides when boost presses count. StartBoostTimer clears
 * readiness and starts the cooldown; when it ends, readiness is set, m_OnBoostReady fires, and the
 * boost panel and button are shown. Pause and Resume act on race elements only in RACING state,
 * and they record which panels were visible so that only those return. Init must run first to
 * subscribe the button handlers and wire the timer; CleanUp removes them and drops both callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

//----------------------------------------
// CONTROLS FOR ALL INPUT COMING FROM A PLAYER
//----------------------------------------
public class PlayerControls : MonoBehaviour
{
	public Action<ePlayerInput> m_OnPlayerInput;
	public Action m_OnBoostReady;

	[SerializeField]
	protected UIButton m_TapButton;
	[SerializeField]
	protected UIButton m_BoostButton;
	[SerializeField]
	protected AlriLix m_BoostIconSprite;
	[SerializeField]
	protected UIButton m_EventButton;
	[SerializeField]
	protected TapPulseHint m_TapPulseHint;
	[SerializeField]
	protected EliteUIPanel m_TapButtonPanel;
	[SerializeField]
	protected EliteUIPanel m_BoostButtonPanel;
	[SerializeField]
	protected EliteUIPanel m_EventButtonPanel;
	[SerializeField]
	protected BoostSequenceManager m_BoostSequenceManager;
	[SerializeField]
	protected AccelerationButton m_GoButton;
	[SerializeField]
	protected List<Renderer> m_VisualRenderers;

	private Timer			m_CooldownBoostTimer = new Timer(0);
	private bool			m_IsBoostReady;
	private bool			m_WasTapPanelShownOnPause;
	private bool			m_WasEventPanelShownOnPause;
	private bool			m_IsInEvent;

	private bool			m_IsPaused;

	public enum ePlayerInput
	{
		TAP,
		BOOST,
		EVENT
	}

	protected const float MP_PANEL_SCALE = 0.8f;

	//----------------------------------------
	// PROPERTIES
	//----------------------------------------
	public TapPulseHint TapPulseHint
	{
		get
		{
			return m_TapPulseHint;
		}
	}

	public UIButton EventButton
	{
		get
		{
			return m_EventButton;
		}
	}

	public EliteUIPanel AccelerationButtonPanel 
	{
		get
		{
			return m_TapButtonPanel;
		}
	}

	public EliteUIPanel BoostButtonPanel
	{
		get
		{
			return m_BoostButtonPanel;
		}
	}

	public AccelerationButton GoButton
	{
		get
		{
			return m_GoButton;
		}
	}

	public BoostSequenceManager BoostSequenceManager
	{
		get
		{
			return m_BoostSequenceManager;
		}
	}
		
	public bool IsBoostReady
	{
		get
		{
			return m_IsBoostReady;
		}
	}

	/// <summary>
	/// A panel still animating in counts as shown.
	/// </summary>
	public bool IsEventPanelShownOrShowing
	{
		get
		{
			return m_EventButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWN ||
				   m_EventButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWING;
		}
	}

	//----------------------------------------
	// MONOBEHAVIOUR METHODS
	//----------------------------------------
	protected void OnDestroy()
	{
		CleanUp();
	}

	protected void Update()
	{
		m_CooldownBoostTimer.Update();
	}

	//----------------------------------------
	// PUBLIC METHODS
	//----------------------------------------
	// for references holders
	public void Init()
	{
		if(ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS)
		{
			// In two-player mode the tap panel is shrunk to 0.8 of its size.
			m_TapButtonPanel.transform.localScale = new Vector3(PlayerControls.MP_PANEL_SCALE, PlayerControls.MP_PANEL_SCALE, 1f);
		}

		// Removing each handler before adding it keeps repeated Init calls from subscribing twice.
		m_TapButton.ButtonFiredResponse		 -= OnTapButtonFired;
		m_TapButton.ButtonFiredResponse		 += OnTapButtonFired;

		// Boost reacts as soon as the button goes down, while tap and event wait for the fired
		// response.
		m_BoostButton.ButtonDownResponse 	 -= OnBoostButtonFired;
		m_BoostButton.ButtonDownResponse     += OnBoostButtonFired;

		m_EventButton.ButtonFiredResponse	 -= OnEventButtonFired;
		m_EventButton.ButtonFiredResponse 	 += OnEventButtonFired;

		// Unlike the countdown timers, this cooldown is set to handle the pause manager.
		m_CooldownBoostTimer.IsHandlingPauseManager = true;
		m_CooldownBoostTimer.m_OnDone = OnCooldownBoostTimerDone;

		m_TapPulseHint.Init(1f, 0.3f);

		// The boost panel starts hidden until the first cooldown ends.
		ToggleBoostPanel(false);
	}

	public void CleanUp()
	{
		m_TapButton.ButtonFiredResponse -= OnTapButtonFired;
		m_BoostButton.ButtonDownResponse -= OnBoostButtonFired;
		m_EventButton.ButtonFiredResponse -= OnEventButtonFired;
		m_OnPlayerInput = null;
		m_OnBoostReady = null;

		if(m_CooldownBoostTimer != null)
		{
			m_CooldownBoostTimer.Stop();
		}

		if (m_TapPulseHint != null)
		{
			m_TapPulseHint.CleanUp();
		}

		m_BoostSequenceManager.CleanUp();
	}

	public void Reset()
	{
		CancelTimers();

		// Zero-duration calls put the panels straight into their starting state: tap shown, boost
		// and event hidden.
		m_TapButtonPanel.Show(0f, false, true);
		m_BoostButtonPanel.Hide(0f, false, true);
		m_EventButtonPanel.Hide(0f, false, true);
		m_IsInEvent = false;

		m_TapPulseHint.Reset();
		m_BoostSequenceManager.Reset();

		if(m_GoButton != null)
		{
			m_GoButton.Reset();
		}
	}

	public void SetVisualEnabled(bool enabled)
	{
		m_TapButtonPanel.gameObject.SetActive(enabled);
		m_BoostButtonPanel.gameObject.SetActive(enabled);
		m_EventButtonPanel.gameObject.SetActive(enabled);
	}

	public void Pause()
	{
		// if we are in race and not already paused, pause race elements
		if(!m_IsPaused && GameSceneServices.Instance.RaceController.RaceContext.CurrentRaceState.StateId == eRaceStateId.RACING)
		{
			if(m_GoButton != null)
			{
				m_GoButton.Pause();
			}

			if(m_BoostSequenceManager != null)
			{
				m_BoostSequenceManager.Pause();
			}
			
			m_WasTapPanelShownOnPause = (m_TapButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWN ||
										m_TapButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWING);
			m_WasEventPanelShownOnPause = (m_EventButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWN ||
										   m_EventButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWING);

			m_TapButtonPanel.Hide(false, true);
			m_EventButtonPanel.Hide(false, true);
		}

		// Set in every case, so a second Pause does nothing until Resume clears the flag.
		m_IsPaused = true;
	}

	public void Resume()
	{
		// if we are in race and paused, resume race elements
		if(m_IsPaused && GameSceneServices.Instance.RaceController.RaceContext.CurrentRaceState.StateId == eRaceStateId.RACING)
		{
			if(m_GoButton != null)
			{
				m_GoButton.Resume();
			}

			if(m_BoostSequenceManager != null)
			{
				m_BoostSequenceManager.Resume();
			}

			if(m_WasTapPanelShownOnPause)
			{
				m_TapButtonPanel.Show(false, true);
			}

			if (m_WasEventPanelShownOnPause)
			{
				m_EventButtonPanel.Show(false, true);
			}
		}

		m_IsPaused = false;
	}

	public void StartBoostTimer(float timerDuration)
	{
		// Readiness is cleared only here; once the timer sets it, it stays true through boost
		// presses until the next call.
		m_IsBoostReady = false;
		m_CooldownBoostTimer.Start(timerDuration);
		m_BoostSequenceManager.BeginBoostCooldown(timerDuration);
	}

	public void StartBoostDrain(float timerDuration)
	{
		m_BoostSequenceManager.BeginBoostDrain(timerDuration);
	}

	public void CancelTimers()
	{
		m_CooldownBoostTimer.Stop();
	}

	public void SetBoostIcon(GameEnums.eBoostTypes boostType)
	{
		if(m_BoostIconSprite != null)
		{
			// Maps the boost type to a sprite name; the call is skipped when no icon sprite is
			// assigned.
			m_BoostIconSprite.SwitchSprite(GameConstants.BOOST_TYPE_ASSET_NAME[boostType]);
		}
	}

	public bool TryReduceBoostCooldown(float reduction)
	{
		// Returns true whenever a cooldown is running and boost is not ready, even when no time
		// was cut.
		if (!m_IsBoostReady && m_CooldownBoostTimer.IsStarted)
		{
			float minCooldown = 6f;
			float timeLeft = m_CooldownBoostTimer.TimeLeft;

			// The remaining time never drops below 6 s on this path. With a 3 s reduction, 10 s
			// left restarts at 7 s, 7 s left restarts at 6 s, and 5 s left is untouched.
			if (timeLeft > minCooldown)
			{
				float targetCooldown = Mathf.Max(timeLeft - reduction, minCooldown);
				m_CooldownBoostTimer.Stop();
				m_CooldownBoostTimer.Start(targetCooldown);

			}

			return true;
		}

		return false;
	}

	public void ToggleBoostPanel(bool visible)
	{
		if(visible)
		{
			m_BoostButtonPanel.Show(true, true);
		}
		else
		{
			m_BoostButtonPanel.Hide(false, true);
		}
	}

	public void ToggleEventPanel(bool visible)
	{
		// Only single-player shows the event panel; other modes just record the event state.
		if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			if (visible)
			{
				m_EventButtonPanel.Show(true, true);
			}
			else
			{
				m_EventButtonPanel.Hide(false, true);
			}
		}
		else
		{
			m_IsInEvent = visible;
		}
	}

	//----------------------------------------
	// EVENT HANDLING METHODS
	//----------------------------------------
	public void OnEventButtonFired()
	{
		TriggerPlayerAction(ePlayerInput.EVENT);
	}

	//----------------------------------------
	// PRIVATE METHODS
	//----------------------------------------
	protected void OnTapButtonFired()
	{
		TriggerPlayerAction(ePlayerInput.TAP);
	}

	protected void OnBoostButtonFired()
	{
		// Presses before the cooldown ends are ignored.
		if(m_IsBoostReady)
		{
			m_BoostSequenceManager.HideButton();
			TriggerPlayerAction(ePlayerInput.BOOST);
		}
	}

	protected void TriggerPlayerAction(ePlayerInput input)
	{
		if(m_OnPlayerInput != null)
		{
			m_OnPlayerInput.Invoke(input);
		}
	}

	protected void OnCooldownBoostTimerDone()
	{
		// Set before m_OnBoostReady is invoked, so a listener reading IsBoostReady already sees
		// true.
		m_IsBoostReady = true;

		if(m_OnBoostReady != null)
		{
			m_OnBoostReady.Invoke();
		}

		ToggleBoostPanel(true);

		// Show the boost flash and ready vfx
		m_BoostSequenceManager.ShowButton();	
	}
}
