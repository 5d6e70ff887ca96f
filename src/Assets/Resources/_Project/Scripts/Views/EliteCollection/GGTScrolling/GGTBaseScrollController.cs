/*
 * Builds scroll rows from a list of data items, chooses a scroll behaviour from the scroller type
 * set in the inspector, and keeps touch input off for a delay that depends on the device tier.
 * Initialize creates one row per group of m_ItemsPerRow items under m_ScrollData and then
 * refreshes its component list. It then gives m_ScrollItemController a behaviour, resets it, and
 * hides the touch controller until m_TouchDisableTimer calls ActivateTouchController. Update
 * advances both timers, and OnDestroy unregisters the observer and clears the timer callbacks. The
 * depth helpers give the current item and its neighbours different z values and wrap around the
 * ends of the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for scroll controllers
/// </summary>
public class GGTBaseScrollController : SubjectObserver
{
    /// <summary>
    /// Initialize uses this to choose the scroll behaviour; TRACK_COLLECTION gets the one-slide
    /// variant.
    /// </summary>
    public enum eScrollerTypes
    {
        CHARACTER_SELECT = 0,
        CARD_COLLECTION,
        TRACK_COLLECTION
    }

    [SerializeField]
    private eScrollerTypes m_ScrollerType;

    protected int m_CurrentScrollItemIndex;
    public int CurrentScrollItemIndex { get { return m_CurrentScrollItemIndex; } }

    /// <summary>
    /// False only when a FlowManager exists and its current view is named "CardCollection"; with no
    /// manager or no view it is true.
    /// </summary>
    public bool DisableScrollElementsOnInit
    {
        get
        {
            if (FlowManager.IsInstanceNull == false && FlowManager.Instance.CurrentView != null)
            {
                return FlowManager.Instance.CurrentView.name != "CardCollection";
            }
            else
            {
                return true;
            }
        }
    }

    [Header("Scroller Components")]
    [SerializeField]
    protected CardCollectionUISlider m_UISlider;
    [SerializeField]
    protected GGTScrollItemController m_ScrollItemController;
    public GGTScrollItemController ScrollItemController { get { return m_ScrollItemController; } }
    [SerializeField]
    protected ScrollTouchController m_ScrollTouchController;
    [SerializeField]
    protected ScrollData m_ScrollData;
    [SerializeField]
    protected GGTScrollRow m_ScrollRowPrefab;
    [SerializeField]
    protected BoxCollider m_ScrollRowCollider;
    [SerializeField]
    protected bool m_IsGenieEffect = false;
    [SerializeField, Range(1, 2f)]
    protected float m_ScrollUpSize = 1.5f;
    [SerializeField, Range(1, 5)]
    protected int m_ItemsPerRow = 1;

    /// <summary>
    /// World z given to the current item (top), to items one step away (middle) and to items two
    /// steps away (bottom).
    /// </summary>
    [SerializeField]
    protected float m_topItemDepth = -90;
    [SerializeField]
    protected float m_middleItemDepth = -60;
    [SerializeField]
    protected float m_bottomItemDepth = -30;

    /// <summary>
    /// Set to true only by ActivateTouchController, after the touch-disable delay.
    /// </summary>
    protected bool m_CanClickOnElements;

    //memory of the current index in the m_ScrollData.m_ComponentList to set the current selected item
    protected int m_MemoryScrollIndex = -1;

    /// <summary>
    /// Seconds that touch stays off after Initialize; LOW-tier devices wait 2 s instead of 1 s.
    /// </summary>
    private const float TOUCH_DISABLE_TIME = 1f;
    private const float TOUCH_DISABLE_TIME_LOW_END = 2f;

    /// <summary>
    /// Its real duration is passed to StartTimer in Initialize.
    /// </summary>
    private Timer m_TouchDisableTimer = new Timer(0f, false);

    /// <summary>
    /// Delay between the instant snap and the follow-up scroll in SnapToItem.
    /// </summary>
    private Timer m_ScrollSnapStopTimer = new Timer(0.1f, false);
    private System.Action m_TouchDisableTimerTriggerAction;

    protected virtual void Update()
    {
        m_TouchDisableTimer.Update();
        m_ScrollSnapStopTimer.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_ScrollItemController != null)
        {
            m_ScrollItemController.UnregisterObserver(this);
        }

        if (m_TouchDisableTimer != null)
        {
            m_TouchDisableTimer.m_OnDone = null;
            m_TouchDisableTimer.Stop();
        }

        m_TouchDisableTimerTriggerAction = null;

        if (m_ScrollSnapStopTimer != null)
        {
            m_ScrollSnapStopTimer.m_OnDone = null;
            m_ScrollSnapStopTimer.Stop();
        }
    }

    /// <summary>
    /// scrollController, loadLocked and isTrialActive are handed unchanged to every row's InitRow.
    /// </summary>
    public virtual void Initialize(GGTBaseScrollController scrollController, List<GGTDataItem> items, bool loadLocked, bool isTrialActive = false)
    {
        if (m_ScrollItemController != null)
        {
            m_ScrollItemController.RegisterObserver(this);
        }

        if (m_ScrollData != null && m_ScrollRowPrefab != null)
        {
            int numItems = items.Count;
            // Rounds up: 7 items with 3 per row gives 7 / 3 = 2, and the remainder of 1 adds a
            // row, making 3; an empty list makes no rows.
            int numLines = numItems / m_ItemsPerRow;

            if ((numItems % m_ItemsPerRow) != 0)
            {
                numLines++;
            }

            for (int lineIndex = 0; lineIndex < numLines; lineIndex++)
            {
                GGTScrollRow line = Instantiate(m_ScrollRowPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GGTScrollRow;
                if (line.m_scrollDataItem != null)
                {
                    // A row's id is the name of its first item, so row 2 with 3 items per row
                    // takes item 6.
                    line.m_scrollDataItem.ItemId = items[m_ItemsPerRow * lineIndex].Name;
                }

                if (line != null)
                {
                    // Rows are created at the world origin, and SetParent keeps that world
                    // position by default.
                    line.transform.SetParent(m_ScrollData.transform);
                    line.InitRow(scrollController, m_ScrollItemController, m_ScrollData, m_ItemsPerRow, lineIndex, numLines, items, loadLocked, isTrialActive);
                }
            }

            // Called only after every row has been parented, so the list it builds can include
            // them all.
            m_ScrollData.FeedComponentList();

            //load different controller behaviour for the modes
            switch (m_ScrollerType)
            {
                case eScrollerTypes.CHARACTER_SELECT:
                    InitializeScrollBehaviour();
                    break;
                case eScrollerTypes.CARD_COLLECTION:
                    InitializeSliderBehaviour();
                    break;
                case eScrollerTypes.TRACK_COLLECTION:
                    InitializeOneSlideScrollBehaviour();
                    break;
                default:
                    break;
            }

            // Touch gating applies only when both controllers are assigned; otherwise touch is
            // never turned off here.
            if ((m_ScrollItemController != null) && (m_ScrollTouchController != null))
            {
                m_ScrollItemController.ResetScrollController();
                m_ScrollTouchController.gameObject.SetActive(false);

                m_TouchDisableTimerTriggerAction += ActivateTouchController;

                float touchDisableTime = (ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.LOW) ? TOUCH_DISABLE_TIME_LOW_END : TOUCH_DISABLE_TIME;
                StartTimer(m_TouchDisableTimer, touchDisableTime, m_TouchDisableTimerTriggerAction);
            }
        }
    }

    protected void InitializeScrollBehaviour()
    {
        if (m_ScrollItemController != null)
        {
            m_ScrollItemController.ScrollBehaviour = new GGTScaleScrollBehaviour(m_ScrollItemController, m_ScrollData, m_IsGenieEffect, m_ScrollUpSize);
        }
    }

    protected void InitializeOneSlideScrollBehaviour()
    {
        if (m_ScrollItemController != null)
        {
            m_ScrollItemController.ScrollBehaviour = new GGTOneSlideScaleScrollBehavior(m_ScrollItemController, m_ScrollData, m_IsGenieEffect, m_ScrollUpSize);
        }
    }

    protected void InitializeSliderBehaviour()
    {
        if (m_ScrollItemController != null)
        {
            m_ScrollItemController.ScrollBehaviour = new GGTScrollSliderBehaviour(m_ScrollItemController, m_ScrollData, m_UISlider, m_ScrollRowCollider);
        }
    }


    /// <summary>
    /// With 5 items and current index 0, item 0 gets top depth, items 1 and 4 get middle depth, and
    /// items 2 and 3 get bottom depth; lists with fewer than 3 items change only the current item.
    /// </summary>
    protected void ChangeScrollItemsDepth()
    {
        ChangeItemDepth(m_CurrentScrollItemIndex, m_topItemDepth);

        if (m_ScrollData.m_ComponentList.Count >= 3)
        {
            ChangeItemDepth(Mod(m_CurrentScrollItemIndex + 1), m_middleItemDepth);
            ChangeItemDepth(Mod(m_CurrentScrollItemIndex - 1), m_middleItemDepth);

            if (m_ScrollData.m_ComponentList.Count >= 5)
            {
                ChangeItemDepth(Mod(m_CurrentScrollItemIndex + 2), m_bottomItemDepth);
                ChangeItemDepth(Mod(m_CurrentScrollItemIndex - 2), m_bottomItemDepth);
            }
        }
    }

    protected void ActivateCardSelectionVFX(int index, bool isActive)
    {
        if (m_ScrollData.m_ComponentList[index] != null)
        {
            GGTScrollRow row = (m_ScrollData.m_ComponentList[index] as GGTScrollDataItem).m_GGTScrollRow;

            if (row != null)
            {
                row.FirstAnchor.ActivateCardSelectionVFX(isActive);
            }
        }
    }

    /// <summary>
    /// Snaps instantly to two items past the target and then, after 0.1 s, scrolls back to it, so
    /// the last part of the movement is visible; for example, index 4 of 5 snaps to 1 and then
    /// scrolls to 4.
    /// </summary>
    protected void SnapToItem(string itemName)
    {
        m_MemoryScrollIndex = m_ScrollData.GetIndex(itemName);

        //Jump to 2 elements ahead
        m_ScrollItemController.SnapToItem((m_MemoryScrollIndex + 2) % m_ScrollData.ComponentList.Count);

        m_ScrollSnapStopTimer.IsHandlingPauseManager = true;
        m_ScrollSnapStopTimer.m_OnDone = ScrollToMemoryIndex;
        m_ScrollSnapStopTimer.Start();
    }

    protected void ScrollToMemoryIndex()
    {
        // Uses the controller's current ScrollVelocity as the speed of the scroll back.
        m_ScrollItemController.ScrollTo(m_ScrollItemController.ScrollVelocity, m_MemoryScrollIndex, true, false);
    }

    #region helper methods

    private void StartTimer(Timer timer, float duration, Action onDone)
    {
        // Replaces any callback already on the timer.
        timer.m_OnDone = new Timer.OnDone(onDone);
        timer.Start(duration);
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so -1 % 5 is -1, and adding the count gives 4; an empty
    /// list makes this divide by zero.
    /// </summary>
    private int Mod(int val)
    {
        int mod = val % m_ScrollData.m_ComponentList.Count;

        if (mod < 0)
        {
            mod += m_ScrollData.m_ComponentList.Count;
        }

        return mod;
    }

    /// <summary>
    /// Only the world z changes; x and y stay where the scroll behaviour placed them.
    /// </summary>
    private void ChangeItemDepth(int index, float depth)
    {
        Vector3 itemPos = m_ScrollData.m_ComponentList[index].gameObject.transform.position;
        m_ScrollData.m_ComponentList[index].gameObject.transform.position = new Vector3(itemPos.x, itemPos.y, depth);
    }

    #endregion

    private void ActivateTouchController()
    {
        m_CanClickOnElements = true;
        m_ScrollTouchController.gameObject.SetActive(true);

        if (m_UISlider != null)
        {
            // Clearing IsDriven lets GGTCardScrollController act on slider values.
            m_UISlider.IsDriven = false;
        }
    }
}
