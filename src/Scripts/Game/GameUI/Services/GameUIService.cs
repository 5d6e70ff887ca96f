/*
 * Runs the in-race HUD for one- and two-player races. It wires the end-race, pause and preview
 * buttons to the public actions that other code fills in. It assigns the shared left, right and
 * center widgets to the two PlayerRaceUI slots by game mode and preferred side, and it shows the
 * countdown, race meter, winner text, balloons and confetti. Init subscribes handlers once,
 * guarded by m_IsInit, but re-hides the widgets on every call; CleanUp unsubscribes them. Pause
 * and resume route the device back button through FlowManager and show a more-apps button after a
 * delay, while the more-apps open and close events gate the pause menu buttons and the touch
 * count.
 */
using TelraTia.Extensions;
using TelraTia.MoreApps;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUIService : GGTGameService
{
	#region Private Constants
	private const string MAP_SELECTION_BUTTON_NAME = "Map";
	private const string HOME_BUTTON_NAME = "Home";
	private const string SPECIAL_TEXT_SPRITE_WIN = "WINS_";

	/// <summary>
	/// The balloons rise by this many local units from wherever they are, at a linear rate over
	/// BALLOON_RISE_DURATION seconds. OnRestartButtonFired snaps them back to
	/// m_BalloonsStartingPosition.
	/// </summary>
	private const float BALLOON_RISE_DISTANCE = 3000f;
	private const float BALLOON_RISE_DURATION = 6f;
	#endregion

	#region Public Variables
	/// <summary>
	/// The end-race and pause buttons invoke these callbacks. When one is null, a tap does only the
	/// local work, such as hiding more-apps or resetting the balloons. CleanUp clears the
	/// character-select and quit actions but leaves m_OnRestartAction set.
	/// </summary>
	public Action m_OnRestartAction			= null;
	public Action m_OnCharacterSelectAction = null;
	public Action m_OnQuitOrMapSelectionAction = null;
	#endregion

	#region Protected Variables
	/// <summary>
	/// Guards the one-time subscriptions and widget Init calls, so a repeated Init re-hides the UI
	/// without adding duplicate handlers.
	/// </summary>
	protected bool m_IsInit							= false;
	/// <summary>
	/// ScaleButton receives these sequences and kills a non-null one before it builds a new pulse.
	/// </summary>
	protected Sequence m_RestartButtonFlashTweener	= null;
	protected Sequence m_QuitOrMapSelectButtonFlashTweener	= null;
	protected Sequence m_CharacterSelectButtonFlashTweener	= null;
	protected Sequence m_SwitchControlsTweener		= null;
	protected Tweener m_BalloonTweener				= null;

	/// <summary>
	/// Holds the caller's callback from ShowStartRaceUI. It runs once, after both acceleration
	/// panels finish showing, and is then cleared.
	/// </summary>
	protected Action m_OnStartRaceUIShown			= null;

	/// <summary>
	/// Bind each player to one set of the shared widgets. SetupRaceSinglePlayer or
	/// SetupRaceMultiplayer reassigns them for every race.
	/// </summary>
	protected PlayerRaceUI m_PlayerOneRaceUI		= new PlayerRaceUI();
	protected PlayerRaceUI m_PlayerTwoRaceUI		= new PlayerRaceUI();
	/// <summary>
	/// True while the more-apps overlay is open. The resume countdown checks it so the game does
	/// not unpause under the overlay.
	/// </summary>
	protected bool m_IsMoreAppsShowing				= false;

	/// <summary>
	/// Holds the pending one-second delay before the pause-menu more-apps button appears. Resume, a
	/// new pause and CleanUp each stop it and set it to null, so a stale show cannot fire.
	/// </summary>
	protected TelraTia.Extensions.StoppableCoroutine m_MoreAppsDelayShowCoroutine = null;
	/// <summary>
	/// Captured in Init so a restart can return the balloons after ShowWinnerText has moved them.
	/// </summary>
	protected Vector3 m_BalloonsStartingPosition	= Vector3.zero;
	#endregion

	#region Serialized Variables
	#region Player Specific UI
	[Header("Player Specific UI")]
	[SerializeField] protected PlayerControls m_LeftPlayerControls = null;
	[SerializeField] protected PlayerControls m_RightPlayerControls = null;

	[SerializeField] protected Tachometer m_CenterTachometer = null;
	[SerializeField] protected Tachometer m_LeftTachometer = null;
	[SerializeField] protected Tachometer m_RightTachometer = null;

	[SerializeField] protected BoostMeter m_SinglePlayerBoostMeter = null;
	[SerializeField] protected BoostMeter m_LeftPlayerBoostMeter = null;
	[SerializeField] protected BoostMeter m_RightPlayerBoostMeter = null;

	/// <summary>
	/// Parents for the single-player boost meter: the default anchor when the player is on the
	/// right, the side-switch anchor when the player is on the left.
	/// </summary>
	[SerializeField] protected Transform m_SinglePlayerBoostMeterDefaultAnchor = null;
	[SerializeField] protected Transform m_SinglePlayerBoostMeterSideSwitchAnchor = null;

	[SerializeField] protected UIButton m_EndRaceRestartButton = null;
	[SerializeField] protected UIButton m_EndRaceCharacterSelectButton = null;
	[SerializeField] protected UIButton m_EndRaceQuitOrMapSelectionButton = null;
	[SerializeField] protected AlriLix m_EndRaceQuitOrMapSelectionButtonSprite = null;
	[SerializeField] protected GameObject m_EndRaceButtonsTray = null;

	[SerializeField] protected UISpeedLinesVFX m_SinglePlayerSpeedLinesUI = null;
	[SerializeField] protected UISpeedLinesVFX m_LeftPlayerSpeedLinesUI = null;
	[SerializeField] protected UISpeedLinesVFX m_RightPlayerSpeedLinesUI = null;
	#endregion

	#region Pause UI
	[Header("Pause")]
	[SerializeField] protected Transform m_SinglePlayerPausePanelAnchor = null;
	[SerializeField] protected Transform m_SinglePlayerPausePanelSwitchAnchor = null;
	[SerializeField] protected Transform m_MultiplayerPausePanelAnchor = null;
	[SerializeField] protected Transform m_PauseButtonPanelContainer = null;
	[SerializeField] protected EliteUIPanel 	m_PauseButtonPanel 	= null;
	[SerializeField] protected UIButton 			m_PauseButton 				= null;
	[SerializeField] protected PauseMenuController  m_PauseMenuController 		= null;
	#endregion

	#region General UI
	[Header("General UI")]
	[SerializeField] protected RaceCountdown 			m_RaceCountdown 	= null;
	[SerializeField] protected RaceMeter 				m_RaceMeter 		= null;

	[Header("End Race UI")]
	[SerializeField] protected List<ParticleSystem> 	m_ConfettiParticles	= new List<ParticleSystem>();
	[SerializeField] protected GameObject 				m_WinnerUITextContainer = null;
	[SerializeField] protected AlriLix 				m_WinnerNameSprite = null;
	[SerializeField] protected AlriLix 				m_WinTextSprite = null;
	[SerializeField] protected WhiteScreenController 	m_WhiteScreenController = null;
	#endregion

	#region Preview Screen
	[SerializeField]
	[Header("Preview Screen")]
	protected EliteUIPanel 		m_RacePreviewSkipPanel		= null;
	[SerializeField] protected UIButton 		m_RacePreviewSkipButton 	= null;
	[SerializeField] protected Transform 		m_BalloonsParent 			= null;
	#endregion
	#region Video Recording Mode
	[Header("Video Recording Mode")]
	[SerializeField] protected UIButton 		m_CycleCamVideoRecordinButton 	= null;
	[SerializeField] protected UIButton 		m_AutopilotToggle 				= null;
	[SerializeField] protected UIButton			m_ToggleP2Visual				= null;
	#endregion
	#endregion

	#region Accessors
	public PlayerRaceUI PlayerOneRaceUI
	{
		get { return m_PlayerOneRaceUI; }
	}

	public PlayerRaceUI PlayerTwoRaceUI
	{
		get { return m_PlayerTwoRaceUI; }
	}

	public RaceMeter RaceMeter
	{
		get { return m_RaceMeter; }
	}

    public GameObject WinnerUITextContainer
    {
        get { return m_WinnerUITextContainer; }
    }

	public WhiteScreenController WhiteScreenController
	{
		get { return m_WhiteScreenController; }
	}

	public PauseMenuController PauseMenuController
	{
		get { return m_PauseMenuController; }
	}

	public EliteUIPanel SkipPanel
	{
		get { return m_RacePreviewSkipPanel; }
	}

	public UIButton SkipButton
	{
		get { return m_RacePreviewSkipButton; }
	}
	#endregion

	#region GGTGameService Methods
	public override void Init()
	{
		base.Init();


		// The null check runs first, so a missing ApplicationServices counts as not recording and
		// the three video-mode buttons are hidden.
		if (ApplicationServices.IsInstanceNull || !ApplicationServices.Instance.VideoRecordingMode)
		{
			m_CycleCamVideoRecordinButton.gameObject.SetActive(false);
			m_AutopilotToggle.gameObject.SetActive(false);
			m_ToggleP2Visual.gameObject.SetActive(false);
		}

		// Handlers are added only here, once. Each += has a matching -= in CleanUp.
		if (!m_IsInit)
		{
			m_IsInit = true;

			m_RaceCountdown.Init();
			m_RaceMeter.Init();
			m_LeftPlayerControls.Init();
			m_RightPlayerControls.Init();
			m_WhiteScreenController.Init();

			if (m_PauseButton != null)
			{
				m_PauseButton.ButtonFiredResponse += OnPauseButtonFired;
			}

			if (m_PauseMenuController != null)
			{
				m_PauseMenuController.Init();

				m_PauseMenuController.m_OnResumeAction += OnResumeButtonFired;
				m_PauseMenuController.m_OnRestartAction += OnRestartButtonFired;
				m_PauseMenuController.m_OnCharacterSelectAction += OnCharacterSelectionButtonFired;
				m_PauseMenuController.m_OnSwitchControlsAction += OnSwitchSinglePlayerControls;
			}

			if (m_EndRaceRestartButton != null)
			{
				m_EndRaceRestartButton.ButtonFiredResponse += OnRestartButtonFired;
			}

			if (m_EndRaceCharacterSelectButton != null)
			{
				m_EndRaceCharacterSelectButton.ButtonFiredResponse += OnCharacterSelectionButtonFired;
			}

			if (m_EndRaceQuitOrMapSelectionButton != null)
			{
				m_EndRaceQuitOrMapSelectionButton.ButtonFiredResponse += OnQuitOrMapSelectionButtonFired;
			}

			// The more-apps manager may not exist. Without it, no open or close events arrive and
			// m_IsMoreAppsShowing stays false.
			if (!MoreAppsManager.IsInstanceNull)
			{
				MoreAppsManager.Instance.OnMoreAppsFinished += OnMoreAppsClosed;
				MoreAppsManager.Instance.OnMoreAppsOpening += OnMoreAppsOpening;
			}
		}

		// Runs on every Init so a race never opens with tachometers, pause, skip or end-race UI
		// left over from the previous state.
		m_LeftTachometer.HideVisual();
		m_RightTachometer.HideVisual();
		m_CenterTachometer.HideVisual();

		SetPauseButtonPanel(false);
		SetRacePreviewSkipButtonPanel(false);
		SetEndRaceUIStatus(false);
		m_WinnerUITextContainer.SetActive(false);

		m_LeftPlayerBoostMeter.Init();
		m_RightPlayerBoostMeter.Init();
		m_SinglePlayerBoostMeter.Init();

		// Records the balloon rest position so OnRestartButtonFired can restore it.
		m_BalloonsStartingPosition = m_BalloonsParent.localPosition;

		// After each pause panel transition, OnPausePanelCallback points the back button at pause
		// if the panel was shown.
		m_PauseButtonPanel.OnCompleteCallback = OnPausePanelCallback;
	}

	public override void CleanUp()
	{
		base.CleanUp();

		m_RaceMeter.Cleanup();
		m_LeftPlayerControls.CleanUp();
		m_RightPlayerControls.CleanUp();

		m_OnCharacterSelectAction 	= null;
		m_OnQuitOrMapSelectionAction 		= null;
		m_OnStartRaceUIShown 		= null;

		m_RaceCountdown.CleanUp();

		if (m_EndRaceRestartButton != null)
		{
			m_EndRaceRestartButton.ButtonFiredResponse -= OnRestartButtonFired;
		}

		if (m_EndRaceCharacterSelectButton != null)
		{
			m_EndRaceCharacterSelectButton.ButtonFiredResponse -= OnCharacterSelectionButtonFired;
		}

		if (m_EndRaceQuitOrMapSelectionButton != null)
		{
			m_EndRaceQuitOrMapSelectionButton.ButtonFiredResponse -= OnQuitOrMapSelectionButtonFired;
		}

		if (m_PauseButton != null)
		{
			m_PauseButton.ButtonFiredResponse -= OnPauseButtonFired;
		}

		// Clears the back-button handler so it can no longer call into this service after cleanup.
		FlowManager.Instance.OnBackButtonPressed = null;

		if (m_PauseMenuController != null)
		{
			m_PauseMenuController.CleanUp();
		}

		// Stops a pending more-apps show so the coroutine cannot fire after cleanup.
		if(null != m_MoreAppsDelayShowCoroutine)
		{
			m_MoreAppsDelayShowCoroutine.Stop();
			m_MoreAppsDelayShowCoroutine = null;
		}

		if (!MoreAppsManager.IsInstanceNull)
		{
			MoreAppsManager.Instance.OnMoreAppsFinished -= OnMoreAppsClosed;
			MoreAppsManager.Instance.OnMoreAppsOpening -= OnMoreAppsOpening;
		}
	}

	/// <summary>
	/// Returns the UI to the hidden pre-race state between races and leaves subscriptions alone.
	/// Unlike Init, it also hides the pause menu and resets both player slots.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		m_RaceMeter.Reset();
		m_RaceCountdown.Reset();
		m_LeftTachometer.HideVisual();
		m_RightTachometer.HideVisual();
		m_CenterTachometer.HideVisual();
		SetPauseButtonPanel(false);
		SetRacePreviewSkipButtonPanel(false);
		SetEndRaceUIStatus(false);
		m_PauseMenuController.Hide();
		m_PlayerOneRaceUI.Reset();
		m_PlayerTwoRaceUI.Reset();
		m_WinnerUITextContainer.gameObject.SetActive(false);

	}

	/// <summary>
	/// Both player UIs freeze and their event buttons stop taking input in any race state. Only
	/// during RACING does the pause button give way to the pause menu and the more-apps button get
	/// scheduled.
	/// </summary>
	public override void OnPause()
	{
		base.OnPause();

		m_PlayerOneRaceUI.Pause();
		m_PlayerTwoRaceUI.Pause();

		m_LeftPlayerControls.EventButton.m_IsEnabled = false;
		m_RightPlayerControls.EventButton.m_IsEnabled = false;

		if (GameSceneServices.Instance.RaceController.RaceContext.CurrentRaceState.StateId == (string)(TypeSafeEnum)eRaceStateId.RACING)
		{

			SetPauseButtonPanel(false);
			SetPauseUIStatus(true);

			// Cancels any earlier pending show before starting a new one, so repeated pauses leave
			// at most one coroutine running.
			if(null != m_MoreAppsDelayShowCoroutine)
			{
				m_MoreAppsDelayShowCoroutine.Stop();
				m_MoreAppsDelayShowCoroutine = null;
			}

			m_MoreAppsDelayShowCoroutine = this.StartStoppableCoroutine(ShowMoreApps(), false);
		}
	}

	/// <summary>
	/// Waits one second, then asks the manager to show the pause-menu more-apps button at the given
	/// anchor prefab.
	/// </summary>
	protected IEnumerator ShowMoreApps()
	{
		yield return new WaitForSeconds(1f);

		MoreAppsManager.Instance.ShowMoreAppsButton(
			"PauseMenu",
			"Prefabs/MoreApps/PauseMenu_MoreAppsAnchor",
			null);
	}

	public override void OnResume()
	{
		base.OnResume();

		m_PlayerOneRaceUI.Resume();
		m_PlayerTwoRaceUI.Resume();

		// In RACING, SetPauseUIStatus(false) first points the back button at resume, and then it
		// is set to null. The pause panel shown here later points it at pause through
		// OnPausePanelCallback.
		if (GameSceneServices.Instance.RaceController.RaceContext.CurrentRaceState.StateId == (string)(TypeSafeEnum)eRaceStateId.RACING)
		{

			SetPauseButtonPanel(true);

			SetPauseUIStatus(false);

			if(null != m_MoreAppsDelayShowCoroutine)
			{
				m_MoreAppsDelayShowCoroutine.Stop();
				m_MoreAppsDelayShowCoroutine = null;
			}

			MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);

			FlowManager.Instance.OnBackButtonPressed = null;
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Sets widget visibility first with ShowRaceStartUI, then binds the player slots. Any mode
	/// other than SINGLE_PLAYER gets the multiplayer layout.
	/// </summary>
	public void SetupRaceUI()
	{
		ShowRaceStartUI();

		if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			SetupRaceSinglePlayer();
		}
		else
		{
			SetupRaceMultiplayer();
		}
	}

	/// <summary>
	/// Hides both acceleration panels instantly with a zero duration, then shows them animated.
	/// Each panel's completion calls OnStartRaceUIShown, which runs the caller's callback only
	/// after both panels are done.
	/// </summary>
	public void ShowStartRaceUI(Action onStartRaceUIShown = null)
	{
		m_PlayerOneRaceUI.PlayerControls.AccelerationButtonPanel.Hide(0f, false, true);
		m_PlayerTwoRaceUI.PlayerControls.AccelerationButtonPanel.Hide(0f, false, true);

		m_OnStartRaceUIShown = onStartRaceUIShown;

		m_PlayerOneRaceUI.PlayerControls.AccelerationButtonPanel.OnCompleteCallback = OnStartRaceUIShown;
		m_PlayerTwoRaceUI.PlayerControls.AccelerationButtonPanel.OnCompleteCallback = OnStartRaceUIShown;

		m_PlayerOneRaceUI.PlayerControls.AccelerationButtonPanel.Show(false, true);
		m_PlayerTwoRaceUI.PlayerControls.AccelerationButtonPanel.Show(false, true);
	}

	public void StartRaceCountdown(Action onCountdownDone = null)
	{
		// Starts the countdown with the caller's callback and starts the race meter's position
		// check at the same time.
		m_RaceCountdown.StartCountdown(onCountdownDone, 1.5f);
		m_RaceMeter.StartPositionCheck();
	}

	public void ShowRaceMeter()
	{
		m_RaceMeter.SetVisual(false, 1f);
	}

	/// <summary>
	/// Stops input timers and all three boost meters whatever the mode. It hides the boost and
	/// acceleration panels on both sides, hides the race meter, and removes the pause button, which
	/// also clears the back button.
	/// </summary>
	public void OnRaceEnd()
	{
		PlayerOneRaceUI.PlayerControls.CancelTimers();
		PlayerTwoRaceUI.PlayerControls.CancelTimers();

		m_LeftPlayerBoostMeter.StopMeter();
		m_RightPlayerBoostMeter.StopMeter();
		m_SinglePlayerBoostMeter.StopMeter();

		m_LeftPlayerControls.BoostButtonPanel.Hide(false, true);
		m_RightPlayerControls.BoostButtonPanel.Hide(false, true);

		m_LeftPlayerControls.AccelerationButtonPanel.Hide(false, true);
		m_RightPlayerControls.AccelerationButtonPanel.Hide(false, true);

		m_RaceMeter.SetVisual(false, 0f);
		SetPauseButtonPanel(false);
	}

	/// <summary>
	/// Init and Reset call this with false. That path skips the Winner lookup and only hides the
	/// buttons and tray.
	/// </summary>
	public void SetEndRaceUIStatus(bool isActive)
	{

		if (isActive)
		{
			//switch up the buttons if someone else won
			if (!GameSceneServices.Instance.RaceController.Winner.IsHuman)
			{
				m_EndRaceQuitOrMapSelectionButton.m_ButtonUpSpriteName = "Map_Up";
				m_EndRaceQuitOrMapSelectionButton.m_ButtonDownSpriteName = "Map_Press";
				// The sprite component is optional, but the button's up and down names are set
				// either way.
				if (m_EndRaceQuitOrMapSelectionButtonSprite != null)
				{
					m_EndRaceQuitOrMapSelectionButtonSprite.SwitchSprite("Map_Up");
				}
				FlashEndRaceRestartButton();
			}
			else
			{	
				if(ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS)
                {
					OnCharacterSelectionButtonFired();
				}
                else
                {
					m_EndRaceQuitOrMapSelectionButton.m_ButtonUpSpriteName = "Home_Up";
					m_EndRaceQuitOrMapSelectionButton.m_ButtonDownSpriteName = "Home_Press";
					if (m_EndRaceQuitOrMapSelectionButtonSprite != null)
					{
						m_EndRaceQuitOrMapSelectionButtonSprite.SwitchSprite("Home_Up");
					}
				}

				
			}

			// Set in every winner branch, so during the end-race screen the back button leads to
			// character select.
			FlowManager.Instance.OnBackButtonPressed = OnCharacterSelectionButtonFired;
		}

		m_EndRaceRestartButton.gameObject.SetActive(isActive);
		m_EndRaceCharacterSelectButton.gameObject.SetActive(isActive);
		m_EndRaceQuitOrMapSelectionButton.gameObject.SetActive(isActive);

		if(m_EndRaceButtonsTray != null)
		{
			m_EndRaceButtonsTray.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Hiding the panel also clears the back button. Showing it leaves the back button to
	/// OnPausePanelCallback, which runs once the show animation completes.
	/// </summary>
	public void SetPauseButtonPanel(bool isEnabled)
	{
		if (isEnabled)
		{
			m_PauseButtonPanel.Show(false, true);
		}
		else
		{
			m_PauseButtonPanel.Hide(false, true);

			FlowManager.Instance.OnBackButtonPressed = null;
		}

		m_PauseButton.SetEnabled(isEnabled);
		m_PauseButton.CancelButton();
	}

	/// <summary>
	/// Same pattern as the pause panel, but the back button is left unchanged.
	/// </summary>
	public void SetRacePreviewSkipButtonPanel(bool isEnabled)
	{
		if (isEnabled)
		{
			m_RacePreviewSkipPanel.Show(false, true);
		}
		else
		{
			m_RacePreviewSkipPanel.Hide(false, true);
		}

		m_RacePreviewSkipButton.SetEnabled(isEnabled);
	}
	#endregion

	#region Scale TWeens
	public void FlashEndRaceRestartButton()
	{
		ScaleButton(m_RestartButtonFlashTweener, m_EndRaceRestartButton);
	}

	public void FlashCharacterSelectButton()
	{
		ScaleButton(m_CharacterSelectButtonFlashTweener, m_EndRaceCharacterSelectButton);
	}

	public void FlashQuitOrMapSelectButton()
	{
		ScaleButton(m_QuitOrMapSelectButtonFlashTweener, m_EndRaceQuitOrMapSelectionButton);
	}

	/// <summary>
	/// The pause-menu buttons use the same ScaleButton pulse. OnPauseButtonFired runs all four of
	/// these on the first pause.
	/// </summary>
	public void ScalePauseRestartButton()
	{
		ScaleButton(m_RestartButtonFlashTweener, m_PauseMenuController.PauseRestartButtonSP);
	}

	public void ScalePauseCharacterSelectButton()
	{
		ScaleButton(m_CharacterSelectButtonFlashTweener, m_PauseMenuController.PauseCharacterSelectButtonSP);
	}

	public void ScalePauseResumeButton()
	{
		ScaleButton(m_QuitOrMapSelectButtonFlashTweener, m_PauseMenuController.PauseResumeButtonSP);
	}

	public void ScaleSwitchScreenButton()
	{
		ScaleButton(m_SwitchControlsTweener, m_PauseMenuController.PauseSwitchControlsButtonSP);
	}

	#endregion


	/// <summary>
	/// Does nothing unless the container and both sprites are assigned: no sound, balloons or
	/// confetti. For a language code "en", the atlas path is
	/// "SpriteAtlases/WinEvolveUpgradeAtlas_en/WinEvolveUpgradeAtlas_enData" and the sprite is
	/// "WINS_en".
	/// </summary>
	public void ShowWinnerText(GameEnums.eTrainIDs trainId)
	{
		if (m_WinnerUITextContainer != null && m_WinnerNameSprite != null && m_WinTextSprite != null)
		{
			string currentLang = LocalizationManager.Instance.Language;
			GenericFunctions.SetTrainNameImage(trainId, currentLang, m_WinnerNameSprite);

			string gameWordsAtlasFile = "SpriteAtlases/WinEvolveUpgradeAtlas_" + currentLang + "/WinEvolveUpgradeAtlas_" + LocalizationManager.Instance.Language + "Data";
			AlriLixAtlasData wordsAtlasData = Resources.Load<AlriLixAtlasData>(gameWordsAtlasFile);

			// If the atlas fails to load, the win text keeps its previous sprite, but the rest of
			// the celebration still plays.
			if (wordsAtlasData != null)
			{
				m_WinTextSprite.AtlasData = wordsAtlasData;
				m_WinTextSprite.SwitchSprite(SPECIAL_TEXT_SPRITE_WIN + currentLang);
			}


			m_WinnerUITextContainer.gameObject.SetActive(true);
			AudioManager.Instance.PlaySFX("GGT2_IG_EndOfRaceCelebration");
			// SetRelative(true) moves by +3000 rather than to Y=3000. For example, a start Y of
			// -500 ends at 2500 after 6 seconds. The tween is stored so a restart can kill it.
			m_BalloonTweener = m_BalloonsParent.DOLocalMoveY(BALLOON_RISE_DISTANCE, BALLOON_RISE_DURATION).SetEase(Ease.Linear).SetRelative(true);
			
			foreach (ParticleSystem ps in m_ConfettiParticles)
			{
				ps.Play();
			}
		}
	}

	/// <summary>
	/// Hides the winner text and the balloon parent, stops the confetti and clears particles
	/// already emitted, skipping null list entries. The balloon tween and position are left as they
	/// are.
	/// </summary>
	public void HideEndRaceUI()
	{
		if (m_WinnerUITextContainer != null)
		{
			m_WinnerUITextContainer.gameObject.SetActive(false);
		}

		if (m_BalloonsParent != null)
		{
			m_BalloonsParent.gameObject.SetActive(false);
		}

		foreach (ParticleSystem ps in m_ConfettiParticles)
		{
			if (ps != null)
			{
				ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			}
		}
	}


	#region Internal Methods
	/// <summary>
	/// With SwitchPlayerSideEnabled off, isRightSide is true. Player one then gets the right
	/// controls, the center tachometer, the single-player boost meter and speed lines. Player two
	/// gets the left controls and left boost meter, the right tachometer, and shares the
	/// single-player speed lines.
	/// </summary>
	protected void SetupRaceSinglePlayer()
	{
		SetupPausePanel();
		PlayerRaceUI.eRaceUISide lSinglePlayerSide	= GGTUserPreferences.SwitchPlayerSideEnabled ? PlayerRaceUI.eRaceUISide.LEFT : PlayerRaceUI.eRaceUISide.RIGHT;
		bool isRightSide							= lSinglePlayerSide == PlayerRaceUI.eRaceUISide.RIGHT;

		m_PlayerOneRaceUI.PlayerControls	= isRightSide ? m_RightPlayerControls : m_LeftPlayerControls;
		m_PlayerOneRaceUI.Tachometer		= m_CenterTachometer;
		m_PlayerOneRaceUI.RaceUISide		= isRightSide ? PlayerRaceUI.eRaceUISide.RIGHT : PlayerRaceUI.eRaceUISide.LEFT;
		m_PlayerOneRaceUI.BoostMeter		= m_SinglePlayerBoostMeter;
		m_PlayerOneRaceUI.SpeedLinesUI		= m_SinglePlayerSpeedLinesUI;

		m_PlayerTwoRaceUI.PlayerControls	= isRightSide ? m_LeftPlayerControls : m_RightPlayerControls;
		m_PlayerTwoRaceUI.Tachometer		= m_RightTachometer;
		m_PlayerTwoRaceUI.RaceUISide		= isRightSide ? PlayerRaceUI.eRaceUISide.LEFT : PlayerRaceUI.eRaceUISide.RIGHT;
		m_PlayerTwoRaceUI.BoostMeter		= isRightSide ? m_LeftPlayerBoostMeter : m_RightPlayerBoostMeter;
		m_PlayerTwoRaceUI.SpeedLinesUI		= m_SinglePlayerSpeedLinesUI;

		//Attach to correct side
		m_SinglePlayerBoostMeter.transform.parent 			= isRightSide ? m_SinglePlayerBoostMeterDefaultAnchor : m_SinglePlayerBoostMeterSideSwitchAnchor;
		// Setting parent keeps the world position, so zeroing the local position afterwards snaps
		// the meter onto its anchor.
		m_SinglePlayerBoostMeter.transform.localPosition 	= Vector3.zero;
	}

	/// <summary>
	/// After reparenting, local position, rotation and scale are reset so the container takes
	/// exactly the placement of the anchor for the current side preference.
	/// </summary>
	protected void SetupPausePanel()
	{
		m_PauseButtonPanelContainer.parent = GGTUserPreferences.SwitchPlayerSideEnabled ? m_SinglePlayerPausePanelSwitchAnchor : m_SinglePlayerPausePanelAnchor;
		m_PauseButtonPanelContainer.localPosition		= Vector3.zero;
		m_PauseButtonPanelContainer.localEulerAngles 	= Vector3.zero;
		m_PauseButtonPanelContainer.localScale			= Vector3.one;
	}

	/// <summary>
	/// A fixed mapping that ignores the side preference: player one uses every left widget and
	/// player two every right widget.
	/// </summary>
	protected void SetupRaceMultiplayer()
	{
		//Attach to correct side
		m_PauseButtonPanelContainer.parent 		= m_MultiplayerPausePanelAnchor;
		m_PauseButtonPanelContainer.localPosition		= Vector3.zero;
		m_PauseButtonPanelContainer.localEulerAngles 	= Vector3.zero;
		m_PauseButtonPanelContainer.localScale			= Vector3.one;

		m_PlayerOneRaceUI.PlayerControls		= m_LeftPlayerControls;
		m_PlayerOneRaceUI.Tachometer			= m_LeftTachometer;
		m_PlayerOneRaceUI.RaceUISide			= PlayerRaceUI.eRaceUISide.LEFT;
		m_PlayerOneRaceUI.BoostMeter			= m_LeftPlayerBoostMeter;
		m_PlayerOneRaceUI.SpeedLinesUI			= m_LeftPlayerSpeedLinesUI;

		m_PlayerTwoRaceUI.PlayerControls		= m_RightPlayerControls;
		m_PlayerTwoRaceUI.Tachometer			= m_RightTachometer;
		m_PlayerTwoRaceUI.RaceUISide			= PlayerRaceUI.eRaceUISide.RIGHT;
		m_PlayerTwoRaceUI.BoostMeter			= m_RightPlayerBoostMeter;
		m_PlayerTwoRaceUI.SpeedLinesUI			= m_RightPlayerSpeedLinesUI;
	}

	/// <summary>
	/// In single player, only the center tachometer is active and only the player's side controls
	/// are visible. In other modes, both side tachometers and both control sets are on. Each active
	/// tachometer starts with its visual hidden.
	/// </summary>
	protected void ShowRaceStartUI()
	{
		if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			PlayerRaceUI.eRaceUISide lSinglePlayerSide 	= GGTUserPreferences.SwitchPlayerSideEnabled ? PlayerRaceUI.eRaceUISide.LEFT : PlayerRaceUI.eRaceUISide.RIGHT;

			bool isRightSide = lSinglePlayerSide == PlayerRaceUI.eRaceUISide.RIGHT;

			m_CenterTachometer.SetVisualActive(true);
			m_CenterTachometer.HideVisual();
			m_LeftTachometer.SetVisualActive(false);
			m_RightTachometer.SetVisualActive(false);
			m_LeftPlayerControls.SetVisualEnabled(!isRightSide);
			m_RightPlayerControls.SetVisualEnabled(isRightSide);
		}
		else
		{
			m_CenterTachometer.SetVisualActive(false);
			m_LeftTachometer.SetVisualActive(true);
			m_LeftTachometer.HideVisual();
			m_RightTachometer.SetVisualActive(true);
			m_RightTachometer.HideVisual();
			m_LeftPlayerControls.SetVisualEnabled(true);
			m_RightPlayerControls.SetVisualEnabled(true);
		}
	}

	/// <summary>
	/// Clears the firing panel's callback so each panel reports only once. The stored action runs
	/// when each player's acceleration panel is either inactive in the hierarchy or SHOWN, so the
	/// second panel to finish triggers it and a hidden single-player side does not block it.
	/// Nulling the action stops a repeat.
	/// </summary>
	protected void OnStartRaceUIShown(bool isHidden, EliteUIPanel panel)
	{
		panel.OnCompleteCallback = null;

		if (m_PlayerOneRaceUI.PlayerControls.AccelerationButtonPanel.gameObject.activeInHierarchy == false ||
			m_PlayerOneRaceUI.PlayerControls.AccelerationButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWN)
		{
			if (m_PlayerTwoRaceUI.PlayerControls.AccelerationButtonPanel.gameObject.activeInHierarchy == false ||
				m_PlayerTwoRaceUI.PlayerControls.AccelerationButtonPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWN)
			{
				if (m_OnStartRaceUIShown != null)
				{
					m_OnStartRaceUIShown();
					m_OnStartRaceUIShown = null;
				}
			}
		}
	}

	/// <summary>
	/// Opening the menu sends the back button to character select; closing it sends the back button
	/// to resume. The race meter's SetVisual arguments flip with the menu.
	/// </summary>
	protected void SetPauseUIStatus(bool isActive)
	{
		if (isActive)
		{
			m_PauseMenuController.Show();

			FlowManager.Instance.OnBackButtonPressed = OnCharacterSelectionButtonFired;
			this.RaceMeter.SetVisual(true, 0f);
		}
		else
		{
			m_PauseMenuController.Hide();

			FlowManager.Instance.OnBackButtonPressed = OnResumeButtonFired;
			this.RaceMeter.SetVisual(false, 1f);
		}
	}

	/// <summary>
	/// Kill(false) stops the balloon rise without jumping to its end, and the parent then snaps
	/// back to the position recorded in Init.
	/// </summary>
	protected void OnRestartButtonFired()
	{
		MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);

		if (m_OnRestartAction != null)
		{
			m_OnRestartAction();
		}

		m_BalloonTweener.Kill(false);
		m_BalloonsParent.localPosition = m_BalloonsStartingPosition;
	}

	/// <summary>
	/// Detaches itself from the end-race character-select button before invoking the action, so
	/// further taps on that button do nothing, and clears the back button. This handler is also
	/// reached from the pause menu, the back button, and SetEndRaceUIStatus for a human winner in
	/// two-player mode.
	/// </summary>
	protected void OnCharacterSelectionButtonFired()
	{
		MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);

		m_EndRaceCharacterSelectButton.ButtonFiredResponse -= OnCharacterSelectionButtonFired;

		FlowManager.Instance.OnBackButtonPressed = null;

		if (m_OnCharacterSelectAction != null)
		{
			m_OnCharacterSelectAction();
		}
	}

	/// <summary>
	/// Unsubscribes before invoking, so the quit or map action runs at most once per subscription.
	/// </summary>
	protected void OnQuitOrMapSelectionButtonFired()
	{
		m_EndRaceQuitOrMapSelectionButton.ButtonFiredResponse -= OnQuitOrMapSelectionButtonFired;
		if (m_OnQuitOrMapSelectionAction != null)
		{
			m_OnQuitOrMapSelectionAction();
		}
	}

	/// <summary>
	/// Telemetry sends the mode name with player one's train, or with both trains joined by a comma
	/// in TWO_PLAYERS; other modes send nothing. On the first pause ever, a voice-over plays, the
	/// flag is saved, and four pause buttons pulse.
	/// </summary>
	protected void OnPauseButtonFired()
	{
		PauseManager.Instance.Pause();
		GameSceneServices.Instance.OnPause();

		GenericFunctions.GGTTelemetryData telemetryDataObj = GenericFunctions.GetGenericTelemetryData();

		if(telemetryDataObj.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
			Telemetry.Race_PauseTapped(telemetryDataObj.GameMode.ToString(), telemetryDataObj.TrainPlayer1);
		}

		if(telemetryDataObj.GameMode == GameEnums.eGameModes.TWO_PLAYERS)
        {
			Telemetry.Race_PauseTapped(telemetryDataObj.GameMode.ToString(), telemetryDataObj.TrainPlayer1 + "," + telemetryDataObj.TrainPlayer2);
		}

		if(!FTUXUtilities.PlayedPauseMenuFTUX)
        {
			VOController.PlayVoiceOver("FTUX_PAUSE_MENU");
			FTUXUtilities.PlayedPauseMenuFTUX = true;

			ScalePauseCharacterSelectButton();
			ScalePauseRestartButton();
			ScalePauseResumeButton();
			ScaleSwitchScreenButton();
		}
	}

	/// <summary>
	/// Only in single player. Swaps the world position and local scale of the two control sets,
	/// flips the side preference, re-anchors the pause panel and refreshes the race meter. The
	/// PlayerRaceUI slots are not rebound; the same controls object moves to the other side.
	/// </summary>
	protected void OnSwitchSinglePlayerControls()
	{
		if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			Vector3 lastLeftPosition 	= m_LeftPlayerControls.transform.position;
			Vector3 lastLeftScale 		= m_LeftPlayerControls.transform.localScale;

			m_LeftPlayerControls.transform.position		= m_RightPlayerControls.transform.position;
			m_LeftPlayerControls.transform.localScale	= m_RightPlayerControls.transform.localScale;

			m_RightPlayerControls.transform.position 	= lastLeftPosition;
			m_RightPlayerControls.transform.localScale 	= lastLeftScale;

			GGTUserPreferences.SwitchPlayerSideEnabled = !GGTUserPreferences.SwitchPlayerSideEnabled;
			SetupPausePanel();
			m_RaceMeter.RefreshPosition();
		}
	}

	/// <summary>
	/// Cancels and hides more-apps, closes the menu, then runs a countdown. When it ends, the game
	/// unpauses and the event buttons come back on only if the overlay is not open; the countdown
	/// is reset either way. If the overlay opens during the countdown, the game stays paused.
	/// </summary>
	protected void OnResumeButtonFired()
	{
		if(null != m_MoreAppsDelayShowCoroutine)
		{
			m_MoreAppsDelayShowCoroutine.Stop();
			m_MoreAppsDelayShowCoroutine = null;
		}

		MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);

		SetPauseUIStatus(false);
		m_RaceCountdown.StartCountdown(delegate () {
			if (!m_IsMoreAppsShowing)
			{
				PauseManager.Instance.Resume();
				GameSceneServices.Instance.OnResume();
				m_LeftPlayerControls.EventButton.m_IsEnabled = true;
				m_RightPlayerControls.EventButton.m_IsEnabled = true;
			}
			m_RaceCountdown.Reset();
		}, 0f);
	}
	#endregion

	#region Timer Callbacks
	/// <summary>
	/// Pulses a button to 110% of its scale over 0.5 s with OutQuart, then to 95% with InQuart,
	/// three times, then eases back to the original scale in 0.25 s. For example, a scale of 1 goes
	/// 1.1, 0.95 three times over 3 s, then returns to 1. The base scale is read when the method is
	/// called.
	/// </summary>
	protected void ScaleButton(Sequence tweener, UIButton button)
	{
		if (tweener != null)
		{
			tweener.Kill();
		}

		tweener = DOTween.Sequence();

		Vector3 defaultScale = button.transform.localScale;
		Vector3 upScale = button.transform.localScale * 1.1f;
		Vector3 downScale = button.transform.localScale * .95f;

		tweener.Append(button.transform.DOScale(upScale, .5f).SetEase(Ease.OutQuart)).Append(button.transform.DOScale(downScale, .5f).SetEase(Ease.InQuart))
				.SetLoops(3, LoopType.Restart).OnComplete(delegate () {
					button.transform.DOScale(defaultScale, .25f);
				});
	}
	#endregion

	/// <summary>
	/// Re-enables the pause menu buttons and allows up to five touches again. OnMoreAppsOpening had
	/// limited input to one touch and disabled the buttons.
	/// </summary>
	protected void OnMoreAppsClosed()
	{
		m_IsMoreAppsShowing = false;
		m_PauseMenuController.SetButtonsEnabled(true);

		TouchManager.Instance.MaxTouchesCount = 5;
	}

	protected void OnMoreAppsOpening()
	{
		m_IsMoreAppsShowing = true;
		m_PauseMenuController.SetButtonsEnabled(false);
		TouchManager.Instance.MaxTouchesCount = 1;
	}

	/// <summary>
	/// Runs after every pause panel transition. After a show, the back button pauses. After a hide
	/// it does nothing, because SetPauseButtonPanel(false) has already cleared the back button.
	/// </summary>
	private void OnPausePanelCallback(bool isHidden, EliteUIPanel panel)
	{
		if(!isHidden)
		{
			FlowManager.Instance.OnBackButtonPressed = OnPauseButtonFired;
		}
	}
}
