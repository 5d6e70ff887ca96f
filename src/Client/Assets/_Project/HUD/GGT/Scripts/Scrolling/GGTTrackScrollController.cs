using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Scroll controller for the GGT Tracks.
/// </summary>
public class GGTTrackScrollController : GGTBaseScrollController
{
    #region Private Constants

    private const float HINT_WAIT = 15f;

    #endregion // Private Constants

    #region Protected Constants

    private const float VO_WAIT_DURATION = 0.6f;
    protected const float INITIAL_SCROLL_VELOCITY = 1200f;

    #endregion // Protected Constants

    #region Public Events

    public event Action OnButtonSwitch
    {
        // Removing before adding means subscribing the same handler twice still leaves a single
        // copy, so it only fires once per switch.
        add { m_OnButtonSwitch -= value; m_OnButtonSwitch += value; }
        remove { m_OnButtonSwitch -= value; }
    }

    #endregion // Public Events

    #region Inspector Variables

    [Header("UI Components")]
    [SerializeField] private UIButton m_LeftArrowButton = null;
    [SerializeField] private UIButton m_RightArrowButton = null;
    
    [Header("Checkmark Hint")]
    [SerializeField] private GGTMenuCheckmarkHint m_CheckmarkHint = null;

    #endregion // Inspector Variables

    #region Private Variables

    private GGTTrackDataItem m_Track = null;
    private GGTTrackCollectionData m_TrackCollection = null;
    private bool m_AccessVOFinished = false;

    private Action m_OnButtonSwitch = null;
    /// <summary>
    /// Restarted on each selection change. Its callback plays the track name VO VO_WAIT_DURATION
    /// seconds after the selection changes.
    /// </summary>
    private Timer m_VOTimer = new Timer(VO_WAIT_DURATION, false);

    #endregion // Private Variables

    #region Properties

    //Track Info
    public GGTTrackDataItem Track
    {
        get
        {
            return m_Track;
        }
    }

    //TrackCollection
    public GGTTrackCollectionData TrackCollectionData
    {
        get
        {
            return m_TrackCollection;
        }
    }

    #endregion // Properties

    #region Unity Methods

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_LeftArrowButton != null)
        {
            m_LeftArrowButton.ButtonFiredResponse -= OnLeftArrowButtonFired;
        }

        if (m_RightArrowButton != null)
        {
            m_RightArrowButton.ButtonFiredResponse -= OnRightArrowButtonFired;
        }

        m_OnButtonSwitch = null;

        if (m_VOTimer != null)
        {
            m_VOTimer.Stop();
            m_VOTimer.m_OnDone = null;
        }
    }

    protected override void Update()
    {
        base.Update();
        // The timer is advanced only from here, so its callback can only fire while this component
        // updates.
        m_VOTimer.Update();
    }

    #endregion // Unity Methods

    #region Public Methods

    public void Initialize()
    {
        //Setup the tracks.
        m_TrackCollection = ApplicationServices.Instance.GameStatusService.TrackCollection;

        VOController.StopAllVoiceOvers();

        //Play the access VO on init.
        VOController.PlayVoiceOver("TRACK_SELECT_MULTI_ACCESSED", (resource) => {
            // Until this callback runs, PlayTrackNameVO plays nothing, so track names never cut
            // into the access VO.
            m_AccessVOFinished = true;
        }, 30f, string.Empty, null);

        base.Initialize(this, m_TrackCollection.m_Tracks.Cast<GGTDataItem>().ToList(), true, false);

        if (m_LeftArrowButton != null)
        {
            m_LeftArrowButton.ButtonFiredResponse += OnLeftArrowButtonFired;
        }

        if (m_RightArrowButton != null)
        {
            m_RightArrowButton.ButtonFiredResponse += OnRightArrowButtonFired;
        }
        
        //Initial the checkmark hint
        if (m_CheckmarkHint != null) 
        {
            m_CheckmarkHint.Init(HINT_WAIT, true);
        }

        // Assigned here, so a selection change before Initialize starts the timer with no callback
        // attached.
        m_VOTimer.m_OnDone = PlayTrackNameVO;
        m_VOTimer.IsHandlingPauseManager = true;
    }

    /// <summary>
    /// Scrolls to the given track. Snaps to it directly when playing the payoff.
    /// </summary>
    public void ScrollTo(string track, bool isPlayingPayoff = false)
    {
        //Snap the carousel 2 slots away from the item so that it scrolls into place. Step forward when there is room, otherwise step back.

        int index = m_ScrollItemController.GetItemIndexByItemId(track);

        if (isPlayingPayoff)
        {
            m_ScrollItemController.SnapToItem(index);
            // Snapping does not go through the scroll here, so the selection update is run
            // directly to refresh the track, VFX and listeners.
            OnNotify(null, null);
            return;
        }

        // Start two slots past the target so it visibly scrolls in. With 10 items, index 3 starts
        // at 5 and index 9 starts at 7. With 2 items and index 0, neither step fits, so it starts
        // on the target.
        int startIndex = index;
        if (startIndex + 2 < m_ScrollData.ComponentList.Count)
        {
            startIndex += 2;
        }
        else if (startIndex - 2 >= 0)
        {
            startIndex -= 2;
        }

        m_ScrollItemController.SnapToItem(startIndex);
        m_ScrollItemController.ScrollTo(INITIAL_SCROLL_VELOCITY, index, true, false);
    }

    #endregion // Public Methods

    #region Private Methods

    /// <summary>
    /// Scrolls to the previous item.
    /// </summary>
    private void OnLeftArrowButtonFired()
    {
        m_ScrollItemController.ScrollToPrevious();
    }

    /// <summary>
    /// Scrolls to the next item.
    /// </summary>
    private void OnRightArrowButtonFired()
    {
        m_ScrollItemController.ScrollToNext();
    }

    /// <summary>
    /// Plays the track name voice over once the access voice over has finished.
    /// </summary>
    private void PlayTrackNameVO()
    {
        if (m_AccessVOFinished)
        {
            VOController.StopAllVoiceOvers();
            // Stopping first keeps name VOs from overlapping when the selection changes quickly.
            VOController.PlayVoiceOver(VOUtilities.TRACK_TYPE_TO_TRACK_NAME_VO[m_Track.TrackTypeID], null, 2f, string.Empty, null);
        }
    }

    #endregion // Private Methods

    #region ISubject Interface

    /// <summary>
    /// Figures out who fired the notify, and based on who they were, performs actions relative to that subject.
    /// </summary>
    /// <param name="subject">The subject doing the notifying.</param>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        //The index to the track, not the index the card is residing in
        int currentScrollItemIndex = m_ScrollItemController.ScrollItemReferenceIndex[m_ScrollItemController.SelectedIndex];
        // Repeated notifies for the same track do nothing, so the whoosh and VO timer only run on
        // a real change.
        if (currentScrollItemIndex != m_CurrentScrollItemIndex)
        {
            AudioManager.Instance.PlaySFX("GGT2_Purchase_CardWhoosh", false, 0f, 1f);
            m_VOTimer.Start();
            // Clears the VFX on the previous track before the index is overwritten.
            ActivateCardSelectionVFX(m_CurrentScrollItemIndex, false);
            m_CurrentScrollItemIndex = currentScrollItemIndex;
            ChangeScrollItemsDepth();

            //Get the selected item/track information
            m_Track = m_TrackCollection.FindByIndex(m_CurrentScrollItemIndex);

            // When no track is found, no VFX, listener call or hint reset happens, and m_Track
            // stays null.
            if (m_Track != null)
            {
                ActivateCardSelectionVFX(m_CurrentScrollItemIndex, true);

                //Notify the subject after the selected track has been updated.
                if (m_OnButtonSwitch != null)
                {
                    // Listeners can read Track here because it has already been updated.
                    m_OnButtonSwitch();
                }

                //Reset the intial hint wait when the scroll moves
                if (m_CheckmarkHint != null && m_CheckmarkHint.IsInitialized)
                {
                    m_CheckmarkHint.ResetHintCountDown();
                    // The hint is always reset on a change but only restarted for unlocked tracks.
                    if( m_Track.Unlocked ) {
                      m_CheckmarkHint.StartHintCountDown(true);
                    }
                }
            }
        }
    }

    #endregion // ISubject Interface
}
