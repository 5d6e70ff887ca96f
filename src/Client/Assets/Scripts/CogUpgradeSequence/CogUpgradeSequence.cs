/*
 * Runs a single-cog stat upgrade for a character card. The player drags or taps one cog onto
 * starting speed, acceleration or boost, confirms, and watches a payoff animation; the screen then
 * reports whether the character's evolution changed. Init must run before StartSequence: it wires
 * the DraggableCog and button events, copies the ghost cog material, positions the three stat
 * panels and stores the completion callback. m_StatCogWasPlaceIn is the shared state. NONE means
 * the cog is free, and any other value names the stat that was raised, which can be undone by
 * pressing it again. Proceed saves rewards and hides the panel, which chains through OnPanelHidden
 * and OnCardTweenedToCenter to a timer that invokes the completion callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class CogUpgradeSequence : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////////////////
	// CONSTANTS
	//////////////////////////////////////////////////////////////////////////////////////
	
	private const string LOCALIZATION_STARTING_SPEED_UP = "TXT_STARTING_SPEED_UP";
	private const string LOCALIZATION_BOOST_UP = "TXT_BOOST_UP";
	private const string LOCALIZATION_ACCELERATION_UP = "TXT_ACCELERATION_UP";

	/// <summary>
	/// Sprite name prefixes. SetSpecialStatusTextSprite appends the current language code to the
	/// prefix before switching sprites.
	/// </summary>
	private const string SPECIAL_TEXT_SPRITE_UPGRADE = "UPGRADED_ _";
	private const string SPECIAL_TEXT_SPRITE_EVOLVED = "EVOLVED__";

	/// <summary>
	/// Durations are in seconds. The ending duration is the wait between the card reaching the
	/// centre and the completion callback. The hint timer is the idle time before the cog hint
	/// plays.
	/// </summary>
	private const float ENTRANCE_DURATION = 1.0f;
	private const float ENDING_SEQUENCE_DURATION = 6.5f;
	private const float HINT_TIMER_DURATION = 8.0f;
	private const float HINT_MOVE_DURATION = 1.0f;
	private const float HINT_SCALE_DURATION = 1.0f;
	private const float HINT_WAIT_DURATION = 1.0f;
	private const float TRAIN_UPGRADED_DURATION = 1.0f;
	private const float BOOST_PANEL_FADE_DURATION = 0.5f;

	/// <summary>
	/// Thresholds for ResizeSpecialTexts. At zero, any gap between a text's edge and its bound's
	/// edge is closed.
	/// </summary>
	private const float SPECIAL_NAME_CLOSENESS_TOLERANCE = 0.0f;
	private const float SPECIAL_STATUS_CLOSENESS_TOLERANCE = 0.0f;

	//////////////////////////////////////////////////////////////////////////////////////
	// VARIABLES
	//////////////////////////////////////////////////////////////////////////////////////
	
	[SerializeField] protected DraggableCog m_DraggableCog = null;
	/// <summary>
	/// Faded in and out during the hint by changing the alpha of its tint colour. Init replaces its
	/// material with a per-instance copy.
	/// </summary>
	[SerializeField] protected Renderer m_GhostCogRenderer = null;
	[SerializeField] protected CogUpgradePanel m_CogUpgradePanel = null;
	[SerializeField] protected TapPulseHint m_TapPulseHint = null;

	[Header("Buttons")]
	[SerializeField] protected UIButton m_StartingSpeedButton= null;
	[SerializeField] protected UIButton m_AccelerationButton = null;
	[SerializeField] protected UIButton m_BoostButton = null;
	[SerializeField] protected UIButton m_ProceedButton = null;
	
	[Header("Colliders")]
	[SerializeField] protected Collider m_StartingSpeedBoxCollider = null;
	[SerializeField] protected Collider m_AccelerationBoxCollider = null;
	[SerializeField] protected Collider m_BoostBoxCollider = null;
	
	[Header("Anchors")]
	[SerializeField] protected Transform m_ArrowsAnchor = null;
	[SerializeField] protected Transform m_PanelVisibleAnchor = null;
	[SerializeField] protected Transform m_PanelHiddenAnchor = null;
	[SerializeField] protected Transform m_CardCenterOfScreenAnchor = null;
	[SerializeField] protected Transform m_BoostPanelShowAnchor = null;
	[SerializeField] protected Transform m_GoPanelShowAnchor = null;
	[SerializeField] protected Transform m_TachometerPanelShowAnchor = null;
	/// <summary>
	/// StartSequence parents the draggable cog here. Later resets use local zero relative to this
	/// parent.
	/// </summary>
	[SerializeField] protected Transform m_DraggableCogStartAnchor = null;

	[Header("OtherPanels")]
	[SerializeField] protected BoostButtonPanel m_BoostButtonPanel = null;
	[SerializeField] protected GoButtonPanel m_GoButtonPanel = null;
	[SerializeField] protected TachometerUpgradePanel m_TachometerUpgradePanel = null;

	[Header("Audio")]
	[SerializeField] protected AudioClip m_CogPlacedOnStatSFX = null;
	[SerializeField] protected AudioClip m_MoveCardForUpgradeSFX = null;
	[SerializeField] protected AudioClip m_CardEvolutionSFX = null;

	[SerializeField]
	[Header("Special Text")]
	private Transform m_TrainUpgradedStartAnchor = null;
	[SerializeField] private Transform m_TrainUpgradedEndAnchor = null;
	[SerializeField] protected GameObject m_SpecialUITextContainer = null;
	[SerializeField] protected AlriLix m_TrainSpecialNameSprite = null;
	[SerializeField] protected MeshRenderer m_TrainSpecialNameSpriteMeshRenderer = null;
	[SerializeField] protected AlriLix m_TrainSpecialStatusTextSprite = null;
	[SerializeField] protected MeshRenderer m_TrainSpecialStatusTextSpriteMeshRenderer = null;
	[SerializeField] private ParticleSystem m_TrainUpgradedSparkles = null;
	[SerializeField] private ParticleSystem m_TrainUpgradedSparks = null;
	/// <summary>
	/// Only the bounds of these two colliders are read. They limit the width and edge alignment of
	/// the banner texts.
	/// </summary>
	[SerializeField] protected BoxCollider m_SpecialNameBoundCollider = null;
	[SerializeField] protected BoxCollider m_SpecialStatusBoundCollider = null;

	[Header("Audio")]
	[SerializeField] private AudioClip m_UpgradeSFX = null;
	
	[SerializeField] 
	[Space]
	protected Transform m_Hint;
	[SerializeField] protected EliteUIPanel m_UIPanel;
	[SerializeField] protected ParticleSystem m_PlacedCogParticleSystem;
	[SerializeField] protected LocalizedText m_UpgradedText;
	[SerializeField] protected LocalizedText m_UpgradedTextShadow;
	[SerializeField] protected LocalizedText m_UpgradedTextShadow2;

	/// <summary>
	/// The card being upgraded. Set in Init and read by the save, telemetry and animation steps.
	/// </summary>
	protected CharacterCard m_Card;
	protected List<Renderer> m_HighlightedCogRenderers = new List<Renderer>();
	protected CharacterCard.eCharacterStat m_PreviouslyHoveringStat;
	/// <summary>
	/// The stat currently holding the cog, or NONE while the cog is free. Every input handler
	/// checks this first.
	/// </summary>
	protected CharacterCard.eCharacterStat m_StatCogWasPlaceIn;
	/// <summary>
	/// Evolution at Init time. OnCardTweenedToCenter compares it with the saved data to decide
	/// whether the character evolved.
	/// </summary>
	protected CharacterCard.eCharacterEvolution m_InitialEvolution;
	protected Tweener m_CardTweener;
	protected Tweener m_CardWiggleTweener;
	/// <summary>
	/// These timers are plain objects and advance only when Update ticks them. Their m_OnDone
	/// callbacks therefore run inside Update.
	/// </summary>
	protected Timer m_EndingSequenceTimer = new Timer(ENDING_SEQUENCE_DURATION);
	protected Timer m_HintTimer = new Timer(HINT_TIMER_DURATION);
	protected Tweener m_HintMoveTweener;
	protected Tweener m_HintScaleTweener;
	/// <summary>
	/// Reused for two pauses in one hint cycle: before the move (m_OnDone = HintDoMove) and after
	/// it (m_OnDone = OnHintMoveDone).
	/// </summary>
	protected Timer m_HintWaitTimer = new Timer(HINT_WAIT_DURATION);
	protected Tweener m_TrainUpgradedTweener = null;
	protected System.Action<bool> m_OnCompleteAction;
	/// <summary>
	/// World-space target for the hint move, computed in PlayCogHint.
	/// </summary>
	protected Vector3 m_EmptyStatPos;
	protected Vector3 m_HintInitialOffset;
	protected Vector3 m_HintInitialScale;
	/// <summary>
	/// Transform returned by IncreaseStat. The placed cog and its particle effect are moved to its
	/// position.
	/// </summary>
	protected Transform m_IncreasedStat;
	/// <summary>
	/// Set once a cog has been placed. Nothing in this class clears it, so later hint timer
	/// expiries show nothing even if the cog is removed again.
	/// </summary>
	protected bool m_HintDisabled = false;

	/// <summary>
	/// Guards the one-time name image and atlas load in SetSpecialStatusTextSprite.
	/// </summary>
	private bool m_SpecialStatusTextInitialized = false;

	protected Material m_GhostCogMaterial;
	protected Color m_GhostCogColor;

	/// <summary>
	/// The end anchor's authored position, saved before the anchor is moved to the start, so the
	/// tween can return to it.
	/// </summary>
	protected Vector3 m_CachedTrainUpgradedEndPos;

	//////////////////////////////////////////////////////////////////////////////////////
	// UNITY
	//////////////////////////////////////////////////////////////////////////////////////
	
	void OnDestroy()
	{
		// Every subscription made in Init is removed here, so the cog and buttons no longer call
		// into a destroyed component.
		if (m_DraggableCog != null)
		{
			m_DraggableCog.OnCogPressed -= OnCogDragBegin;
			m_DraggableCog.OnCogReleased -= OnCogReleased;
			m_DraggableCog.OnCogMoveBegan -= OnCogMoveBegan;
			m_DraggableCog.OnCogTapped -= OnCogTapped;
		}

		if (m_StartingSpeedButton != null)
		{
			m_StartingSpeedButton.ButtonFiredResponse -= OnStartingSpeedButtonPressed;
		}

		if (m_AccelerationButton != null)
		{
			m_AccelerationButton.ButtonFiredResponse -= OnAccelerationPressed;
		}

		if (m_BoostButton != null)
		{
			m_BoostButton.ButtonFiredResponse -= OnBoostPressed;
		}

		if (m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse -= OnProceedPressed;
		}

		m_Card = null;

		// Unsubscribed without a null check, unlike the other references.
		m_UIPanel.OnCompleteCallback -= OnPanelHidden;

		if (m_CardTweener != null)
		{
			m_CardTweener.Kill();
			m_CardTweener = null;
		}

		if (m_HintMoveTweener != null)
		{
			m_HintMoveTweener.Kill();
			m_HintMoveTweener = null;
		}

		if (m_HintScaleTweener != null)
		{
			m_HintScaleTweener.Kill();
			m_HintScaleTweener = null;
		}

		m_OnCompleteAction = null;

		if (m_EndingSequenceTimer != null)
		{
			m_EndingSequenceTimer.Stop();
			m_EndingSequenceTimer = null;
		}

		m_HintTimer.m_OnDone = null;

		if (m_HintTimer != null)
		{
			m_HintTimer.Stop();
			m_HintTimer = null;
		}

		if (m_HintWaitTimer != null)
		{
			m_HintWaitTimer.Stop();
			m_HintWaitTimer = null;
		}

		// The material was created with new in Init, so this component owns it and must destroy it
		// explicitly.
		if (m_GhostCogMaterial != null)
		{
			Destroy(m_GhostCogMaterial);
			m_GhostCogMaterial = null;
		}
	}

	//--------------------------------------
	
	private void Update()
	{
		// Ticks the three timers each frame. Hint steps and the ending callback fire from these
		// calls.
		m_EndingSequenceTimer.Update();
		m_HintTimer.Update();
		m_HintWaitTimer.Update();
	}

	//--------------------------------------
	
	private void OnApplicationFocus(bool hasFocus)
	{
		// Losing focus while no cog is placed snaps the cog back to its start, restarts the idle
		// hint countdown and cancels every active touch. A placed cog is left as it is.
		if (!hasFocus && m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.NONE)
		{
			m_DraggableCog.transform.localPosition = Vector3.zero;
			m_HintTimer.Start();

			SingletonComponent<TouchManager>.Instance.CancelAllTouches();
		}
	}

	//----------------------------------------------------------------------------------
	// PUBLIC FUNCTIONS
	//----------------------------------------------------------------------------------

	public void Init(CharacterCard card, Action<bool> action)
	{
		m_Card = card;

		// Prepares the upgrade panel for this character before any stat is increased or decreased.
		m_CogUpgradePanel.Initalize(card.ID, false);

		// When the idle countdown finishes, the hint plays.
		m_HintTimer.m_OnDone = PlayCogHint;
		m_HintTimer.IsHandlingPauseManager = true;
		m_HintWaitTimer.IsHandlingPauseManager = true;
		m_EndingSequenceTimer.IsHandlingPauseManager = true;
		
		// Captures the hint's authored offset and scale. PlayCogHint scales the hint from zero and
		// moves it, so it needs these values to restore it each cycle.
		m_HintInitialOffset = m_Hint.transform.localPosition;
		m_HintInitialScale = m_Hint.transform.localScale;
		m_Hint.gameObject.SetActive(false);

		m_SpecialUITextContainer.gameObject.SetActive(false);

		// Copies the material so that alpha changes during the hint affect only this renderer and
		// not the shared asset.
		m_GhostCogMaterial = new Material(m_GhostCogRenderer.sharedMaterial);
		m_GhostCogRenderer.sharedMaterial = m_GhostCogMaterial;

		// The RGB values are kept from here. Only the alpha is rewritten later: 1 when the hint
		// appears, following the hint scale while it shrinks, and 0 at the end.
		m_GhostCogColor = m_GhostCogMaterial.GetColor("_TintColor");

		m_TapPulseHint.Init(2f, 0.3f);

		// Hides the proceed button until a stat is chosen.
		ShowCheckmarkButton(false);

		if (m_DraggableCog != null)
		{
			m_DraggableCog.OnCogReleased += OnCogReleased;
			m_DraggableCog.OnCogPressed += OnCogDragBegin;
			m_DraggableCog.OnCogMoveBegan += OnCogMoveBegan;
			m_DraggableCog.OnCogTapped += OnCogTapped;
		}
		
		if (m_StartingSpeedButton != null)
		{
			m_StartingSpeedButton.ButtonFiredResponse += OnStartingSpeedButtonPressed;
		}

		if (m_AccelerationButton != null)
		{
			m_AccelerationButton.ButtonFiredResponse += OnAccelerationPressed;
		}

		if (m_BoostButton != null)
		{
			m_BoostButton.ButtonFiredResponse += OnBoostPressed;
		}

		if (m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse += OnProceedPressed;
		}

		// The cog stays invisible until StartSequence.
		m_DraggableCog.VisualContainer.gameObject.SetActive(false);

		m_UIPanel.OnCompleteCallback += OnPanelHidden;
		// Added with +=. EndSequence invokes this with the evolution result.
		m_OnCompleteAction += action;

		m_InitialEvolution = m_Card.CurrentEvolution;

		// All three stat panels are placed at their show anchors. OnPanelHidden fades in only the
		// panel for the upgraded stat.
		m_GoButtonPanel.transform.position = m_GoPanelShowAnchor.position;
		m_BoostButtonPanel.transform.position = m_BoostPanelShowAnchor.position;
		m_TachometerUpgradePanel.transform.position = m_TachometerPanelShowAnchor.position;

		// The panels are initialised with stat values read now, before any cog is placed.
		m_BoostButtonPanel.Init(ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(card.ID));
		m_GoButtonPanel.Init(ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(card.ID).CurrentAccelerationStat);
		m_TachometerUpgradePanel.InitializeMeter(ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(card.ID).CurrentStartingSpeedStat);

		m_UpgradedText.gameObject.SetActive(false);
	}
	
	//--------------------------------------
	
	public void StartSequence()
	{
		// Resets the cog under its start anchor with unit scale. Init must already have run, since
		// the cog's events are subscribed there.
		m_DraggableCog.transform.parent = m_DraggableCogStartAnchor;
		m_DraggableCog.transform.localPosition = Vector3.one;
		m_DraggableCog.transform.localScale = Vector3.one;

		m_DraggableCog.VisualContainer.gameObject.SetActive(true);

		m_Hint.gameObject.SetActive(false);
		// Starts the idle countdown. If the player does nothing for HINT_TIMER_DURATION,
		// PlayCogHint runs.
		m_HintTimer.Start();

		m_DraggableCog.Init();

		// Shows the upgrade panel. Its later hide is what OnPanelHidden reacts to.
		m_UIPanel.Show(false, true);
	}

	protected void OnCogTapped(DraggableCog cog)
	{
		// Tapping the cog while it sits on a stat behaves like pressing that stat again, which
		// takes the cog back off through OnStatPressed.
		if (m_StatCogWasPlaceIn != CharacterCard.eCharacterStat.NONE)
		{
			OnStatPressed(m_StatCogWasPlaceIn);
		}
	}

	protected void OnCogDragBegin(DraggableCog cog)
	{
	}

	//--------------------------------------
	
	protected void OnCogMoveBegan(DraggableCog cog)
	{
		// Starting to drag a placed cog first undoes the placement, so the old stat is decreased
		// before the cog can be dropped elsewhere.
		if (m_StatCogWasPlaceIn != CharacterCard.eCharacterStat.NONE)
		{
			OnStatPressed(m_StatCogWasPlaceIn);
		}

		// The white pulse stays on during the drag. OnCogReleased turns it off again.
		m_CogUpgradePanel.ActivateCogWhitePulse(true);

		StopHint();
	}

	//--------------------------------------
	
	protected void OnCogReleased(DraggableCog cog)
	{
		// A release while a stat already holds the cog is ignored.
		if (m_StatCogWasPlaceIn != CharacterCard.eCharacterStat.NONE)
		{
			return;
		}

		CharacterCard.eCharacterStat stat = GetDroppedOnStat();

		m_CogUpgradePanel.ActivateCogWhitePulse(false);
		
		// Dropped outside every stat box: the cog returns to its start position and the idle
		// countdown restarts.
		if (stat == CharacterCard.eCharacterStat.NONE)
		{
			m_DraggableCog.transform.localPosition = Vector3.zero;
			m_HintTimer.Start();
			return;
		}
		
		// Check if the stat is maxed out
		if (IsStatMaxedOut(stat))
		{
			m_StatCogWasPlaceIn = CharacterCard.eCharacterStat.NONE;
			m_DraggableCog.transform.localPosition = Vector3.zero;
			m_HintTimer.Start();
			return;
		}

		PlayStatVO(stat);

		if (m_CogPlacedOnStatSFX != null)
		{
			AudioManager.Instance.PlaySFX(m_CogPlacedOnStatSFX);
		}

		// IncreaseStat raises the stat on the panel and returns the socket transform. The cog is
		// then hidden and parked at that socket.
		m_IncreasedStat = m_CogUpgradePanel.IncreaseStat(stat);
		
		m_DraggableCog.VisualContainer.gameObject.SetActive(false);
		m_DraggableCog.transform.position = m_IncreasedStat.position;
		
		m_StatCogWasPlaceIn = stat;
		
		// Shows proceed with its pulse, hides the arrows and ends the hint for the rest of this
		// sequence.
		ShowCheckmarkButton(true);

		m_ArrowsAnchor.gameObject.SetActive(false);
		StopHint();
		// Don't do stat recommendation hint
		m_HintDisabled = true;
		m_GhostCogRenderer.gameObject.SetActive(false);
		m_PlacedCogParticleSystem.transform.position = m_IncreasedStat.position;
		m_PlacedCogParticleSystem.Play();
	}

	//--------------------------------------

	protected bool IsStatMaxedOut(CharacterCard.eCharacterStat stat)
	{
		// Compares the saved current value with the maximum in the character's scriptable data.
		// For example, acceleration current 5 and maximum 5 returns true. NONE or any unlisted
		// stat returns false.
		CharactersScriptableObject.CharacterScriptableObjectData characterScriptableObjectData = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(m_Card.ID);
		CharacterDatas.CharacterData characterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Card.ID);

		switch (stat)
		{
			case CharacterCard.eCharacterStat.ACCELERATION:
			{
				if (characterData.CurrentAccelerationStat >= characterScriptableObjectData.MaximumAccelerationStat)
				{
					return true;
				}
				break;
			}

			case CharacterCard.eCharacterStat.BOOST:
			{
				if (characterData.CurrentBoostStat >= characterScriptableObjectData.MaximumBoostStat)
				{
					return true;
				}
				break;
			}

			case CharacterCard.eCharacterStat.STARTING_SPEED:
			{
				if (characterData.CurrentStartingSpeedStat >= characterScriptableObjectData.MaximumStartingSpeedStat)
				{
					return true;
				}
				break;
			}
		}

		return false;
	}

	protected void ShowCheckmarkButton(bool active)
	{
		// The proceed button and its tap pulse are always switched on or off together.
		m_ProceedButton.gameObject.SetActive(active);

		m_TapPulseHint.PlayHint(active, true);
	}
	
	//--------------------------------------
	
	protected void OnStartingSpeedButtonPressed()
	{
		OnStatPressed(CharacterCard.eCharacterStat.STARTING_SPEED);
	}
	
	//--------------------------------------
	
	protected void OnAccelerationPressed()
	{
		OnStatPressed(CharacterCard.eCharacterStat.ACCELERATION);
	}
	
	//--------------------------------------
	
	protected void OnBoostPressed()
	{
		OnStatPressed(CharacterCard.eCharacterStat.BOOST);
	}
	
	//--------------------------------------
	
	protected void OnStatPressed(CharacterCard.eCharacterStat stat)
	{
		// There are three outcomes. With no cog placed, the stat is raised unless it is maxed (a
		// maxed stat does nothing). Pressing the stat that holds the cog undoes it. Pressing a
		// different stat while one is placed only cancels the buttons.
		if (m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.NONE)
		{
			if (!IsStatMaxedOut(stat))
			{
				PlayStatVO(stat);

				if (m_CogPlacedOnStatSFX != null)
				{
					AudioManager.Instance.PlaySFX(m_CogPlacedOnStatSFX);
				}

				m_IncreasedStat = m_CogUpgradePanel.IncreaseStat(stat);
			
				m_StatCogWasPlaceIn = stat;
			
				m_DraggableCog.VisualContainer.gameObject.SetActive(false);
				m_DraggableCog.transform.position = m_IncreasedStat.position;
			
				ShowCheckmarkButton(true);

				m_ArrowsAnchor.gameObject.SetActive(false);
				this.StopHint();
				// Don't use stat recommendation hint.
				m_HintDisabled = true;
				m_GhostCogRenderer.gameObject.SetActive(false);
				if (m_IncreasedStat != null)
					m_PlacedCogParticleSystem.transform.position = m_IncreasedStat.position;
				m_PlacedCogParticleSystem.Play();
			}
		}
		else if (m_StatCogWasPlaceIn == stat)
		{
			// Undo path: the stat is decreased, the cog returns visible to its start, and the
			// arrows and idle countdown come back. m_HintDisabled stays true, so the hint does not
			// reappear.
			m_CogUpgradePanel.DecreaseStat(stat);
			
			m_DraggableCog.VisualContainer.gameObject.SetActive(true);
			m_DraggableCog.transform.localPosition = Vector3.zero;
			
			m_StatCogWasPlaceIn = CharacterCard.eCharacterStat.NONE;
			
			ShowCheckmarkButton(false);

			m_ArrowsAnchor.gameObject.SetActive(true);
			m_HintTimer.Start();
			m_PlacedCogParticleSystem.Stop();
		}

		// Runs in every branch, resetting the pressed state of all three stat buttons.
		m_StartingSpeedButton.CancelButton();
		m_AccelerationButton.CancelButton();
		m_BoostButton.CancelButton();
	}
	
	//--------------------------------------
	
	protected CharacterCard.eCharacterStat GetDroppedOnStat()
	{
		// Checks only the cog's pivot position, not its full extent, so the pivot must be inside a
		// box to count as a drop there.
		if (m_StartingSpeedBoxCollider.bounds.Contains(m_DraggableCog.transform.position))
		{
			return CharacterCard.eCharacterStat.STARTING_SPEED;
		}
		else if (m_AccelerationBoxCollider.bounds.Contains(m_DraggableCog.transform.position))
		{
			return CharacterCard.eCharacterStat.ACCELERATION;
		}
		else if (m_BoostBoxCollider.bounds.Contains(m_DraggableCog.transform.position))
		{
			return CharacterCard.eCharacterStat.BOOST;
		}
		
		return CharacterCard.eCharacterStat.NONE;
	}
	
	//--------------------------------------
	
	protected void OnProceedPressed()
	{
		// Save the track in which you won.
		SaveManager.Instance.Save(MissionMap.GetFormattedSaveKey(m_Card.ID, "_RecentlyDefeatedTrack"),
		                          (int)ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID);

		// Adds the mission's cog piece reward to the character, resets its cog wheel progression
		// to 0, then persists the character data.
		int cogPiecesAwarded = ApplicationServices.Instance.GameStatusService.CurrentMissionReward;
		ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Card.ID).CogPiecesCollected += cogPiecesAwarded;
		ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Card.ID).CogWheelProgression = 0;
		ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Card.ID).SaveAll();

		// Records which stat received the cog. The stat is converted with ToString, so NONE would
		// be sent as is.
		Telemetry.Character_Upgraded(m_Card.ID.ToString(), m_StatCogWasPlaceIn.ToString());

		ShowCheckmarkButton(false);

		m_Card.RefreshStatVisuals();
		// Hiding the panel fires OnCompleteCallback, which continues the sequence in
		// OnPanelHidden.
		m_UIPanel.Hide(false, true);
	}

	protected void OnPanelHidden(bool isHidden, EliteUIPanel panel) 
	{
		// Only the hide completion continues the sequence. The callback from the show in
		// StartSequence is ignored.
		if(isHidden)
		{
			// Parent the card to the anchor with the same rotation and position.
			m_Card.transform.SetParent(m_PanelVisibleAnchor);
			m_Card.transform.localScale = Vector3.one;
			// The card is reparented and moved to screen centre with an overshooting ease. The
			// move sound plays when the tween starts, and OnCardTweenedToCenter runs when it ends.
			m_CardTweener = m_Card.transform.DOMove(m_CardCenterOfScreenAnchor.position, ENTRANCE_DURATION).SetEase(Ease.OutBack).OnComplete(OnCardTweenedToCenter).OnStart(() =>
			{
				AudioManager.Instance.PlaySFX(m_MoveCardForUpgradeSFX);
			});


			// Only the panel for the upgraded stat is repositioned and faded in. The main label
			// and both shadow labels get the same key so that they match. With NONE, none of the
			// panels or the banner text appear.
			if(m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.BOOST)
			{
				m_BoostButtonPanel.transform.position = m_BoostPanelShowAnchor.position;
				m_BoostButtonPanel.FadeBoostIn(1f);

				m_UpgradedText.SetKey( LOCALIZATION_BOOST_UP );
				m_UpgradedTextShadow.SetKey(LOCALIZATION_BOOST_UP);
				m_UpgradedTextShadow2.SetKey(LOCALIZATION_BOOST_UP);
				m_UpgradedText.gameObject.SetActive(true);
			}
			else if (m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.ACCELERATION)
			{
				m_GoButtonPanel.transform.position = m_GoPanelShowAnchor.position;
				m_GoButtonPanel.FadeBoostIn(1f);

				m_UpgradedText.SetKey( LOCALIZATION_ACCELERATION_UP );
				m_UpgradedTextShadow.SetKey(LOCALIZATION_ACCELERATION_UP);
				m_UpgradedTextShadow2.SetKey(LOCALIZATION_ACCELERATION_UP);
				m_UpgradedText.gameObject.SetActive(true);
			}
			else if (m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.STARTING_SPEED)
			{
				m_TachometerUpgradePanel.transform.position = m_TachometerPanelShowAnchor.position;
				m_TachometerUpgradePanel.FadeBoostIn(1f);
				
				m_UpgradedText.SetKey( LOCALIZATION_STARTING_SPEED_UP );
				m_UpgradedTextShadow.SetKey(LOCALIZATION_STARTING_SPEED_UP);
				m_UpgradedTextShadow2.SetKey(LOCALIZATION_STARTING_SPEED_UP);
				m_UpgradedText.gameObject.SetActive(true);
			}
		}
	}

	//--------------------------------------
	
	protected void EndSequence(bool shouldEvolve)
	{
		// Passes the evolution result to every callback added in Init.
		if (m_OnCompleteAction != null)
		{
			m_OnCompleteAction(shouldEvolve);
		}
	}

	//--------------------------------------
	
	protected void OnCardTweenedToCenter()
	{
		// Evolution is decided by comparing the evolution recorded in Init with the character data
		// read now. Any difference, such as a change caused by the stat increase, means the
		// character evolved. The result is captured for the timer delegate.
		bool shouldEvolve = m_InitialEvolution != ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Card.ID).GetCurrentCharacterEvolution();

		AudioManager.Instance.StopMusic();
		AudioManager.Instance.PlaySFX(m_CardEvolutionSFX);

		m_Card.DoHover(25f, 25.0f, 2.5f, 8, 2);
		
		// Starts the banner tween (TRAIN_UPGRADED_DURATION) alongside the card hover. The
		// completion callback arrives ENDING_SEQUENCE_DURATION seconds after this point.
		this.ShowTrainUpgradedText();

		m_EndingSequenceTimer.IsHandlingPauseManager = true;
		m_EndingSequenceTimer.Start();
		// Subscribed with +=. The timer's existing done callbacks, if any, also run.
		m_EndingSequenceTimer.m_OnDone += delegate {
			EndSequence(shouldEvolve);
		};

		//we need to play the respective boost/accel/speed animation now that the card is in place
		if (m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.BOOST)
		{
			// Reads the boost value from the saved data at this moment rather than the value Init
			// read.
			m_BoostButtonPanel.AnimateBoost(ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Card.ID).CurrentBoostStat);
		}
		else if (m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.ACCELERATION)
		{
			m_GoButtonPanel.DoUpgradeSequence();
		}
		else if (m_StatCogWasPlaceIn == CharacterCard.eCharacterStat.STARTING_SPEED)
		{
			m_TachometerUpgradePanel.DoPayoffAnimation();
		}
	}
	
	//--------------------------------------

	protected void PlayCogHint()
	{
		// One hint cycle runs as follows: scale in for 1 s, wait 1 s, move to the open socket for
		// 1 s, wait 1 s, shrink for 1 s while the ghost fades, then restart the 8 s idle
		// countdown. The cycle is skipped entirely once a cog has been placed.
		if( m_HintDisabled == false )
		{
			VOController.PlayVoiceOver("UPGRADE_STAT_HINT", null, 15f);

			Vector3 emptyStat = m_CogUpgradePanel.GetFirstOpenSocketPosition();

			// A NaN component is treated as meaning no open socket. The hint is then not shown,
			// and because the idle countdown is not restarted here, it does not repeat.
			if (!float.IsNaN(emptyStat.x) && !float.IsNaN(emptyStat.y) && !float.IsNaN(emptyStat.z))
			{
				m_Hint.localPosition = m_HintInitialOffset;
				m_Hint.gameObject.SetActive(true);
				m_Hint.localScale = m_HintInitialScale;

				// The target takes the socket's x and y at the hint's current depth. The hint's
				// authored offset is converted to world space and divided by the initial x scale,
				// so the hint lands offset from the socket as it was offset from its parent.
				m_EmptyStatPos = new Vector3(emptyStat.x, emptyStat.y, m_Hint.position.z) + m_Hint.TransformVector(m_HintInitialOffset) / m_HintInitialScale.x;
				// Starts from zero size and bounces up to the authored scale. When that finishes,
				// the first wait begins and the ghost cog becomes fully opaque.
				m_Hint.localScale = Vector3.zero;
				m_HintScaleTweener = m_Hint.DOScale(m_HintInitialScale, HINT_SCALE_DURATION).SetEase(Ease.OutBounce).OnComplete(delegate
	            {
					m_HintWaitTimer.Start();

					m_GhostCogColor.a = 1;
					m_GhostCogMaterial.SetColor("_TintColor", m_GhostCogColor);
				});

				// After the first wait the hint moves toward the socket.
				m_HintWaitTimer.m_OnDone = HintDoMove;
			}
		}
	}

	//--------------------------------------

	protected void StopHint()
	{
		// Cancels every stage of the hint chain: the object, both timers and both tweens.
		m_Hint.gameObject.SetActive(false);
		m_HintTimer.Stop();
		m_HintWaitTimer.Stop();
		
		m_HintMoveTweener.Kill();
		m_HintScaleTweener.Kill();
		
		// Clears the callback so that any later start of the wait timer cannot resume a cancelled
		// chain.
		m_HintWaitTimer.m_OnDone = null;
	}

	//--------------------------------------
	
	protected void HintDoMove()
	{
		// After arriving, the wait timer is reused with a new callback for the pause before
		// shrinking.
		m_HintMoveTweener = m_Hint.DOMove(m_EmptyStatPos, HINT_MOVE_DURATION).SetEase(Ease.InOutQuad).OnComplete(delegate
        {
			m_HintWaitTimer.m_OnDone = OnHintMoveDone;
			m_HintWaitTimer.Start();
		});
	}
	
	//--------------------------------------
	
	protected void OnHintMoveDone()
	{
		// Clears the callback first so the shrink step cannot be triggered twice by the same wait.
		m_HintWaitTimer.m_OnDone = null;

		// this weirdness is necessary because the colliders are rendered at 980 units away, and will be clipped
		Vector3 preservedLocalPosition = m_GhostCogRenderer.transform.localPosition;
		Vector3 preservedLocalScale = m_GhostCogRenderer.transform.localScale;
		// Moving the ghost cog under this component keeps its size and placement unaffected while
		// the hint scales to zero.
		m_GhostCogRenderer.transform.SetParent(this.transform);

		// During the shrink, the ghost alpha follows the hint's x scale; an authored x scale of 1
		// gives a fade from 1 to 0. On completion the hint is cleared, the idle countdown
		// restarts, and the ghost returns under the hint with its saved local transform.
		m_HintScaleTweener = m_Hint.DOScale(Vector3.zero, HINT_SCALE_DURATION).SetEase(Ease.OutCubic).OnComplete(delegate
        {
			StopHint();
			m_HintTimer.Start();
			
			m_GhostCogColor.a = 0f;
			m_GhostCogMaterial.SetColor("_TintColor", m_GhostCogColor);
			
			// Restore the ccolliders for input
			m_GhostCogRenderer.transform.SetParent(m_Hint);
			m_GhostCogRenderer.transform.localPosition = preservedLocalPosition;
			m_GhostCogRenderer.transform.localScale = preservedLocalScale;
		}).OnUpdate(delegate
        {
			m_GhostCogColor.a = m_Hint.localScale.x;
			m_GhostCogMaterial.SetColor("_TintColor", m_GhostCogColor);
        });
	}

	//--------------------------------------
	
	protected void PlayStatVO(CharacterCard.eCharacterStat stat)
	{
		// Stops any current voice over, including a hint line, before queueing the two lines for
		// the chosen stat. NONE queues nothing.
		VOController.StopAllVoiceOvers();

		switch (stat)
		{
			case CharacterCard.eCharacterStat.ACCELERATION:
			{
				VOController.PlayVoiceOverQueuedOnce("UPGRADE_ACCELERATION", null, 0f);
				VOController.PlayVoiceOverQueuedOnce("UPGRADE_ACCELERATION_INFO", null, 0f);
				break;
			}
			
			case CharacterCard.eCharacterStat.BOOST:
			{
				VOController.PlayVoiceOverQueuedOnce("UPGRADE_SPECIALBOOST", null, 0f);
				VOController.PlayVoiceOverQueuedOnce("UPGRADE_SPECIALBOOST_INFO", null, 0f);
				break;
			}
			
			case CharacterCard.eCharacterStat.STARTING_SPEED:
			{
				VOController.PlayVoiceOverQueuedOnce("UPGRADE_START_SPEED", null, 0f);
				VOController.PlayVoiceOverQueuedOnce("UPGRADE_START_SPEED_INFO", null, 0f);
				break;
			}
		}
	}

	// Special Text ---------------------------------------------------

	protected void ShowTrainUpgradedText()
	{
		// The status sprite is chosen and the texts are fitted to their bounds before the reveal
		// positions are set.
		this.SetSpecialStatusTextSprite(SPECIAL_TEXT_SPRITE_UPGRADE);
		this.ResizeSpecialTexts();

		// Reposition the special texts to the start.
		m_CachedTrainUpgradedEndPos = m_TrainUpgradedEndAnchor.position;
		m_TrainUpgradedEndAnchor.position = m_TrainUpgradedStartAnchor.position;

		m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal",
		                                                       m_TrainUpgradedEndAnchor.position.x);
		m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionBottomHorizontal",
		                                                       m_TrainUpgradedStartAnchor.position.x);

		m_TrainSpecialStatusTextSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal",
		                                                             m_TrainUpgradedEndAnchor.position.x);
		m_TrainSpecialStatusTextSpriteMeshRenderer.material.SetFloat("_PositionBottomHorizontal",
		                                                             m_TrainUpgradedStartAnchor.position.x);

		// Make the text appear then tween the special texts.
		m_SpecialUITextContainer.gameObject.SetActive(true);

		// A linear move lasting TRAIN_UPGRADED_DURATION. The upgrade sound plays when the tween
		// starts.
		m_TrainUpgradedTweener = m_TrainUpgradedEndAnchor.DOMove(m_CachedTrainUpgradedEndPos,
		                                                         TRAIN_UPGRADED_DURATION).SetEase(Ease.Linear).OnStart(delegate
        {
			AudioManager.Instance.PlaySFX(m_UpgradeSFX);
        });

		// The particles play during the reveal and stop in the tween's OnComplete.
		m_TrainUpgradedSparkles.Play();
		m_TrainUpgradedSparks.Play();

		m_TrainUpgradedTweener.OnComplete(delegate
		{
			m_TrainUpgradedSparkles.Stop();
			m_TrainUpgradedSparks.Stop();
		}).OnUpdate(delegate
        {
			m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal",
			                                                       m_TrainUpgradedEndAnchor.position.x);

			m_TrainSpecialStatusTextSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal",
			                                                             m_TrainUpgradedEndAnchor.position.x);
        });
	}

	protected void SetSpecialStatusTextSprite(string spriteName)
	{
		// Does nothing unless the container and both text sprites are assigned.
		if (m_SpecialUITextContainer != null &&
		    m_TrainSpecialNameSprite != null &&
		    m_TrainSpecialStatusTextSprite != null)
		{
			// Setup Train Name
			string language = LocalizationManager.Instance.Language;
			// Runs on the first call only. It sets the name image for the card and loads the
			// status atlas for the current language from Resources. If the load returns null, the
			// existing atlas is kept.
			if (!m_SpecialStatusTextInitialized)
			{
				GenericFunctions.SetTrainNameImage(m_Card.ID, language, m_TrainSpecialNameSprite);
				string fullpath = "SpriteAtlases/WinEvolveUpgradeAtlas_" + language + "/WinEvolveUpgradeAtlas_" +
					LocalizationManager.Instance.Language + "Data";
				AlriLixAtlasData data = Resources.Load<AlriLixAtlasData>(fullpath);
				if (data != null)
				{
					m_TrainSpecialStatusTextSprite.AtlasData = data;
				}

				m_SpecialStatusTextInitialized = true;
			}

			// The final sprite name is the prefix followed by the language code, so each language
			// needs its own sprite in the atlas.
			m_TrainSpecialStatusTextSprite.SwitchSprite(spriteName + language);
			// The shader is looked up and assigned on every call. The vertical limits of 400 and
			// -400 are then set on the name material.
			m_TrainSpecialNameSpriteMeshRenderer.material.shader = Shader.Find("GoGoLorvolia/Clip Alpha World Text");
			m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionTopVertical",
			                                                       400);
			m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionBottomVertical",
			                                                       -400);
			
			m_SpecialUITextContainer.gameObject.SetActive(true);
		}
	}

	protected void ResizeSpecialTexts()
	{
		if (m_SpecialNameBoundCollider != null &&
		    m_SpecialStatusBoundCollider != null)
		{
			// If the size is bigger than the bounds, resize it down.
			// The banner sprites are too big so we have to adjust every time.
			float currRatio = m_TrainSpecialNameSpriteMeshRenderer.bounds.size.x / m_SpecialNameBoundCollider.bounds.size.x;
			if (currRatio > 1.0f)
			{
				m_TrainSpecialNameSpriteMeshRenderer.transform.localScale /= currRatio;
			}

			currRatio = m_TrainSpecialStatusTextSpriteMeshRenderer.bounds.size.x / m_SpecialStatusBoundCollider.bounds.size.x;
			if (currRatio > 1.0f)
			{
				m_TrainSpecialStatusTextSpriteMeshRenderer.transform.localScale /= currRatio;

			}

			// Check if outside the banner size, reposition it.
			float difference = m_TrainSpecialNameSpriteMeshRenderer.bounds.max.x - m_SpecialNameBoundCollider.bounds.max.x;
			if (difference < SPECIAL_NAME_CLOSENESS_TOLERANCE)
			{
				m_TrainSpecialNameSpriteMeshRenderer.transform.position -= new Vector3(difference, 0, 0);
			}

			difference = m_TrainSpecialStatusTextSpriteMeshRenderer.bounds.min.x - m_SpecialStatusBoundCollider.bounds.min.x;
			if (difference > SPECIAL_STATUS_CLOSENESS_TOLERANCE)
			{
				m_TrainSpecialStatusTextSpriteMeshRenderer.transform.position -= new Vector3(difference, 0, 0);
			}
		}
	}
}
