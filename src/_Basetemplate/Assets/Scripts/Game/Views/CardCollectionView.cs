/*
 * Drives the card collection screen. On load it picks the device-specific scroller and back-button
 * layout and wires the back button and Android back handler. It also sets up the train preview
 * overlay, queues voice lines depending on whether cards need flipping, and shows a more-apps
 * button. Opening the preview detaches the Android back handler and closing it reattaches it.
 * Closing its stats panel refreshes the matching card. Closing the view unloads train resources,
 * and destruction kills the camera shake and unhooks the handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

public class CardCollectionView : View
{
    [System.Serializable]
    public class ZoomPosition
    {
        public CardCollectionView.eCardZoomPositions m_Position;
        public bool m_IsFree = false;
        public Transform m_LocationAnchor;

        public int m_AlternativeIdOffset;
        public int AlternativeId { get { return m_AlternativeId; } }

        private int m_AlternativeId;

        /// <summary>
        /// An original id of 0 stays 0; any other gets the offset, so original 5 with offset 10
        /// gives 15.
        /// </summary>
        public void SetAlternativeId(int original)
        {
            m_AlternativeId = (original == 0) ? 0 : original + m_AlternativeIdOffset;
        }
    }

    public enum eCardZoomPositions
    {
        NONE = 0,
        TOP_LEFT = 1,
        TOP_MIDDLE = 2,
        TOP_RIGHT = 3,
        BOTTOM_LEFT = 4,
        BOTTOM_MIDDLE = 5,
        BOTTOM_RIGHT = 6
    }

    [Header("UI Components")]
    [SerializeField]
    private UIButton m_BackButton;
    [SerializeField]
    private Transform m_BackButton_iPhoneAnchor;

    [Header("Scroller Components")]
    [SerializeField]
    private GGTCardScrollController m_CardCollectionCtrl_iPad;
    [SerializeField]
    private GGTCardScrollController m_CardCollectionCtrl_iPhone;
    /// <summary>
    /// Chosen in UIElementsAdjustments; stays null for a device type other than iPad or iPhone.
    /// </summary>
    private GGTCardScrollController m_CardCollectionCtrl;

    [Header("Touch Components")]
    [SerializeField]
    private BoxCollider m_ScrollTouchCollider_iPad;
    [SerializeField]
    private BoxCollider m_ScrollTouchCollider_iPhone;
    [SerializeField]
    private BoxCollider m_UISlideCollider_iPad;
    [SerializeField]
    private BoxCollider m_UISlideCollider_iPhone;

    [Header("Train Preview")]
    [SerializeField]
    private GGTTrainPreviewOverlay m_TrainPreviewOverlay;

    [Header("Card Zoom Anchors")]
    [SerializeField]
    public List<ZoomPosition> m_CardZoomPositions = new List<ZoomPosition>();
    private Tweener m_CameraShakeTweener;

    public GGTTrainPreviewOverlay TrainPreviewOverlay
    {
        get { return m_TrainPreviewOverlay; }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        // Base handling runs first, before any view-specific setup.
        base.OnViewLoaded(parameters);

        // --- ui adjustments
        if (m_CardCollectionCtrl_iPad != null && m_CardCollectionCtrl_iPhone != null)
        {
            // Runs only when both scrollers are assigned, since each device branch deactivates the
            // other one.
            UIElementsAdjustments();
        }

        // --- back button
        if (m_BackButton != null)
        {
            // don't use the View.OnCloseButtonFired()
            m_BackButton.ButtonFiredResponse += OnBackButtonFired;
        }

        // --- register the back function for Android
        RegisterAndriodBackFunction();

        // --- train preview
        if (m_TrainPreviewOverlay != null)
        {
            m_TrainPreviewOverlay.Init();

            // While the preview is open, the Android back button no longer returns to the main
            // menu; closing the preview restores it.
            m_TrainPreviewOverlay.OnPreviewOpen += RemoveAndroidBackFunction;
            m_TrainPreviewOverlay.OnPreviewClose += RegisterAndriodBackFunction;

            // Closing the stats panel passes the edited train id so only that card's stats are
            // redrawn.
            m_TrainPreviewOverlay.OnEditableCharacterStatsPanelClosed += RefreshCardStats;

            // Hidden right after Init, so the overlay starts closed.
            m_TrainPreviewOverlay.gameObject.SetActive(false);
        }

        // --- voice over
        if (ApplicationServices.Instance.GameStatusService.TrainCollection.CardsNeedFlipping())
        {
            // Both branches clear current voice overs and queue the same opening line; the second
            // line depends on whether any cards still need flipping.
            VOController.StopAllVoiceOvers();
            VOController.PlayVoiceOverQueuedOnce("COLLECTION_ACCESSED_1");
            VOController.PlayVoiceOverQueuedOnce("COLLECTION_NEW_CARDS");
        }
        else
        {
            VOController.StopAllVoiceOvers();
            VOController.PlayVoiceOverQueuedOnce("COLLECTION_ACCESSED_1");
            VOController.PlayVoiceOverQueuedOnce("COLLECTION_ACCESSED_2");
        }

        // --- adjust the number of cards flipping flag
        GGTScrollRowItemAnchor.m_NumbersOfFlippingCards = 0;

        // Display more apps button
        TelraTia.MoreApps.MoreAppsManager.Instance.ShowMoreAppsButton("CardCollection", "Prefabs/MoreApps/CardCollection_MoreAppsAnchor", null);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        // Frees train resources loaded while browsing the collection.
        ApplicationServices.Instance.TrainResourcesService.UnloadAllTrainResources();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_CameraShakeTweener != null)
        {
            // Kill with no argument does not complete the shake, so the camera keeps whatever
            // rotation it has.
            m_CameraShakeTweener.Kill();
        }

        if (m_BackButton != null)
        {
            m_BackButton.ButtonFiredResponse -= OnBackButtonFired;
        }

        // --- de-register back function
        RemoveAndroidBackFunction();
    }

    private void OnBackButtonFired()
    {
        // Loads the main menu additively through the flow manager.
        FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU", null, null, LoadSceneMode.Additive);
    }

    public void RegisterAndriodBackFunction()
    {
        // Assignment replaces whatever handler the flow manager held, while
        // RemoveAndroidBackFunction detaches only this one with -=.
        FlowManager.Instance.OnBackButtonPressed = OnBackButtonFired;
    }

    public void RemoveAndroidBackFunction()
    {
        FlowManager.Instance.OnBackButtonPressed -= OnBackButtonFired;
    }

    public void TriggerCameraShake()
    {
        if (m_CameraShakeTweener != null)
        {
            // Completing the running shake before killing it means a new shake never starts from a
            // mid-shake rotation.
            m_CameraShakeTweener.Kill(true);
        }

        Transform cameraTransform = CameraManager.Instance.MainCamera.transform;

        // A 0.5 second shake on z only, up to 3.5 degrees, with vibrato 15 and randomness 90.
        m_CameraShakeTweener = cameraTransform.DOShakeRotation(0.5f, new Vector3(0f, 0f, 3.5f), 15, 90f);
    }

    public void TouchStatusDuringCardFlip(bool status)
    {
    }

    /// <summary>
    /// Performs the UI elements adjustments.
    /// </summary>
    private void UIElementsAdjustments()
    {
        // --- iPads
        if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD)
        {
            // iPad keeps its own scroller and shrinks the back button to 90% on x and y.
            m_CardCollectionCtrl = m_CardCollectionCtrl_iPad;

            m_CardCollectionCtrl_iPhone.gameObject.SetActive(false);

            // back button
            if (m_BackButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_BackButton.gameObject, 0.9f, 0.9f, 1f);
            }
        }

        // --- iPhones
        else if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPHONE)
        {
            m_CardCollectionCtrl = m_CardCollectionCtrl_iPhone;

            m_CardCollectionCtrl_iPad.gameObject.SetActive(false);

            // back button            
            if (m_BackButton_iPhoneAnchor != null)
            {
                // On iPhone the back button moves under its anchor and is centred there, keeping
                // its own z.
                m_BackButton.transform.SetParent(m_BackButton_iPhoneAnchor);
                m_BackButton.transform.localPosition = new Vector3(0, 0, m_BackButton.transform.localPosition.z);
            }
        }

        // --- initialize the card scroller
        if (m_CardCollectionCtrl != null)
        {
            m_CardCollectionCtrl.gameObject.SetActive(true);
            m_CardCollectionCtrl.Initialize();
        }
    }

    private void RefreshCardStats(GameEnums.eTrainIDs trainID)
    {
        // Walks the scroll data rows, skipping those without a built row, and stops at the first
        // row holding a card for the given train.
        for (int i = 0; i < m_CardCollectionCtrl.ScrollItemController.ScrollData.ComponentList.Count; i++)
        {
            GGTScrollDataItem data = m_CardCollectionCtrl.ScrollItemController.ScrollData.ComponentList[i] as GGTScrollDataItem;

            if (data.m_GGTScrollRow != null)
            {
                GGTScrollRowItemAnchor cardAnchor = data.m_GGTScrollRow.GetScrollRowItemAnchor(trainID);

                if (cardAnchor != null)
                {
                    cardAnchor.Card.RefreshStatVisuals();
                    break;
                }
            }
        }
    }


}
