/*
 * Runs one player's train-selection carousel. Initialize sorts the game's train collection, drops
 * excluded trains and hands the list to the base scroll controller, so a scroll index maps
 * straight into m_OrderedTrainList. It then snaps to a remembered train or spins a short carousel.
 * Each scroll notification lands in OnNotify, which sets the current card and train, reloads the
 * preview, restarts the name voice-over and hint timers, and swaps the proceed and store buttons.
 * Proceed writes the train into the player's GameStatusService slot and hides this object, and
 * cancel undoes that. SetTrialActive must come before Initialize for trial trains to be sorted
 * forward, and Update must run for the timers to fire.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static VOController;

/// <summary>
/// Each instance serves one side of the selection screen, and m_IsPlayerOne picks which shared
/// slots it reads and writes.
/// </summary>
public class GGTCharacterScrollController : GGTBaseScrollController
{
    #region Public Variables

    [Header("Game Mode Options")]
    [SerializeField]
    private bool m_IsPlayerOne = true;
    
    /// <summary>
    /// Set in OnNotify. It is null before the first scroll notification and whenever the selected
    /// index falls outside the ordered list.
    /// </summary>
    public GGTTrainDataItem TrainCard
    { get { return m_TrainCard; } }

    public bool IsPlayerConfirmed
    { get { return m_IsPlayerConfirmed; } }

    /// <summary>
    /// The add accessor removes the handler before adding it, so subscribing the same handler twice
    /// still calls it once. Raised both when the player confirms and when they cancel.
    /// </summary>
    public event Action OnConfirmAction
    {
        add
        {
            m_OnConfirmAction -= value;
            m_OnConfirmAction += value;
        }
        remove
        {
            m_OnConfirmAction -= value;
        }
    }

    /// <summary>
    /// Raised from OnNotify each time the proceed and store buttons are swapped for a newly
    /// selected train.
    /// </summary>
    public event Action OnButtonSwitch
    {
        add
        {
            m_OnButtonSwitch -= value;
            m_OnButtonSwitch += value;
        }
        remove
        {
            m_OnButtonSwitch -= value;
        }
    }

    /// <summary>
    /// Raised only from SelectedItemClicked, and only when no proceed button is assigned.
    /// </summary>
    public event Action OnSinglePlayerProceed
    {
        add
        {
            m_OnSinglePlayerProceed -= value;
            m_OnSinglePlayerProceed += value;
        }
        remove
        {
            m_OnSinglePlayerProceed -= value;
        }
    }

    /// <summary>
    /// Gates every character-name voice-over, both timed and forced.
    /// </summary>
    public bool EnableVOs
    {
        get { return m_EnableVOs; }
        set { m_EnableVOs = value; }
    }

    #endregion

    #region Private Variables

    [Header("UI Components")]
    [SerializeField]
    private UIButton m_UpArrowButton;
    [SerializeField]
    private UIButton m_DownArrowButton;
    [SerializeField]
    private UIButton m_ProceedButton;
    [SerializeField]
    private UIButton m_StoreButton;
    [SerializeField]
    private UIButton m_CancelButton;

    [Header("Checkmark Hint")]
    [SerializeField]
    GGTMenuCheckmarkHint m_CheckmarkHint;

    [Header("Locked Card Hint")]
    [SerializeField]
    protected GGTCharacterSelectionLockedHint m_CharacterSelectionLockedHint;

    [Header("Train Preview")]
    [SerializeField]
    private CharacterPreview m_ChrPreview;

    [Header("Arrows Animation")]
    [SerializeField]
    private float m_Punch = 10f;
    [SerializeField]
    private float m_Duration = 5f;
    [SerializeField]
    private int m_Vibration = 2;
    [SerializeField]
    private float m_Elasticity = 0.5f;

    [SerializeField]
    private AudioClip m_OnScrollSnapAudio;

    /// <summary>
    /// Kept so OnDestroy can kill the endlessly looping arrow tweens.
    /// </summary>
    private Tweener m_UpArrowAnimation;
    private Tweener m_DownArrowAnimation;

    private GGTTrainDataItem m_TrainCard;
    /// <summary>
    /// Same order as the base scroll data, so m_CurrentScrollItemIndex indexes it directly.
    /// </summary>
    private List<GGTTrainDataItem> m_OrderedTrainList;

    private const float CHARACTER_NAME_VO_DELAY = 1f;
    /// <summary>
    /// Started on every snap to a new train. When done it calls PlayCharacterNameVO, so the name is
    /// spoken one second after a selection.
    /// </summary>
    private Timer m_CharacterVOTimer = new Timer(CHARACTER_NAME_VO_DELAY, false);

    private const float SHORT_HINT_DURATION = 8f;
    /// <summary>
    /// Passed as the hint duration to the checkmark hint in Initialize.
    /// </summary>
    private const float MEDIUM_HINT_DURATION = 15f;
    private const float LONG_HINT_DURATION = 30f;
    private int m_HintsPlayed = 0;
    private bool m_HintWait30Seconds;
    
    private bool m_EnableVOs;

    private const float CAROUSEL_DURATION = 0.1f;
    /// <summary>
    /// ScrollCarousel first snaps to item 5. After CAROUSEL_DURATION seconds StopScroll scrolls
    /// back at ScrollVelocity times CAROUSEL_ACCELERATION, which gives the opening spin.
    /// </summary>
    private const int CAROUSEL_INDEX = 5;
    private const float CAROUSEL_ACCELERATION = 1.5f;
    private Timer m_CarouselTimer = new Timer(CAROUSEL_DURATION, false);
    private bool m_PlayHintVO = true;

    /// <summary>
    /// False while the other player holds the same train, and OnProceedButtonFired refuses to
    /// confirm while it is false.
    /// </summary>
    private bool m_CanBeSelected = true;

    /// <summary>
    /// Passed to the base Initialize as the scroll direction flag.
    /// </summary>
    private const bool SCROLL_DIRECTION_INVERSE = true;

    private CharacterCard m_CurrentCard;
    private CharacterCard m_PreviousCard;

    /// <summary>
    /// Once true, arrow input and OnNotify stop changing the selection until cancel clears it.
    /// </summary>
    private bool m_IsPlayerConfirmed;
    private bool m_IsTrialActive;
    #endregion

    #region Private Event Handlers

    private Action m_OnConfirmAction;
    private Action m_OnButtonSwitch;
    private Action m_OnSinglePlayerProceed;

    #endregion

    /// <summary>
    /// The VO and carousel timers advance only here, so their callbacks never fire if Update stops
    /// running.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        m_CharacterVOTimer.Update();
        m_CarouselTimer.Update();
    }

    /// <summary>
    /// Must run after SetTrialActive, because the sort and InitialScroll both read m_IsTrialActive.
    /// </summary>
    public void Initialize(params GameEnums.eTrainIDs[] excludedTrains)
    {
        UIElementsAdjustments();

        // Unlocked trains go first, then trains allowed in the trial when trial is active. OrderBy
        // is stable, so each group keeps the collection's order. Example with trial on: [A locked,
        // B unlocked, C locked but in trial] becomes [B, C, A].
        m_OrderedTrainList = ApplicationServices.
            Instance.GameStatusService.TrainCollection.m_Trains.
            OrderByDescending(x => x.Unlocked).
            ThenByDescending(x => m_IsTrialActive && ABTestConfiguration.IsTrainAvailableForTrial(x.TrainID)).ToList();

        // Walks backwards so removing an entry does not shift the indices still to be checked.
        for (int i = m_OrderedTrainList.Count - 1; i >= 0; i--)
        {
            if (excludedTrains.Contains(m_OrderedTrainList[i].TrainID))
            {
                m_OrderedTrainList.Remove(m_OrderedTrainList[i]);
            }
        }

        // The base receives the same order, which keeps scroll indices and m_OrderedTrainList
        // indices aligned.
        base.Initialize(this, m_OrderedTrainList.Cast<GGTDataItem>().ToList<GGTDataItem>(), SCROLL_DIRECTION_INVERSE, m_IsTrialActive);

        // Runs before the buttons are wired, so the first snap happens while their handlers are
        // still unsubscribed.
        InitialScroll();

        if (m_ProceedButton != null)
        {
            m_ProceedButton.ButtonFiredResponse += OnProceedButtonFired;
        }
        if (m_CancelButton != null)
        {
            m_CancelButton.ButtonFiredResponse += OnCancelButtonFired;
        }
        if (m_StoreButton != null)
        {
            m_StoreButton.ButtonFiredResponse += OnStoreButtonFired;
        }
        if (m_UpArrowButton != null)
        {
            m_UpArrowButton.ButtonFiredResponse += OnUpArrowButtonFired;
            m_UpArrowButton.ButtonDownResponse += OnUpArrowButtonDown;
            m_UpArrowButton.ButtonUpResponse += OnUpArrowButtonUp;
            // The up arrow bounces upward and the down arrow gets the negated punch, and
            // SetLoops(-1) repeats both forever.
            m_UpArrowAnimation = m_UpArrowButton.transform.DOPunchPosition(new Vector3(0f, m_Punch, 0f), m_Duration, m_Vibration, m_Elasticity).SetLoops(-1);
        }
        if (m_DownArrowButton != null)
        {
            m_DownArrowButton.ButtonFiredResponse += OnDownArrowButtonFired;
            m_DownArrowButton.ButtonDownResponse += OnDownArrowButtonDown;
            m_DownArrowButton.ButtonUpResponse += OnDownArrowButtonUp;
            m_DownArrowAnimation = m_DownArrowButton.transform.DOPunchPosition(new Vector3(0f, -m_Punch, 0f), m_Duration, m_Vibration, m_Elasticity).SetLoops(-1);
        }
        if (m_CheckmarkHint != null)
        {
            m_CheckmarkHint.Init(MEDIUM_HINT_DURATION, m_IsPlayerOne);
        }

        // Assigned with =, which replaces any earlier callback on this timer.
        m_CharacterVOTimer.m_OnDone = PlayCharacterNameVO;
        m_CharacterVOTimer.IsHandlingPauseManager = true;

        if (m_CharacterSelectionLockedHint != null)
        {
            m_CharacterSelectionLockedHint.Init(m_ScrollItemController, !m_IsPlayerOne);
        }
    }

    /// <summary>
    /// Unsubscribes every button handler added in Initialize, kills the looping tweens and stops
    /// both timers, so no callback reaches a destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_ProceedButton != null)
            m_ProceedButton.ButtonFiredResponse -= OnProceedButtonFired;
        if (m_CancelButton != null)
            m_CancelButton.ButtonFiredResponse -= OnCancelButtonFired;
        if (m_StoreButton != null)
            m_StoreButton.ButtonFiredResponse -= OnStoreButtonFired;
        if (m_UpArrowButton != null)
        {
            m_UpArrowButton.ButtonFiredResponse -= OnUpArrowButtonFired;
            m_UpArrowButton.ButtonDownResponse -= OnUpArrowButtonDown;
            m_UpArrowButton.ButtonUpResponse -= OnUpArrowButtonUp;
            if (m_UpArrowAnimation != null)
                m_UpArrowAnimation.Kill();
        }
        if (m_DownArrowButton != null)
        {
            m_DownArrowButton.ButtonFiredResponse -= OnDownArrowButtonFired;
            m_DownArrowButton.ButtonDownResponse -= OnDownArrowButtonDown;
            m_DownArrowButton.ButtonUpResponse -= OnDownArrowButtonUp;
            if (m_DownArrowAnimation != null)
                m_DownArrowAnimation.Kill();
        }
        m_OnConfirmAction = null;
        m_OnButtonSwitch = null;

        if (m_CharacterVOTimer != null)
        {
            m_CharacterVOTimer.Stop();
            m_CharacterVOTimer.m_OnDone = null;
        }
        if (m_CarouselTimer != null)
        {
            m_CarouselTimer.Stop();
            m_CarouselTimer.m_OnDone = null;
        }

        if (m_OrderedTrainList != null)
        {
            m_OrderedTrainList.Clear();
            m_OrderedTrainList = null;
        }
    }

    /// <summary>
    /// Takes effect on the sort only if called before Initialize. IsTrainAvailable reads it on
    /// every call.
    /// </summary>
    public void SetTrialActive(bool active)
    {
        m_IsTrialActive = active;
    }

    /// <summary>
    /// Stops any scroll in progress, hides touch input and both arrows. The proceed, store and
    /// cancel buttons stay as they are.
    /// </summary>
    public void DisableScrolling()
    {
        if (m_ScrollItemController != null)
            m_ScrollItemController.StopScroll();

        if (m_ScrollTouchController != null)
            m_ScrollTouchController.gameObject.SetActive(false);

        if (m_UpArrowButton != null)
            m_UpArrowButton.gameObject.SetActive(false);
        if (m_DownArrowButton != null)
            m_DownArrowButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Changes only each button's m_IsEnabled flag and leaves its GameObject active state alone.
    /// </summary>
    public void SetButtonsEnabled(bool enabled)
    {
        if (m_ProceedButton != null)
        {
            m_ProceedButton.m_IsEnabled = enabled;
        }
        if (m_CancelButton != null)
        {
            m_CancelButton.m_IsEnabled = enabled;
        }
        if (m_StoreButton != null)
        {
            m_StoreButton.m_IsEnabled = enabled;
        }
    }

    /// <summary>
    /// Player one snaps to the remembered left train. Player two snaps to the remembered right
    /// train, with trial handling. With no memory, the carousel spin runs instead.
    /// </summary>
    public void InitialScroll()
    {
        if (m_IsPlayerOne && !string.IsNullOrEmpty(ApplicationServices.Instance.GameStatusService.LeftCharacter_ScrollerMemory))
        {
            SnapToItem(ApplicationServices.Instance.GameStatusService.LeftCharacter_ScrollerMemory);
        }
        else if (!m_IsPlayerOne && !string.IsNullOrEmpty(ApplicationServices.Instance.GameStatusService.RightCharacter_ScrollerMemory))
        {
            string rightPlayerCharacterSelection = ApplicationServices.Instance.GameStatusService.RightCharacter_ScrollerMemory;
            // An unknown name maps to NONE, which skips the trial branch and snaps to the raw
            // memory.
            GameEnums.eTrainIDs rightPlayerSelectedTrain = GameConstants.TRAIN_PACK_ITEM_NAME_TO_TRAIN_IDS.ContainsKey(rightPlayerCharacterSelection) ? GameConstants.TRAIN_PACK_ITEM_NAME_TO_TRAIN_IDS[rightPlayerCharacterSelection] : GameEnums.eTrainIDs.NONE;
            // With trial active, a remembered train outside the trial is replaced by the next
            // trial train. The raw memory is used only when no train is in the trial.
            if (m_IsTrialActive && rightPlayerSelectedTrain != GameEnums.eTrainIDs.NONE) // Scroll to train chosen by right player if it's part of trial OR fallback train available in trial
            {
                if (ABTestConfiguration.IsTrainAvailableForTrial(rightPlayerSelectedTrain))
                {
                    SnapToItem(rightPlayerCharacterSelection);
                }
                else if (ABTestConfiguration.IsAnyTrainAvailableForTrial())
                {
                    GameEnums.eTrainIDs nextAvailableTrainForTrial = ABTestConfiguration.GetNextAvailableTrainForTrial();
                    // If the next trial train is NONE, no snap happens here at all.
                    if (nextAvailableTrainForTrial != GameEnums.eTrainIDs.NONE)
                    {
                        SnapToItem(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[nextAvailableTrainForTrial]);
                    }
                }
                else
                {
                    SnapToItem(ApplicationServices.Instance.GameStatusService.RightCharacter_ScrollerMemory);
                }
            }
            else
            {
                SnapToItem(ApplicationServices.Instance.GameStatusService.RightCharacter_ScrollerMemory);
            }
        }
        else
        {
            ScrollCarousel();
        }
    }

    /// <summary>
    /// Scrolls with animation at twice ScrollVelocity to the remembered train's index. Unlike
    /// InitialScroll it has no trial handling and does nothing when no memory is stored.
    /// </summary>
    public void InitialScrollWithoutSnap()
    {
        if (m_IsPlayerOne && !string.IsNullOrEmpty(ApplicationServices.Instance.GameStatusService.LeftCharacter_ScrollerMemory))
        {
            int leftTrainIndex = m_ScrollData.GetIndex(ApplicationServices.Instance.GameStatusService.LeftCharacter_ScrollerMemory);
            m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity * 2f, leftTrainIndex, true, false);
        }
        else if (!m_IsPlayerOne && !string.IsNullOrEmpty(ApplicationServices.Instance.GameStatusService.RightCharacter_ScrollerMemory))
        {
            int rightTrainIndex = m_ScrollData.GetIndex(ApplicationServices.Instance.GameStatusService.RightCharacter_ScrollerMemory);
            m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity * 2f, rightTrainIndex, true, false);
        }
    }

    #region Private Methods

    /// <summary>
    /// A tap steps one item, and up steps to the previous item.
    /// </summary>
    private void OnUpArrowButtonFired()
    {
        if (!m_IsPlayerConfirmed)
            m_ScrollItemController.ScrollToPrevious();
    }

    private void OnDownArrowButtonFired()
    {
        if (!m_IsPlayerConfirmed)
            m_ScrollItemController.ScrollToNext();
    }

    /// <summary>
    /// Holding an arrow loops the scroll: up passes false and down passes true. Releasing it calls
    /// StopScroll.
    /// </summary>
    private void OnUpArrowButtonDown()
    {
        if (!m_IsPlayerConfirmed)
            m_ScrollItemController.ScrollLoop(m_ScrollItemController.ScrollVelocity, false);
    }

    private void OnDownArrowButtonDown()
    {
        if (!m_IsPlayerConfirmed)
            m_ScrollItemController.ScrollLoop(m_ScrollItemController.ScrollVelocity, true);
    }

    private void OnUpArrowButtonUp()
    {
        if (!m_IsPlayerConfirmed)
            m_ScrollItemController.StopScroll();
    }

    private void OnDownArrowButtonUp()
    {
        if (!m_IsPlayerConfirmed)
            m_ScrollItemController.StopScroll();
    }

    /// <summary>
    /// Requires clicks to be allowed, the train to be unlocked or in the trial, and the train not
    /// to be held by the other player.
    /// </summary>
    private void OnProceedButtonFired()
    {
        if (!m_CanClickOnElements || !IsTrainAvailable(m_TrainCard) || !m_CanBeSelected)
            return;

        // Memory and the player's slot are written before the duplicate check, so the slot holds
        // the train even when confirmation is then refused.
        SaveScrollerIndexMemory();
        if (m_IsPlayerOne)
        {
            ApplicationServices.Instance.GameStatusService.TrainData1 = m_TrainCard;
        }
        else
        {
            // Only player two records the trial train in use.
            if (m_IsTrialActive && ABTestConfiguration.IsTrainAvailableForTrial(m_TrainCard.TrainID))
            {
                ApplicationServices.Instance.GameStatusService.TrialTrainInUse = m_TrainCard.TrainID;
            }
            ApplicationServices.Instance.GameStatusService.TrainData2 = m_TrainCard;
        }

        // Confirms when either slot is empty, when duplicates are allowed, or when the two trains
        // differ. Example: with the lock flag on and both slots holding the same train, nothing
        // below runs.
        if (ApplicationServices.Instance.GameStatusService.TrainData1 == null ||
            ApplicationServices.Instance.GameStatusService.TrainData2 == null ||
            !ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN ||
            ApplicationServices.Instance.GameStatusService.TrainData1.TrainID != ApplicationServices.Instance.GameStatusService.TrainData2.TrainID
            )
        {
            m_IsPlayerConfirmed = true;
            m_ProceedButton.gameObject.SetActive(false);
            m_ScrollItemController.StopScroll();
            PlayCharacterNameVOForced();
            if (m_CancelButton != null)
            {
                m_CancelButton.gameObject.SetActive(true);
            }

            if (m_OnConfirmAction != null)
            {
                m_OnConfirmAction();
            }

            if (m_CheckmarkHint != null && m_CheckmarkHint.IsInitialized)
            {
                m_CheckmarkHint.ResetHintCountDown();
            }

            // Hides this whole selector after raising the confirm event. OnCancelButtonFired
            // reactivates it.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reverses a confirmation: shows the selector again, clears the player's slot, and raises the
    /// same confirm event so listeners re-check both players.
    /// </summary>
    private void OnCancelButtonFired()
    {
        gameObject.SetActive(true);
        m_IsPlayerConfirmed = false;

        m_ProceedButton.gameObject.SetActive(true);
        m_CancelButton.gameObject.SetActive(false);

        if (m_IsPlayerOne)
        {
            ApplicationServices.Instance.GameStatusService.TrainData1 = null;
        }
        else
        {
            ApplicationServices.Instance.GameStatusService.TrainData2 = null;
        }

        if (m_OnConfirmAction != null)
        {
            m_OnConfirmAction();
        }

        if (m_CheckmarkHint != null && m_CheckmarkHint.IsInitialized)
        {
            m_CheckmarkHint.ResetHintCountDown();
            // Restarts the checkmark hint countdown with true, as if the train were available.
            m_CheckmarkHint.StartHintCountDown(true);
        }
    }

    /// <summary>
    /// Saves memory first, so returning from the store snaps back to this train. The dictionary
    /// lookup needs the current card's ID to have a single-train pack entry.
    /// </summary>
    public void OnStoreButtonFired()
    {
        if (!m_CanClickOnElements)
            return;

        SaveScrollerIndexMemory();
        var data = new Dictionary<string, object>();
        data["SnapToPack"] = GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[m_CurrentCard.ID];
        FlowManager.Instance.TriggerAction("GO_TO_STORE", data);
    }

    /// <summary>
    /// Runs only in two-player mode with duplicate trains locked. It aims the locked-card hint and
    /// greys out a train the other player already picked.
    /// </summary>
    public void RefreshUnavailableTrain()
    {
        if (ApplicationServices.Instance.GameStatusService.GameMode != GameEnums.eGameModes.TWO_PLAYERS || !ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN)
            return;

        GGTTrainDataItem otherPlayerTrainData = m_IsPlayerOne ? ApplicationServices.Instance.GameStatusService.TrainData2 : ApplicationServices.Instance.GameStatusService.TrainData1;
        bool isTrainAvailable = IsTrainAvailable(m_TrainCard);
        if (!isTrainAvailable)
        {
            // A locked train while the other player holds LORVOLIA.
            if (otherPlayerTrainData != null && otherPlayerTrainData.TrainID == GameEnums.eTrainIDs.LORVOLIA)
            {
                // If Lorvolia is not bought then no need to show locked card hint.
                bool hasUserPurchasedLorvolia = LorvoliaStoreUtility.HasUserPurchasedTrain;
                if (!hasUserPurchasedLorvolia)
                {
                    m_CharacterSelectionLockedHint.StopLockedCharacterHintTimer();
                }
                else
                {
                    // Starts from the second entry of the ordered list and falls back to LORVOLIA
                    // if nothing is available.
                    m_CharacterSelectionLockedHint.ScrollTarget = GetFirstAvailableTrain(true);
                }
            }
            else
            {
                m_CharacterSelectionLockedHint.StartLockedCharacterHintTimer();
                m_CharacterSelectionLockedHint.ScrollTarget = GameEnums.eTrainIDs.LORVOLIA;
            }
        }

        // Check if the other player already selected this train, and if so, disable selection to the same train.
        if (otherPlayerTrainData != null && otherPlayerTrainData.TrainID == m_TrainCard.TrainID)
        {
            m_ProceedButton.gameObject.SetActive(false);
            m_CurrentCard.GreyOutCard(0.65f, 0.5f, 0.5f, 0.5f);
            m_CanBeSelected = false;
        }
        else if (!m_IsPlayerConfirmed)
        {
            // If train is available, allow selection.
            if (IsTrainAvailable(m_TrainCard))
            {
                m_ProceedButton.gameObject.SetActive(true);
                m_StoreButton.gameObject.SetActive(false);
            }
            else
            {
                m_ProceedButton.gameObject.SetActive(false);
                m_StoreButton.gameObject.SetActive(true);
            }

            m_CanBeSelected = true;
            m_CurrentCard.RefreshColorOverride();
        }
    }

    /// <summary>
    /// Acts only when the clicked anchor is the item currently selected. A locked train opens the
    /// store, otherwise the proceed path runs, or the single-player event with a press tween when
    /// no proceed button exists.
    /// </summary>
    public void SelectedItemClicked(GGTScrollRowItemAnchor item)
    {
        if (!m_CanClickOnElements)
            return;

        // Maps the selected scroll slot to its data index before the item name is compared.
        int itemIndex = m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex];
        if (m_ScrollData.m_ComponentList[itemIndex].ItemId == item.ItemName)
        {
            if (!IsTrainAvailable(m_TrainCard))
            {
                OnStoreButtonFired();
            }
            else if (m_ProceedButton != null)
                OnProceedButtonFired();
            else if (m_OnSinglePlayerProceed != null)
            {
                m_OnSinglePlayerProceed();
                item.PlayPressedTweener();
            }
        }
    }

    /// <summary>
    /// Reads the card from the row's first anchor. The cast expects every scroll data entry to be a
    /// GGTScrollDataItem.
    /// </summary>
    private CharacterCard GetCardFromItemIndex(int index)
    {
        GGTScrollDataItem componentData = (GGTScrollDataItem)m_ScrollData.ComponentList[index];

        return componentData.m_GGTScrollRow.FirstAnchor.Card;
    }

    #endregion

    #region VOs and SFXs

    public void PlaySelectedTrainWhistle()
    {
        if (m_ChrPreview != null)
        {
            m_ChrPreview.PlayWhistle();
        }
    }

    /// <summary>
    /// Stores the train's name, not an index, and InitialScroll resolves it back by name. Does
    /// nothing when no train is selected yet.
    /// </summary>
    public void SaveScrollerIndexMemory()
    {
        if (m_TrainCard != null)
        {
            if (m_IsPlayerOne)
            {
                ApplicationServices.Instance.GameStatusService.LeftCharacter_ScrollerMemory = m_TrainCard.Name;
            }
            else
            {
                ApplicationServices.Instance.GameStatusService.RightCharacter_ScrollerMemory = m_TrainCard.Name;
            }
        }
    }

    private void UIElementsAdjustments() // Makes UI elements appear better on iPad.
    {
        if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD)
        {
            // Multiplies the current scale, so each call shrinks the button by 10 percent: 1
            // becomes 0.9, and a second call would make it 0.81.
            if (m_ProceedButton != null) GenericFunctions.MultiplyLocalScale(m_ProceedButton.gameObject, 0.9f, 0.9f, 1f);
            if (m_StoreButton != null) GenericFunctions.MultiplyLocalScale(m_StoreButton.gameObject, 0.9f, 0.9f, 1f);
            if (m_CancelButton != null) GenericFunctions.MultiplyLocalScale(m_CancelButton.gameObject, 0.9f, 0.9f, 1f);
        }
    }

    /// <summary>
    /// Called when the VO timer finishes, and speaks only in single-player mode.
    /// </summary>
    private void PlayCharacterNameVO()
    {
        if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
            PlayCharacterNameVOForced();
        }
    }

    /// <summary>
    /// Used directly on confirm, so the name is spoken in any game mode. Stopping all voice-overs
    /// first keeps names from overlapping.
    /// </summary>
    private void PlayCharacterNameVOForced()
    {
        if (m_EnableVOs)
        {
            StopAllVoiceOvers();
            PlayVoiceOver(VOUtilities.TRAIN_IDS_TO_VO_NAME[m_TrainCard.TrainID]);
        }
    }

    #endregion

    #region Utils

    private void LoadTrain()
    {
        if (m_ChrPreview != null)
        {
            m_ChrPreview.LoadTrain(m_TrainCard.TrainID);
        }
    }

    /// <summary>
    /// The timer callback is added with +=, so each call adds one more StopScroll subscription.
    /// </summary>
    private void ScrollCarousel()
    {
        m_ScrollItemController.SnapToItem(CAROUSEL_INDEX);

        m_CarouselTimer.m_OnDone += StopScroll;
        m_CarouselTimer.IsHandlingPauseManager = true;
        m_CarouselTimer.Start();
    }

    /// <summary>
    /// Targets index 0, or the first trial train's index when trial is active.
    /// </summary>
    private void StopScroll()
    {
        int trainIndex = 0;
        if (m_IsTrialActive)
        {
            trainIndex = GetFirstTrialTrainIndex();
        }
        m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity * CAROUSEL_ACCELERATION, trainIndex, true);
    }

    /// <summary>
    /// Starts at index 1 and returns 0 when no later card is in the trial. Example: [unlocked X,
    /// trial Y] returns 1.
    /// </summary>
    private int GetFirstTrialTrainIndex()
    {
        for (int i = 1; i < m_ScrollData.ComponentList.Count; ++i)
        {
            CharacterCard card = GetCardFromItemIndex(i);
            if (ABTestConfiguration.IsTrainAvailableForTrial(card.ID))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the first train that is unlocked or in the trial, and LORVOLIA when none is found.
    /// </summary>
    private GameEnums.eTrainIDs GetFirstAvailableTrain(bool skipLorvolia = false)
    {
        int startIndex = skipLorvolia ? 1 : 0;
        for (int i = startIndex; i < m_OrderedTrainList.Count; ++i)
        {
            GGTTrainDataItem train = m_OrderedTrainList[i];
            if (IsTrainAvailable(train))
            {
                return train.TrainID;
            }
        }
        return GameEnums.eTrainIDs.LORVOLIA;
    }

    /// <summary>
    /// A train counts as available if it is unlocked, or if trial is active and it is allowed in
    /// the trial.
    /// </summary>
    private bool IsTrainAvailable(GGTTrainDataItem train)
    {
        return train.Unlocked || (m_IsTrialActive && ABTestConfiguration.IsTrainAvailableForTrial(train.TrainID));
    }

    #endregion

    /// <summary>
    /// Reacts only to scroll-controller notifications that move the selection to a new data index
    /// while the player is unconfirmed.
    /// </summary>
    public override void OnNotify(ISubject subject, System.Object args)
    {
        base.OnNotify(subject, args);

        int itemReferenceIndex = m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex];

        // Player already "confirmed" the selection, don't allow any kind of character scroll anymore.
        if (!m_IsPlayerConfirmed && subject is ScrollItemController && itemReferenceIndex != m_CurrentScrollItemIndex)
        {
            // Turns off the old card's VFX before the index changes, then reorders item depth for
            // the new centre.
            ActivateCardSelectionVFX(m_CurrentScrollItemIndex, false);
            m_CurrentScrollItemIndex = itemReferenceIndex;
            ChangeScrollItemsDepth();

            // The previous card's colour override is refreshed, clearing any grey-out from
            // RefreshUnavailableTrain.
            m_PreviousCard = m_CurrentCard;
            if (m_PreviousCard != null)
            {
                m_PreviousCard.RefreshColorOverride();
            }

            m_CurrentCard = GetCardFromItemIndex(m_CurrentScrollItemIndex);
            // The bounds check keeps an out-of-range index from throwing. m_TrainCard becomes null
            // and every update below is skipped.
            m_TrainCard = m_OrderedTrainList.Count > m_CurrentScrollItemIndex && m_CurrentScrollItemIndex >= 0 ?
                m_OrderedTrainList[m_CurrentScrollItemIndex] : null;

            if (m_TrainCard != null)
            {
                if (m_OnScrollSnapAudio != null)
                {
                    AudioManager.Instance.PlaySFX(m_OnScrollSnapAudio);
                }

                // Every new selection restarts the one-second name VO delay.
                m_CharacterVOTimer.Start();

                if (m_ChrPreview != null)
                {
                    m_ChrPreview.NextTrainToLoad = m_TrainCard.TrainID;
                }

                LoadTrain();
                ActivateCardSelectionVFX(m_CurrentScrollItemIndex, true);

                if (m_CheckmarkHint != null && m_CheckmarkHint.IsInitialized)
                {
                    m_CheckmarkHint.ResetHintCountDown();
                    // The hint countdown is told whether the train can be chosen or needs the
                    // store.
                    m_CheckmarkHint.StartHintCountDown(IsTrainAvailable(m_TrainCard));
                }

                // An available train shows proceed, hides store and stops the locked-card hint
                // timer. RefreshUnavailableTrain then checks for a clash with the other player.
                if (IsTrainAvailable(m_TrainCard))
                {
                    if (m_ProceedButton != null && m_StoreButton != null)
                    {
                        m_ProceedButton.gameObject.SetActive(true);
                        m_StoreButton.gameObject.SetActive(false);
                    }
                    if (m_OnButtonSwitch != null)
                    {
                        m_OnButtonSwitch();
                    }

                    RefreshUnavailableTrain();
                    if (m_CharacterSelectionLockedHint != null)
                    {
                        m_CharacterSelectionLockedHint.StopLockedCharacterHintTimer();
                    }
                }
                else
                {
                    // A locked train starts the locked-card hint timer and shows the store button
                    // in place of proceed.
                    if (m_CharacterSelectionLockedHint != null)
                    {
                        m_CharacterSelectionLockedHint.StartLockedCharacterHintTimer();
                    }
                    if (m_ProceedButton != null && m_StoreButton != null)
                    {
                        m_ProceedButton.gameObject.SetActive(false);
                        m_StoreButton.gameObject.SetActive(true);
                    }
                    if (m_OnButtonSwitch != null)
                    {
                        m_OnButtonSwitch();
                    }
                }
            }
        }
    }
}
