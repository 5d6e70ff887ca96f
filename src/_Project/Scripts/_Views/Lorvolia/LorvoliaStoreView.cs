/*
 * Runs a store screen built on StoreView. On load it prepares the scroll data and controller,
 * remembers the BUFFER_FROM view, wires the back button and the payoff, and snaps either to a
 * requested pack or to the highest-priority purchasable pack. A successful purchase only records
 * the pack ID and sends telemetry. The payoff starts the next time the view gains focus, and when
 * it finishes the store closes. Closing goes through a buffer scene on low-end devices when a
 * return view is known, and otherwise uses the base close.
 */
using TelraTia.StoreFront;
using TelraTia.StoreFront.Views;
using System.Collections.Generic;
using UnityEngine;

public class LorvoliaStoreView : StoreView
{
    #region Constants

    /// <summary>
    /// The value stored under this parameter key is the item ID of the pack to scroll to on load.
    /// </summary>
    public const string SNAP_TO_PACK_KEY = "SnapToPack";

    /// <summary>
    /// This is the velocity passed to ScrollTo when the store first centres an item.
    /// </summary>
    protected const float INITIAL_SCROLL_VELOCITY = 375f;

    #endregion


    #region Serializable Fields

    [Header("UI Components")]
    [SerializeField]
    private UIButton m_BackButton;

    [SerializeField]
    private LorvoliaStoreScrollData m_ScrollData;
    [SerializeField]
    private ScrollItemController m_ScrollItemController;

    [SerializeField]
    protected StorePayoff m_StorePayoff;

    [SerializeField]
    protected UnlockallTriplePanelsVisualController m_TriplePanelsController;

    [SerializeField]
    private Transform m_TogglePopupText;

    [SerializeField]
    protected Camera m_PerspectiveCamera;

    #endregion

    #region Protected Fields

    protected string m_SuccesfullyPurchasedPackId;

    /// <summary>
    /// This holds the view name that is appended to GO_TO_PREFIX to build the action run after the
    /// buffer scene.
    /// </summary>
    protected string m_BufferFrom;

    #endregion

    ////////////////////////////////////////////
    #region View implementation

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters); 

        VOController.StopAllVoiceOvers();

        UIElementsAdjustments();

        m_ScrollData.Init();

        m_ScrollItemController.ResetScrollController();

        if (parameters.ContainsKey("BUFFER_FROM")) 
        {
            m_BufferFrom = parameters["BUFFER_FROM"].ToString();
        }

        if (m_BackButton != null)
        {
            m_BackButton.ButtonFiredResponse += OnBackButtonFired;
        }

        // This is an assignment, so it replaces any earlier platform back handler; CloseStore
        // clears it again.
        FlowManager.Instance.OnBackButtonPressed = OnBackButtonFired;

        // The cast requires the assigned scroll controller to be a
        // LorvoliaStoreScrollItemController, or it throws.
        m_StorePayoff.Init((LorvoliaStoreScrollItemController)m_ScrollItemController);

        if(parameters.ContainsKey(SNAP_TO_PACK_KEY))
        {
            int itemLocation = m_ScrollItemController.GetItemIndexByItemId((string)parameters[SNAP_TO_PACK_KEY]);
            InitialSnapTo(itemLocation);

            // Requesting the single-train pack for STREAMLINED_LORVOLIA also moves the triple
            // panels to panel 2 with an 8-second timer.
            if((string)parameters[SNAP_TO_PACK_KEY] == GameConstants.TRAIN_ID_TO_SINGLE_TRAIN_PACK[GameEnums.eTrainIDs.STREAMLINED_LORVOLIA])
            {
                m_TriplePanelsController.GoToPanel(2);
                m_TriplePanelsController.SetTimerTime(8f);
            }
        }
        else
        {
            SnapToHighestPriority();
        }

        if(m_TogglePopupText != null)
        {
            // The toggle text is shown only while the user has bought neither a track nor a train.
            m_TogglePopupText.gameObject.SetActive(!LorvoliaStoreUtility.HasUserPurchasedTrack && !LorvoliaStoreUtility.HasUserPurchasedTrain);
        }

        Singleton<StoreFrontUnityIAPUtility>.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
    }

	protected override void OnViewClosed()
	{
        base.OnViewClosed();
        VOController.StopAllVoiceOvers();

        ApplicationServices.Instance.TrainResourcesService.UnloadAllTrainResources();
	}

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);

        Telemetry.StoreEntry(FlowManager.Instance.LastActiveViewKey);

        // A pack bought while this view was open is paid off here, on the next focus, rather than
        // inside the purchase callback.
        if (!string.IsNullOrEmpty(m_SuccesfullyPurchasedPackId))
        {
            StartPayoff(m_SuccesfullyPurchasedPackId);
        }
    }

	protected override void OnDestroy()
	{
        base.OnDestroy();

        if(m_BackButton != null)
        {
            m_BackButton.ButtonFiredResponse -= OnBackButtonFired;
        }

        Singleton<StoreFrontUnityIAPUtility>.Instance.PurchaseSucceeded -= OnPurchaseSucceeded;
	}

	#endregion

    /////////////////////////////////////////////
    #region Event Handlers

    protected void OnBackButtonFired()
    {
        CloseStore();
    }

    protected void OnPurchaseSucceeded(string packID)
    {
        Telemetry.PurchaseFunnel(FlowManager.Instance.LastActiveViewKey);

        VOController.StopAllVoiceOvers();

        m_SuccesfullyPurchasedPackId = packID;

        // Example: a progression block of 5 passes the checks for 2 and 4 but not 7, so GOLD is
        // reported; anything below 2 stays COPPER. Saving false means the next purchase reports
        // again only after the flag is set true elsewhere.
        if(LorvoliaStoreUtility.HasUserPurchasedTrack && SaveManager.Instance.Load<bool>("TELEMETRY_UPSELL_SHOWN", false))
        {
            string evoUnlocked = CharacterCard.eCharacterEvolution.COPPER.ToString(); 
            int levelsProgressed = ABTestConfiguration.GetRivalLevelProgressionBlock();

            if(levelsProgressed >= 2)
            {
                evoUnlocked = CharacterCard.eCharacterEvolution.SILVER.ToString(); 
            }
            if(levelsProgressed >= 4)
            {
                evoUnlocked = CharacterCard.eCharacterEvolution.GOLD.ToString(); 
            }
            if(levelsProgressed >= 7)
            {
                evoUnlocked = CharacterCard.eCharacterEvolution.FOIL.ToString(); 
            }

            Telemetry.Upsell_Reached_Purchased(evoUnlocked);
            SaveManager.Instance.Save("TELEMETRY_UPSELL_SHOWN", false);
        }          

        if(m_TogglePopupText != null)
        {
            m_TogglePopupText.gameObject.SetActive(false);
        }
    }

    protected void StartPayoff(string packID)
    {
        // Touches are stopped and cancelled before the payoff animation starts.
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
        SingletonComponent<TouchManager>.Instance.CancelAllTouches();
        
        // The callback is set before StartPayoff, so the store closes once the payoff reports it
        // is done.
        m_StorePayoff.m_OnPayoffDone = OnPayoffDone;
        m_StorePayoff.StartPayoff(packID);      
    }

    protected void OnPayoffDone()
    {
        CloseStore();
    }

    protected override void CloseStore()
    {
        FlowManager.Instance.OnBackButtonPressed = null;

        //On Low End Devices we need to go back to the buffer scene to reset all the lights. Transforms in the Light layer seems to have an issue.
        if (IsLowEnd() && !string.IsNullOrEmpty(m_BufferFrom))
        {
            CameraManager.Instance.MainCamera.enabled = false;
            CameraManager.Instance.GUICamera.enabled = false;
            m_PerspectiveCamera.enabled = false;

            CameraManager.Instance.GUICamera.Render();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // For example, a BUFFER_FROM value of X makes the buffer scene run GO_TO_PREFIX
            // followed by X.
            parameters.Add("NEXT_ACTION", GO_TO_PREFIX + m_BufferFrom);
            FlowManager.Instance.TriggerAction("GO_TO_BUFFER", parameters);
        } 
        else
        {
            base.CloseStore();
        }

    }

    #endregion

    #region private Methods

    private void UIElementsAdjustments()
    {
        if (GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD)
        {
            if(m_BackButton != null)
            {
                GenericFunctions.MultiplyLocalScale(m_BackButton.gameObject, 0.9f, 0.9f, 1);
            }
        }
    }

    private void SnapToHighestPriority()
    {
        // The list is walked in priority order and the first pack that exists and can still be
        // bought is chosen. If none qualifies, the store falls back to index 0.
        for(int i=0; i<GameConstants.STORE_PRIORITY_PACK_ORDER.Count; i++)
        {
            LorvoliaStoreScrollDataItem item = (LorvoliaStoreScrollDataItem)m_ScrollData.GetScrollDataItemItemByItemId(GameConstants.STORE_PRIORITY_PACK_ORDER[i]);
            if(item != null && item.BuyButton.IsPurchasable)
            {
                int itemLocation = m_ScrollItemController.GetItemIndexByItemId(item.ItemId);
                InitialSnapTo(itemLocation);
                return;
            }
        }
        InitialSnapTo(0);
    }

    private void InitialSnapTo(int index)
    {
        //Snapping to an item with a preScrolling to +or-2.
        //Both snapTo and scroll are needed because if the target is more than 2 indices away from the focused item, snap to flash
        //If it is within 2 indices, snapTo is smooth, Scroll is always smooth, but it can go to the max pos or min pos
        int snapToIndex = index;
        // Example with 10 items: index 3 snaps to 5, and index 9 snaps to 7 because 11 is out of
        // range. With 2 items, index 1 snaps to itself because both 3 and -1 are out of range.
        // ScrollTo then carries the view to the real index.
        if (index + 2 < m_ScrollData.ComponentList.Count)
        {
            snapToIndex = index + 2;
        }
        else if (index - 2 >= 0)
        {
            snapToIndex = index - 2;
        }

        m_ScrollItemController.SnapToItem(snapToIndex);
        m_ScrollItemController.ScrollTo(INITIAL_SCROLL_VELOCITY, index);
    }
    #endregion
}
