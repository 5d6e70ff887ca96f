/*
 * Drives a tap-pulse hint on the checkmark. Init builds a countdown of hintWait seconds and
 * StartHintCountDown starts it. When the countdown finishes, the hint plays looping with PlayVO
 * subscribed to its voice-over event. ResetHintCountDown resets the countdown and stops the hint,
 * removing that subscription, and OnDestroy unsubscribes and cleans up.
 */
using UnityEngine;

/// <summary>
/// Check mark hint that goes with char select and track select menus.
/// Handles hint animation as well as right VO.
/// </summary>
public class GGTMenuCheckmarkHint : MonoBehaviour
{
    [SerializeField]
    private TapPulseHint m_CheckmarkHint = null;

    private bool m_IsInitialized = false;
    private bool m_IsPlayerOne = false;
    private bool m_IsButtonUnlocked = false;
    private bool m_PlayHintVOAlternate = true;
    private float m_HintWait = 0;
    /// <summary>
    /// Non-null from the start so Update can tick it before Init replaces it.
    /// </summary>
    private Timer m_Timer = new Timer(0, false);

    public bool IsInitialized
    {
        get { return m_IsInitialized; }
    }

    #region Public Methods
    public void Init(float hintWait, bool isPlayerOne = true)
    {
        m_IsPlayerOne = isPlayerOne;
        m_IsInitialized = true;
        m_HintWait = hintWait;

        m_Timer = new Timer(m_HintWait, false);
        m_Timer.IsHandlingPauseManager = true;
        m_Timer.m_OnDone = PlayHintAnimation;

        if (m_CheckmarkHint != null)
        {
            m_CheckmarkHint.Init(m_HintWait, 0.3f);
        }
    }
    #endregion

    #region Private Methods
    protected void OnDestroy()
    {
        // Clean up
        if (m_CheckmarkHint != null)
        {
            m_CheckmarkHint.OnPlayVOAction -= PlayVO;
            m_CheckmarkHint.CleanUp();
        }

        if (m_Timer != null)
        {
            m_Timer.Stop();
            m_Timer.m_OnDone = null;
        }
    }

    protected void Update()
    {
        m_Timer.Update();
    }

    public void StartHintCountDown(bool isButtonLocked = true)
    {
        // Pulse only happens when button is showing
        if (m_CheckmarkHint != null)
        {
            // Without a checkmark hint the countdown never starts, though the flag below is still
            // stored.
            m_Timer.Start(m_HintWait);
        }
        m_IsButtonUnlocked = isButtonLocked;
    }

    public void ResetHintCountDown()
    {
        m_Timer.Reset();
        StopHintAnimation();
    }

    public bool IsTrackSelectionView
    {
        // True only when FlowManager exists, has a current view and that view is named
        // TrackSelection. PlayVO uses this to choose which voice-over set to play.
        get { return !FlowManager.IsInstanceNull && FlowManager.Instance.CurrentView != null && 
                     FlowManager.Instance.CurrentView.name == "TrackSelection"; }
    }

    public void PlayVO()
    {
        // Only the player-one instance plays any voice-over.
        if (m_IsPlayerOne)
        {
            string vo = string.Empty;
            if (IsTrackSelectionView)
            {
                // On track selection, the multi hint plays when the flag is set; otherwise an
                // empty name is passed on.
                if(m_IsButtonUnlocked)
                {
                    vo = VOConstants.TRACK_SELECT_MULTI_HINT;
                }
            }
            else
            {
                if (m_IsButtonUnlocked)
                {
                    // While the flag is set, successive calls alternate starting with the
                    // checkmark hint: checkmark, scroll, checkmark and so on. With the flag clear,
                    // it is always the scroll hint.
                    vo = m_PlayHintVOAlternate ? VOConstants.MULTI_CHAR_SELECT_HINT_CHECKMARK : VOConstants.CHAR_SELECT_HINT_SCROLL;
                    m_PlayHintVOAlternate = !m_PlayHintVOAlternate;
                }
                else
                {
                    vo = VOConstants.CHAR_SELECT_HINT_SCROLL;
                }
            }
            VOController.PlayVoiceOver(vo);
        }
    }

    private void PlayHintAnimation()
    {
        if (m_CheckmarkHint != null)
        {
            // Subscribed here and removed in StopHintAnimation and OnDestroy, so voice-over
            // follows the hint's event only while the hint is playing.
            m_CheckmarkHint.OnPlayVOAction += PlayVO;
            m_CheckmarkHint.PlayHint(true, m_IsButtonUnlocked);
        }
    }

    private void StopHintAnimation()
    {
        if (m_CheckmarkHint != null)
        {
            m_CheckmarkHint.OnPlayVOAction -= PlayVO;
            m_CheckmarkHint.Stop();
        }
    }
    #endregion
}
