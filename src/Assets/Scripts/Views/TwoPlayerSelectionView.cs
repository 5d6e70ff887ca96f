/*
 * Runs the two-player character pick screen. On load it chooses the iPad or iPhone pair of scroll
 * controllers, starts music and the view voice-over, clears both players' train data and decides
 * whether to show a trial or upsell popup with a playing video. Each controller's confirm event
 * calls CheckConfirmStatus, which shows or hides that player's preview. Once both players are
 * confirmed, it either reveals the proceed button or moves to track selection after a short delay.
 * The more-apps overlay's opening and closing events turn the controls and the touch limit down
 * and back up. OnDestroy removes the subscriptions and destroys the copied still-frame material
 * that Update feeds every frame.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TelraTia.MoreApps;
using TelraTia.Videos.VideoResources;

// This file handles the logic for 2 player selection
public class TwoPlayerSelectionView : View
{
    private const float HINT_COOLDOWN_TIMER = 8;

    /// <summary>
    /// Seconds between concluding the selection and triggering GO_TO_TRACK_SELECTION, which leaves
    /// time for animations to finish.
    /// </summary>
    private const float FLOW_PROCEED_DELAY = 1.5f;

    private const string NO_MORE_TRIALS_TEXT_KEY = "MULTIPLAYER_NO_MORE_TRIALS";
    private const string MULTIPLAYER_UPSELL_POPUP_TEXT_KEY = "MULTIPLAYER_UPSELL_POPUP";

    /// <summary>
    /// SaveManager flag checked and set in SetupTrialPopup, so the trial-completed telemetry goes
    /// out only the first time the trial is seen as over, even across later loads of this view.
    /// </summary>
    private const string TRIAL_OVER_TELEMETRY_SENT_SAVE_KEY = "TRIAL_OVER_TELEMETRY_SENT";

    /// <summary>
    /// Shader vector property that Update sets each frame to the trial video renderer's world
    /// position.
    /// </summary>
    private const string MASK_POSITION_NAME = "_MaskCenter";

    #region Visuals

    #region UI Components

    [Header("UI Components")]
    [SerializeField]
    private UIButton m_BackButton; // Reference to the back button

    [SerializeField]
    private UIButton m_TrackSelectionButton; // Reference to the prgress button

    [SerializeField]
    private CharacterPreview m_P1Preview;

    [SerializeField]
    private CharacterPreview m_P2Preview;
    
    [SerializeField]
    private Transform m_P1ScrollButtonsContainer;
    
    [SerializeField]
    private Transform m_P2ScrollButtonsContainer;
    #endregion

    #region Scroller Components
    /// <summary>
    /// Both device variants are serialized. UIElementsAdjustments copies one pair into
    /// m_P1SelectScrollCtrl and m_P2SelectScrollCtrl and deactivates the other pair.
    /// </summary>
    [SerializeField]
    [Header("Scroller Components")]
    private GGTCharacterScrollController m_P1SelectScrollCtrl_iPhone;

    [SerializeField]
    private GGTCharacterScrollController m_P2SelectScrollCtrl_iPhone;

    [SerializeField]
    private GGTCharacterScrollController m_P1SelectScrollCtrl_iPad;

    [SerializeField]
    private GGTCharacterScrollController m_P2SelectScrollCtrl_iPad;
    #endregion

    #region Lighting and VFX

    [Header("Lighting and VFX")]
    [SerializeField]
    private AmbientLightController m_AmbientLightController; // Controls change in shader based on current character

    #endregion


    #endregion

    #region Flow Options
    /// <summary>
    /// When false, CheckConfirmStatus goes straight on to track selection as soon as both players
    /// confirm, and the proceed button is never shown.
    /// </summary>
    [Header("Flow Options")]
    [SerializeField]
    private bool m_ShowProceedButton = false;
    #endregion

    #region Trial

    [Header("Trial")]

    [SerializeField]
    protected MeshRenderer m_StillFrameRenderer;

    [SerializeField]
    protected MeshRenderer m_TrialVideoRenderer;

    [SerializeField]
    protected Transform m_TrialContainer;

    [SerializeField]
    protected TrackSelectionVideoController m_MultiplayerVideoController;

    [SerializeField]
    protected LocalizedText m_TrialLocalizedText;

    [SerializeField]
    protected UIButton m_TrialButton;

    [SerializeField]
    protected UIButton m_TrialCloseButton;

    #endregion

    /// <summary>
    /// These are the active controllers. They stay null until UIElementsAdjustments runs in
    /// OnViewLoaded, and the confirm, VO and more-apps handlers all rely on them being set.
    /// </summary>
    private GGTCharacterScrollController m_P1SelectScrollCtrl;
    private GGTCharacterScrollController m_P2SelectScrollCtrl;
    /// <summary>
    /// Private copy of the still-frame renderer's material, so the per-frame mask vector does not
    /// change the shared asset. OnDestroy destroys it.
    /// </summary>
    protected Material m_StillFrameRenderMaterial;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // Cancels and clears touches, so no input carried over from the previous view reaches this
        // screen's controls.
        SingletonComponent<TouchManager>.Instance.CancelAllTouches();
        SingletonComponent<TouchManager>.Instance.Clear();

        ApplicationServices.Instance.GameStatusService.GameMode = GameEnums.eGameModes.TWO_PLAYERS;

        // Swaps the renderer onto a fresh copy before Update starts writing _MaskCenter into it.
        m_StillFrameRenderMaterial = new Material(m_StillFrameRenderer.sharedMaterial);
        m_StillFrameRenderer.sharedMaterial = m_StillFrameRenderMaterial;

        // Register to MoreAppsManager
        if (!MoreAppsManager.IsInstanceNull)
        {
            // Both handlers are removed again in OnDestroy. Between these two events the view's
            // controls are disabled.
            MoreAppsManager.Instance.OnMoreAppsFinished += OnMoreAppsClosed;
            MoreAppsManager.Instance.OnMoreAppsOpening += OnMoreAppsOpening;
        }

        // Must run before anything that uses m_P1SelectScrollCtrl or m_P2SelectScrollCtrl,
        // including the VO callback and the confirm subscriptions.
        UIElementsAdjustments();

        // Start character select music
        if (!AudioManager.Instance.IsPlayingMusic || FlowManager.Instance.LastActiveViewKey == "CARD_EVOLUTION")
        {
            // Music restarts only when nothing is playing or when the view is entered from
            // CARD_EVOLUTION. Otherwise the running track carries on.
            ApplicationServices.Instance.AudioService.PlayMusic("GGT2_Music_MainMenu", true, true);
        }

        // Character View is loaded now
        PlayViewLoadedVO();

        // Clear character selection for rebinding on controllers
        ApplicationServices.Instance.GameStatusService.TrainData1 = null;
        // Both selections are cleared, so neither player starts with a train bound from an earlier
        // session of this screen.
        ApplicationServices.Instance.GameStatusService.TrainData2 = null;

        if (m_BackButton != null)
        {
            m_BackButton.ButtonFiredResponse += OnBackButtonFired;
            // The global back action uses the same handler. OnTrackSelectionButtonFired and
            // OnTrialButtonFired set it to null so it cannot leave the view mid-transition.
            FlowManager.Instance.OnBackButtonPressed = OnBackButtonFired;
        }

        if (m_TrackSelectionButton != null)
        {
            // The proceed button stays hidden until CheckConfirmStatus sees both players
            // confirmed, and only when m_ShowProceedButton is true.
            m_TrackSelectionButton.gameObject.SetActive(false);
            m_TrackSelectionButton.ButtonFiredResponse += OnTrackSelectionButtonFired;
        }

        // Disable the character previews
        if (m_P1Preview != null)
        {
            m_P1Preview.gameObject.SetActive(false);
        }
        if (m_P2Preview != null)
        {
            m_P2Preview.gameObject.SetActive(false);
        }

        if (m_AmbientLightController != null)
        {
            m_AmbientLightController.Initialize();
        }

        // Loaded here and released in OnViewClosed through UnloadAllTrainResources.
        ApplicationServices.Instance.TrainResourcesService.LoadAllTrainResources();

        // Shows the more-apps button here. SetupTrialPopup hides it when the popup is shown, and
        // CheckConfirmStatus hides it immediately once both players lock in.
        MoreAppsManager.Instance.ShowMoreAppsButton("CharacterSelection", "Prefabs/MoreApps/CharacterSelection_MoreAppsAnchor");

        // Show interstitial ads if first loading the view
        if (FlowManager.Instance.LastActiveViewKey == "GAME_SCENE" && ApplicationServices.Instance.ChartBoostEnabled)
        {
            // The interstitial is shown only when returning from GAME_SCENE and the ads flag is
            // on.
            Landano.Advertisements.AdvertisementHelper.ShowInterstitial("CharacterSelection");
        }

        SetupTrialPopup();
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();
        ApplicationServices.Instance.TrainResourcesService.UnloadAllTrainResources();
    }

    protected void Update()
    {
        // The video controller's material copy can be null before the controller creates it, so
        // each material is checked separately. The position is pushed every frame so the mask
        // follows the renderer as it moves.
        if (m_MultiplayerVideoController.VideoMaterialCopy != null)
        {
            m_MultiplayerVideoController.VideoMaterialCopy.SetVector(MASK_POSITION_NAME, new Vector4(m_TrialVideoRenderer.transform.position.x, m_TrialVideoRenderer.transform.position.y, m_TrialVideoRenderer.transform.position.z, 0));
        }

        if (m_StillFrameRenderMaterial != null)
        {
            m_StillFrameRenderMaterial.SetVector(MASK_POSITION_NAME, new Vector4(m_TrialVideoRenderer.transform.position.x, m_TrialVideoRenderer.transform.position.y, m_TrialVideoRenderer.transform.position.z, 0));
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unregister from MoreAppsManager
        if (!MoreAppsManager.IsInstanceNull)
        {
            MoreAppsManager.Instance.OnMoreAppsFinished -= OnMoreAppsClosed;
            MoreAppsManager.Instance.OnMoreAppsOpening -= OnMoreAppsOpening;
        }

        if (m_BackButton != null)
        {
            m_BackButton.ButtonFiredResponse -= OnBackButtonFired;
        }

        if (m_TrackSelectionButton != null)
        {
            m_TrackSelectionButton.ButtonFiredResponse -= OnTrackSelectionButtonFired;
        }

        if (m_P1SelectScrollCtrl != null)
        {
            // Removed again here because OnTrackSelectionButtonFired may already have
            // unsubscribed. Removing a handler that is not attached has no effect.
            m_P1SelectScrollCtrl.OnConfirmAction -= CheckConfirmStatus;
        }
        if (m_P2SelectScrollCtrl != null)
        {
            m_P2SelectScrollCtrl.OnConfirmAction -= CheckConfirmStatus;
        }

        if (m_AmbientLightController != null)
        {
            m_AmbientLightController.CleanUp();
        }

        if (m_TrialButton != null)
        {
            m_TrialButton.ButtonFiredResponse -= OnTrialButtonFired;
        }
        if (m_TrialCloseButton != null)
        {
            m_TrialCloseButton.ButtonFiredResponse -= OnTrialCloseButtonFired;
        }

        if (m_StillFrameRenderMaterial != null)
        {
            Destroy(m_StillFrameRenderMaterial);
        }
    }

    private void OnTrackSelectionButtonFired()
    {
        // Clears the global back handler first, so a back press during the delay cannot pull the
        // flow elsewhere.
        FlowManager.Instance.OnBackButtonPressed = null;
        // Unsubscribe to confirm action so it won't toggle when it's concluded
        if (m_P1SelectScrollCtrl != null && m_P2SelectScrollCtrl != null)
        {
            // Disable ability to undo confirmation and scrolling
            m_P1SelectScrollCtrl.OnConfirmAction -= CheckConfirmStatus;
            // Unsubscribing here stops a later confirm toggle from calling CheckConfirmStatus
            // again and re-entering this method.
            m_P2SelectScrollCtrl.OnConfirmAction -= CheckConfirmStatus;

            m_P1SelectScrollCtrl.DisableScrolling();
            m_P2SelectScrollCtrl.DisableScrolling();

            // Disable Back Button During transition
            m_BackButton.SetEnabled(false);

            // The flow advances only when both controllers hold a train card. Otherwise scrolling
            // and the back button stay disabled with no transition.
            if (m_P1SelectScrollCtrl.TrainCard != null && m_P2SelectScrollCtrl.TrainCard != null)
            {
                // Builds "P1ID,P2ID" from the two enum values, for example "A,B" when player 1
                // picked A and player 2 picked B.
                string trains = string.Concat(m_P1SelectScrollCtrl.TrainCard.TrainID, ",", m_P2SelectScrollCtrl.TrainCard.TrainID);
                
                Telemetry.Character_SelectionMulti(trains);
                // Short delay to allow animations to complete
                DelayCall.BySeconds(FLOW_PROCEED_DELAY, delegate ()
                {
                    // Runs after FLOW_PROCEED_DELAY (1.5 seconds), once the confirm animations
                    // have had time to play.
                    FlowManager.Instance.TriggerAction("GO_TO_TRACK_SELECTION");
                });
            }
        }
    }

    private void OnBackButtonFired()
    {
        // Back to Select Trains view
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
    }

    /*
     * Function: CheckConfrimStatus
     * task: Check the status of confirmation for both players then
     *       turn on preview pedestals and selected train tube etc
     */
    public void CheckConfirmStatus()
    {
        // Player 1
        if (m_P1SelectScrollCtrl.IsPlayerConfirmed && m_P1Preview != null)
        {
            // Loads the confirmed train card's ID into the preview. The else branch hides the
            // preview again when that player un-confirms.
            m_P1Preview.gameObject.SetActive(true);
            m_P1Preview.LoadTrain(m_P1SelectScrollCtrl.TrainCard.TrainID);
        }
        else if (m_P1Preview != null)
        {
            m_P1Preview.gameObject.SetActive(false);
        }

        // Player 2
        if (m_P2SelectScrollCtrl.IsPlayerConfirmed && m_P2Preview != null)
        {
            m_P2Preview.gameObject.SetActive(true);
            m_P2Preview.LoadTrain(m_P2SelectScrollCtrl.TrainCard.TrainID);
        }
        else if (m_P2Preview != null)
        {
            m_P2Preview.gameObject.SetActive(false);
        }

        // Both are locked(both slot pedestals show train tubes)
        if (m_P1SelectScrollCtrl.IsPlayerConfirmed && m_P2SelectScrollCtrl.IsPlayerConfirmed)
        {
            // Once both are locked, the scroll buttons and the more-apps button are hidden so
            // neither player can change a pick.
            m_P1ScrollButtonsContainer.gameObject.SetActive(false);
            m_P2ScrollButtonsContainer.gameObject.SetActive(false);
            MoreAppsManager.Instance.HideMoreAppsButtonImmediately();

            if (m_ShowProceedButton)
            {
                // Conclude the proceed arrow is ON
                m_TrackSelectionButton.gameObject.SetActive(true);
            }
            else
            {
                // Disable locked player input
                m_P1SelectScrollCtrl.SetButtonsEnabled(false);
                m_P2SelectScrollCtrl.SetButtonsEnabled(false);

                // Auto-proceed path. It calls the same handler as the proceed button, which
                // unsubscribes both confirm events and schedules the flow action.
                OnTrackSelectionButtonFired();
            }

            // Disable touching
            SingletonComponent<TouchManager>.Instance.CancelAllTouches();
        }
        else
        {
            // Not both are locked so turn off the arrow
            m_TrackSelectionButton.gameObject.SetActive(false);

            // One of the players is not confirmed yet so update the characters that are unavailable
            m_P1SelectScrollCtrl.RefreshUnavailableTrain();
            // Runs on every confirm change that leaves at least one player unconfirmed. Each
            // controller refreshes its unavailable trains.
            m_P2SelectScrollCtrl.RefreshUnavailableTrain();
        }
    }


    protected void OnMoreAppsClosed()
    {
        // Enable all buttons
        m_P1SelectScrollCtrl.SetButtonsEnabled(true);
        m_P2SelectScrollCtrl.SetButtonsEnabled(true);
        // Sets the field directly instead of calling SetEnabled, matching OnMoreAppsOpening, which
        // set it to false.
        m_TrackSelectionButton.m_IsEnabled = true;
        m_BackButton.m_IsEnabled = true;
        // Restores the touch limit of 5 that OnMoreAppsOpening lowered to 1 while the overlay was
        // open.
        SingletonComponent<TouchManager>.Instance.MaxTouchesCount = 5;
    }

    protected void OnMoreAppsOpening()
    {
        // Disable all buttons
        m_P1SelectScrollCtrl.SetButtonsEnabled(false);
        m_P2SelectScrollCtrl.SetButtonsEnabled(false);
        m_TrackSelectionButton.m_IsEnabled = false;
        m_BackButton.m_IsEnabled = false;
        SingletonComponent<TouchManager>.Instance.MaxTouchesCount = 1;
    }

    #region VO Methods

    private void PlayViewLoadedVO()
    {
        // A non-empty saved foil-upsell character name selects the foil upsell VO. An empty name
        // selects the plain character-select VO.
        string viewLoadedID = CharactersService.GetFoilUpSellCharacterName() == string.Empty ? "CHAR_SELECT_ACCESSED" : "CARD_EVOLUTION_FOIL_UPSELL";

        VOController.StopAllVoiceOvers();
        VOController.PlayVoiceOverQueuedOnce(viewLoadedID, delegate (TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource obj)
        {
            // The controllers' character VOs stay off until the view-loaded VO finishes, when this
            // callback fires.
            m_P1SelectScrollCtrl.EnableVOs = true;
            m_P2SelectScrollCtrl.EnableVOs = true;
            // Reset the foil evolution if the user managed to exit the view within the vo.
            if (CharactersService.GetFoilUpSellCharacterName() != string.Empty)
            {
                // Clears the saved name, so the next load of this view picks CHAR_SELECT_ACCESSED
                // again.
                SaveManager.Instance.Save("FOIL_UPSELL_CHARACTER_NAME", string.Empty);
            }
        });
    }

    #endregion

    private void UIElementsAdjustments()
    {
        if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD)
        {
            // Assign IPAD scroller control
            m_P1SelectScrollCtrl = m_P1SelectScrollCtrl_iPad;
            m_P2SelectScrollCtrl = m_P2SelectScrollCtrl_iPad;
            m_P1SelectScrollCtrl_iPhone.gameObject.SetActive(false);
            m_P2SelectScrollCtrl_iPhone.gameObject.SetActive(false);

            if (m_BackButton != null)
            {
                // On iPad the back and trial buttons are scaled to 90% in x and y, with z
                // unchanged.
                GenericFunctions.MultiplyLocalScale(m_BackButton.gameObject, 0.9f, 0.9f, 1);
            }

            if (m_TrialButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_TrialButton.gameObject, 0.9f, 0.9f, 1);
            }
        }
        else if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPHONE)
        {
            // Enable IPHONE scroller control
            m_P1SelectScrollCtrl = m_P1SelectScrollCtrl_iPhone;
            m_P2SelectScrollCtrl = m_P2SelectScrollCtrl_iPhone;
            m_P1SelectScrollCtrl_iPad.gameObject.SetActive(false);
            m_P2SelectScrollCtrl_iPad.gameObject.SetActive(false);
        }
        // Activates whichever pair was just chosen, even if it was disabled in the scene.
        m_P1SelectScrollCtrl.gameObject.SetActive(true);
        m_P2SelectScrollCtrl.gameObject.SetActive(true);

        // Only player 2's controller receives the trial flag.
        m_P2SelectScrollCtrl.SetTrialActive(ABTestConfiguration.IsAnyTrainAvailableForTrial());

        // Initialize player 1 ctrl with no locked train
        m_P1SelectScrollCtrl.Initialize(new GameEnums.eTrainIDs[] { }); // initialize array with no locked train

        // Only set lorvolia as locked if no train was purchased, the A/B player variable says to lock and trials are available
        if (!LorvoliaStoreUtility.HasUserPurchasedTrain && ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN && ABTestConfiguration.TWO_PLAYERS_TRIAL_COUNT > 0)
        {
            // LORVOLIA is locked for player 2 only when no train was purchased, the lock flag is
            // set and the trial count is above zero. For example, with a count of 3 it is locked,
            // and with a count of 0 it is not.
            m_P2SelectScrollCtrl.Initialize(new GameEnums.eTrainIDs[] { GameEnums.eTrainIDs.LORVOLIA });
        }
        else
        {
            m_P2SelectScrollCtrl.Initialize(new GameEnums.eTrainIDs[] { });
        }

        // Subscribe to confirm action to know when character VO has concluded and show preview
        m_P1SelectScrollCtrl.OnConfirmAction += CheckConfirmStatus;
        // These subscriptions are removed in OnTrackSelectionButtonFired and again in OnDestroy.
        m_P2SelectScrollCtrl.OnConfirmAction += CheckConfirmStatus;
    }

    private void SetupTrialPopup()
    {
        List<GGTTrainDataItem> trains = ApplicationServices.Instance.GameStatusService.TrainCollection.m_Trains;
        // Counts a train as purchased if any non-null entry other than LORVOLIA is unlocked.
        bool hasPurchasedTrain = trains.Exists(t => t != null && t.TrainID != GameEnums.eTrainIDs.LORVOLIA && t.Unlocked);
        bool trialIsOff = ABTestConfiguration.TWO_PLAYERS_LOCK_DUPLICATE_TRAIN && !hasPurchasedTrain;
        bool isTrialOver = ABTestConfiguration.IsTrialOver();

        //   Show the upselling popup if:
        //   - The trial is off AND
        //   - (The trail count is over OR The trial count is zero)
        bool showMultiplayerTrialPopup = trialIsOff && ( isTrialOver || ABTestConfiguration.TWO_PLAYERS_TRIAL_COUNT == 0);

        // For example, with the lock flag on, no other unlocked train and a trial count of 0, the
        // popup shows. With the lock flag off, it never shows.
        m_TrialContainer.gameObject.SetActive(showMultiplayerTrialPopup);

        // Telemetry depends only on the trial being over, not on whether the popup is shown.
        if (isTrialOver && !SaveManager.Instance.Load(TRIAL_OVER_TELEMETRY_SENT_SAVE_KEY, false))
        {
            // Send multi trial over message to telemetry
            Telemetry.Multi_Trial_Completed();
            SaveManager.Instance.Save(TRIAL_OVER_TELEMETRY_SENT_SAVE_KEY, true);
        }

        if (showMultiplayerTrialPopup)
        {
            // The video plays only while the popup is shown. Update then keeps its material's mask
            // centre on the renderer.
            VideoResource multiVideoResource = Resources.Load<VideoResource>("Videos/Multiplayer_CharacterSelect");
            m_MultiplayerVideoController.Init(multiVideoResource);
            m_MultiplayerVideoController.Play();

            // A finished trial shows the no-more-trials text. Otherwise, for example when the
            // trial count is 0, the upsell text is shown.
            m_TrialLocalizedText.m_LocalizedKey = isTrialOver ? NO_MORE_TRIALS_TEXT_KEY : MULTIPLAYER_UPSELL_POPUP_TEXT_KEY;
            m_TrialLocalizedText.RefreshText();

            if (!MoreAppsManager.IsInstanceNull)
            {
                MoreAppsManager.Instance.HideMoreAppsButton();
            }

            if (m_TrialButton != null)
            {
                // The trial buttons are subscribed only when the popup is shown. OnDestroy
                // unsubscribes them unconditionally, which is harmless when they were never added.
                m_TrialButton.ButtonFiredResponse += OnTrialButtonFired;
            }
            if (m_TrialCloseButton != null)
            {
                m_TrialCloseButton.ButtonFiredResponse += OnTrialCloseButtonFired;
            }

            if (ApplicationServices.Instance.AudioService.CanPlayOncePerSessionVO("TITLESCREEN_MULTI_LOCKED_ALT"))
            {
                // Plays at most once per game session, because the VO is recorded right after it
                // is queued.
                VOController.PlayVoiceOverQueuedOnce("TITLESCREEN_MULTI_LOCKED_ALT");
                ApplicationServices.Instance.AudioService.AddToOncePerGameSessionVOs("TITLESCREEN_MULTI_LOCKED_ALT");
            }
        }
    }

    private void OnTrialButtonFired()
    {
        FlowManager.Instance.OnBackButtonPressed = null;
        // The back handler is cleared before leaving for the store, as in
        // OnTrackSelectionButtonFired.
        FlowManager.Instance.TriggerAction("GO_TO_STORE");
    }

    private void OnTrialCloseButtonFired()
    {
        // Only hides the container. The selection controls underneath stay as they were.
        m_TrialContainer.gameObject.SetActive(false);
    }
}
