/*
 * Shows a preview of one train from the collection and restores the collection screen when closed.
 * SetActive passes the train to PreviewTrain, whose setter loads the 3D preview, the camera depth
 * and the edit-stats button. SetActive then shows the overlay, hides the back and more-apps
 * buttons, plays the train's voice-over, sets the title and takes over the back action.
 * OnCloseButtonFired undoes these steps and raises OnPreviewClose. The edit-stats button opens a
 * stats panel, closes the overlay and later relays the panel's proceed as
 * OnEditableCharacterStatsPanelClosed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.MoreApps;

public class GGTTrainPreviewOverlay : MonoBehaviour
{
    private const string DEFAULT_TITLE_KEY = "TXT_COLLECTION";
    private const string LAYER_MASK_NAME_DEFAULT = "Default";
    private const string LAYER_MASK_NAME_GUI = "GUI";
    private const string EDITABLE_STATS_PANEL_PREFAB_PATH = "Prefabs/UI/CharacterStatsEditablePanel";
    
    [Header("UI Components")]
    [SerializeField]
    private UIButton m_BackButton;
    [SerializeField]
    private UIButton m_CloseButton;
    [SerializeField]
    private UIButton m_WhistleButton;
    [SerializeField]
    private BoundedText m_Title;
    [SerializeField]
    private UIButton m_EditStatsButton; 

    [Header("Train Preview")]
    [SerializeField]
    private CharacterPreview m_ChrPreview = null;
    [SerializeField]
    private Transform m_TrainPreviewCamera;
    
    private GGTTrainDataItem m_Train;
    private bool m_IsTitleActive;
    private string m_LocalizedDefaultTitle;
    /// <summary>
    /// Recorded in Init. PreviewTrainSetup restores x from it when the edit button shows, so a
    /// setup before Init would use zero.
    /// </summary>
    private Vector3 m_InitialWhistleButtonLocalPosition = Vector3.zero;

    // Events
    private event Action m_OnPreviewOpen = null;
    private event Action m_OnPreviewClose = null;
    private event Action<GameEnums.eTrainIDs> m_OnEditableCharacterStatsPanelClosed = null;

    /// <summary>
    /// Stopped and cleared while the preview is open, and played again on close.
    /// </summary>
    public List<ParticleSystem> m_CardFlipParticleSystems = new List<ParticleSystem>();

    #region Properties
    public GGTTrainDataItem PreviewTrain
    {
        set
        {
            // A null train is ignored, so the previous train and its setup stay in place.
            if (value != null)
            {
                m_Train = value;
                PreviewTrainSetup();
            }
        }
        get
        {
            return m_Train;
        }
    }
    #endregion

    #region Events
    public event Action OnPreviewOpen
    {
        add
        {
            // Removing before adding keeps a handler subscribed at most once, however often it is
            // added. The other two events follow the same pattern.
            m_OnPreviewOpen -= value;
            m_OnPreviewOpen += value;
        }
        remove
        {
            m_OnPreviewOpen -= value;
        }
    }

    public event Action OnPreviewClose
    {
        add
        {
            m_OnPreviewClose -= value;
            m_OnPreviewClose += value;
        }
        remove
        {
            m_OnPreviewClose -= value;
        }
    }

    public event Action<GameEnums.eTrainIDs> OnEditableCharacterStatsPanelClosed
    {
        add
        {
            m_OnEditableCharacterStatsPanelClosed -= value;
            m_OnEditableCharacterStatsPanelClosed += value;
        }
        remove
        {
            m_OnEditableCharacterStatsPanelClosed -= value;
        }
    }



    #endregion

    #region Init Methods
    public void Init()
    {
        // Init buttons
        if (m_CloseButton != null)
        {
            m_CloseButton.ButtonFiredResponse += OnCloseButtonFired;
        }

        if (m_WhistleButton != null)
        {
            m_WhistleButton.ButtonFiredResponse += OnWhistleButtonFired;
            m_InitialWhistleButtonLocalPosition = m_WhistleButton.transform.localPosition;
        }

        // Cache default title
        if(m_Title != null)
        {
            // Stored so that closing can restore the default collection title after a train name
            // has replaced it.
            m_LocalizedDefaultTitle = LocalizationManager.Instance.GetLocalizedString(DEFAULT_TITLE_KEY);
            m_Title.UpdateText(m_LocalizedDefaultTitle);
        }

        // Load edit stats components
        if (m_EditStatsButton != null)
        {
            m_EditStatsButton.ButtonFiredResponse += OnEditStatsButtonFired;
        }

        UIElementsAdjustments();
    }

    protected void OnDestroy()
    {
        // Clean up events
        if (m_CloseButton != null)
        {
            m_CloseButton.ButtonFiredResponse -= OnCloseButtonFired;
        }
        // Unsubscribe back button
        FlowManager.Instance.OnBackButtonPressed -= OnCloseButtonFired;

        if (m_WhistleButton != null)
        {
            m_WhistleButton.ButtonFiredResponse -= OnWhistleButtonFired;
        }

        if (m_EditStatsButton != null)
        {
            m_EditStatsButton.ButtonFiredResponse -= OnEditStatsButtonFired;
        }

        // Clearing the backing delegates releases every outside subscriber.
        m_OnPreviewClose = null;
        m_OnPreviewOpen = null;
        m_OnEditableCharacterStatsPanelClosed = null;
    }
    #endregion

    #region UI Button Callback
    private void OnCloseButtonFired()
    {
        AudioManager.Instance.PlaySFX("GGT2_UI_GenericButton", false, 0.0f, 1.0f);

        // Close the overlay
        gameObject.SetActive(false);


        // Reset back button status
        if (m_BackButton != null)
        {
            m_BackButton.gameObject.SetActive(true);
        }

        if(m_Title != null)
        {
            // Reset title
            m_Title.UpdateText(m_LocalizedDefaultTitle);
            // Restores the visibility the title had before SetTitle forced it on.
            m_Title.gameObject.SetActive(m_IsTitleActive);
            // GetMask returns a bitmask with one bit set at the layer's index, and log base 2
            // turns it back into that index. Default is layer 0, so mask 1 gives 0, and a layer 5
            // would give mask 32 and 5.
            m_Title.gameObject.layer = (int)Mathf.Log(LayerMask.GetMask(LAYER_MASK_NAME_DEFAULT), 2);
        }

        foreach(ParticleSystem system in m_CardFlipParticleSystems)
        {
            system.Play();
        }

        VOController.StopAllVoiceOvers();

        MoreAppsManager.Instance.ShowMoreAppsButton("CardCollection", "Prefabs/MoreApps/CardCollection_MoreAppsAnchor", null);

        // Unsubscribe back button
        FlowManager.Instance.OnBackButtonPressed -= OnCloseButtonFired;

        if (m_OnPreviewClose != null)
        {
            m_OnPreviewClose();
        }
    }

    private void OnWhistleButtonFired()
    {
        // Does nothing while the whistle button reports itself disabled or no preview is assigned.
        if(m_WhistleButton.m_IsEnabled && m_ChrPreview != null)
        {
            m_ChrPreview.PlayWhistle();
        }
    }

    private void OnEditStatsButtonFired()
    {
        // Created under the overlay's parent rather than the overlay, so it stays visible after
        // OnCloseButtonFired deactivates this object.
        CharacterStatsEditablePanel panel = Instantiate(Resources.Load<CharacterStatsEditablePanel>(EDITABLE_STATS_PANEL_PREFAB_PATH), transform.parent);
        panel.Init(m_Train.TrainID);
        panel.ShowPanel();
        // The panel's proceed action is relayed with its train ID through
        // OnEditableStatsProceedPressed.
        panel.OnProceedAction += OnEditableStatsProceedPressed;

        // We can close the overlay now
        OnCloseButtonFired();
    }
    #endregion

    #region Logic
    /// <summary>
    /// Does nothing while the game is paused. Otherwise the train is set first so m_Train is ready
    /// for the voice-over and title steps, and a null argument keeps the previous train. The back
    /// action is assigned with =, replacing any existing handler until close removes it.
    /// </summary>
    public void SetActive(GGTTrainDataItem previewTrain)
    {
        // Not allow preview while trying to pause the game
        if (!PauseManager.Instance.IsPaused)
        {
            // Setup card preview based on provided train data
            PreviewTrain = previewTrain;


            gameObject.SetActive(true);

            // Back button should not be available as this overlay does not close when user press it
            if (m_BackButton != null)
            {
                m_BackButton.gameObject.SetActive(false);
            }

            foreach (ParticleSystem system in m_CardFlipParticleSystems)
            {
                system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }

            VOController.StopAllVoiceOvers();

            // Play train vo
            if (m_Train != null)
            {
                // Play store vo if there is one, otherwise train vo
                string voDialogueName = string.Empty;
                // Short-circuit evaluation picks the store voice-over when the train has one and
                // falls back to the train's own voice-over. If neither exists, nothing plays.
                if (GameConstants.TRAIN_IDS_TO_STORE_VO.TryGetValue(m_Train.TrainID, out voDialogueName) ||
                    VOUtilities.TRAIN_IDS_TO_VO_NAME.TryGetValue(m_Train.TrainID, out voDialogueName))
                {
                    VOController.PlayVoiceOver(voDialogueName, null, 1f, string.Empty, null);
                }
            }

            SetTitle();

            MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);

            // On preview open delegate
            if (m_OnPreviewOpen != null)
            {
                m_OnPreviewOpen();
            }

            // Subscribe back button to close the overlay
            FlowManager.Instance.OnBackButtonPressed = OnCloseButtonFired;
        }
    }

    public void SetTitle()
    {
        // Set title font size
        if(m_Title != null && m_Train != null)
        {
            // Records whether the title was showing so close can restore it, then forces the title
            // visible on the GUI layer.
            m_IsTitleActive = m_Title.gameObject.activeInHierarchy;
            m_Title.gameObject.SetActive(true);
            m_Title.gameObject.layer = (int)Mathf.Log(LayerMask.GetMask(LAYER_MASK_NAME_GUI), 2);

            // Looked up by indexer, so every train ID that reaches here needs an entry in
            // TRAIN_IDS_TO_LOCALIZED_FULL_NAME_KEY.
            string localizedString = LocalizationManager.Instance.GetLocalizedString(GameConstants.TRAIN_IDS_TO_LOCALIZED_FULL_NAME_KEY[m_Train.TrainID]);
            m_Title.UpdateText(localizedString);
        }
    }

    private void PreviewTrainSetup()
    {
        // Setup character preview
        if(m_ChrPreview != null)
        {
            m_ChrPreview.LoadTrain(m_Train.TrainID);
        }

        // Setup depth based on its character position 
        if (m_TrainPreviewCamera != null)
        {
            // Only z changes, taken from the train's entry in the preview depth table; x and y are
            // kept.
            m_TrainPreviewCamera.position = new Vector3(m_TrainPreviewCamera.position.x, m_TrainPreviewCamera.position.y, GameConstants.TRAIN_IDS_TO_TRAIN_PREVIEW_DEPTH_OFFSET[m_Train.TrainID]);
        }

        // Can we edit stats?
        CharacterDatas.CharacterData characterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Train.TrainID);
        // Editable when at least one of acceleration, boost or starting speed is above zero and
        // the evolution is not FOIL. With all three at 0, the button is hidden whatever the
        // evolution.
        bool canEditStats = (characterData.CurrentAccelerationStat > 0 ||
                                characterData.CurrentBoostStat > 0 ||
                                characterData.CurrentStartingSpeedStat > 0) &&
                            characterData.GetCurrentCharacterEvolution() != CharacterCard.eCharacterEvolution.FOIL;
        m_EditStatsButton.gameObject.SetActive(canEditStats);
        
        // Need to adjust whistle position a little bit when edit button is showing
        Vector3 whistleLocalPosition = m_WhistleButton.transform.localPosition;
        // When the edit button is shown, the whistle returns to its recorded x; when it is hidden,
        // the whistle moves to x 0. Y and z are kept.
        whistleLocalPosition.x = canEditStats ? m_InitialWhistleButtonLocalPosition.x : 0;
        m_WhistleButton.transform.localPosition = whistleLocalPosition;
    }

    private void OnEditableStatsProceedPressed(GameEnums.eTrainIDs trainID)
    {
        if (m_OnEditableCharacterStatsPanelClosed!= null)
        {
            m_OnEditableCharacterStatsPanelClosed(trainID);
        }
    }

    private void UIElementsAdjustments()
    {
        // On iPad only, shrinks the close button to 90 percent in x and y.
        if(GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD && m_CloseButton != null)
        {
            // The close button gets cut off on the iPad, so need this extra adjustment
            GenericFunctions.MultiplyLocalScale(m_CloseButton.gameObject, 0.9f, 0.9f, 1);
        }
    }
    #endregion
}
