/*
 * Coordinates the video controls: a screen-wide fullscreen button, skip and pause buttons, and a
 * seek slider. Per-control flags decide which controls Show fades in, Hide fades them all out, and
 * two Timers ticked in Update delay a Show and hide the controls again after a delay. Button
 * releases, subscribed only while this component is enabled, become the SkipAction, PauseAction
 * and ResumeAction events, and the pause button swaps between pause and play sprites on each
 * press. Sprite setters forward images to the child controls.
 */
using System;
using UnityEngine;

namespace TelraTia.Videos.UI
{
    public class VideoPlayerControls : MonoBehaviour
    {
        /// <summary>
        /// Its release either reveals hidden controls or raises SkipAction, depending on the flags
        /// below and whether the controls are visible.
        /// </summary>
        [SerializeField]
        [Tooltip("An invisible button covering the entire screen. Used to show controls and/or skip playback.")]
        private VideoPlayerButton m_FullscreenButton = null;

        [Tooltip("A button used to skip playback.")]
        [SerializeField]
        private VideoPlayerButton m_SkipButton = null;

        [Tooltip("A button used to pause playback.")]
        [SerializeField]
        private VideoPlayerButton m_PauseButton = null;

        [Tooltip("A slider used to seek through the video.")]
        [SerializeField]
        private VideoPlayerSlider m_VideoSlider = null;

        /// <summary>
        /// The flags are read at each Show and each press, so changing one while the controls are
        /// visible only changes what is shown at the next Show.
        /// </summary>
        [Tooltip("Indicates whether or not the fullscreen button is enabled.")]
        [SerializeField]
        private bool m_IsFullscreenButtonEnabled = false;

        [Tooltip("Indicates whether or not the skip button is enabled.")]
        [SerializeField]
        private bool m_IsSkipButtonEnabled = false;

        [SerializeField]
        [Tooltip("Indicates whether or not the pause button is enabled.")]
        private bool m_IsPauseButtonEnabled = false;

        [Tooltip("Indicates whether or not the video slider is enabled.")]
        [SerializeField]
        private bool m_IsVideoSliderEnabled = false;

        /// <summary>
        /// The range only limits the inspector; AutoHideDelay accepts any value, and a value of 0
        /// or less turns auto-hide off because Show starts the timer only when the delay is
        /// positive.
        /// </summary>
        [Range(0.0f, 5.0f)]
        [SerializeField]
        [Tooltip("The duration (in seconds) of inactivity to wait for before automatically hiding controls.")]
        private float m_AutoHideDelay = 3.0f;

        // End inspector variables.

        private Timer m_HideDelayTimer = new Timer(0.0f, false);
        /// <summary>
        /// Each timer gets its m_OnDone callback just before Start and is advanced only through the
        /// Update calls in this class.
        /// </summary>
        private Timer m_ShowDelayTimer = new Timer(0.0f, false);

        /// <summary>
        /// Set by Show and Hide, and used by the fullscreen button to choose between showing the
        /// controls and skipping.
        /// </summary>
        private bool m_AreControlsVisible = false;
        /// <summary>
        /// Flipped only by pause button presses, so it starts as playing and does not follow pauses
        /// made elsewhere.
        /// </summary>
        private bool m_IsPaused = false;

        private event Action m_SkipAction = null;
        private event Action m_PauseAction = null;
        private event Action m_ResumeAction = null;

        /// <summary>
        /// The pause sprites are kept so a resume can put them back; the play sprites are stored
        /// only and shown once a press pauses playback.
        /// </summary>
        private Sprite m_PauseButtonIdleSprite;
        private Sprite m_PauseButtonPressedSprite;
        private Sprite m_PlayButtonIdleSprite;
        private Sprite m_PlayButtonPressedSprite;

        public Sprite SkipButtonIdleSprite { set { SetSkipButtonIdleSprite(value); } }
        public Sprite SkipButtonPressedSprite { set { SetSkipButtonPressedSprite(value); } }

        /// <summary>
        /// Applied at once as well, since the button starts in the playing state that shows the
        /// pause sprites.
        /// </summary>
        public Sprite PauseButtonIdleSprite { set { m_PauseButtonIdleSprite = value; SetPauseButtonIdleSprite(m_PauseButtonIdleSprite); } }
        public Sprite PauseButtonPressedSprite { set { m_PauseButtonPressedSprite = value; SetPauseButtonPressedSprite(m_PauseButtonPressedSprite); } }

        public Sprite PlayButtonIdleSprite { set { m_PlayButtonIdleSprite = value; } }
        public Sprite PlayButtonPressedSprite { set { m_PlayButtonPressedSprite = value; } }

        public Sprite SliderHandledSprite { set { SetSliderHandleSprite(value); } }
        public Sprite SliderBackgroundSprite { set { SetSliderBackgroundSprite(value); } }
        public Sprite SliderFillSprite { set { SetSliderFillSprite(value); } }

        /// <summary>
        /// Indicates whether or not the fullscreen button is enabled. The button is disabled by default.
        /// </summary>
        public bool IsFullscreenButtonEnabled { get { return m_IsFullscreenButtonEnabled; } set { m_IsFullscreenButtonEnabled = value; } }

        /// <summary>
        /// Indicates whether or not the skip button is enabled. The button is disabled by default.
        /// </summary>
        public bool IsSkipButtonEnabled { get { return m_IsSkipButtonEnabled; } set { m_IsSkipButtonEnabled = value; } }

        /// <summary>
        /// Indicates whether or not the pause button is enabled. The button is disabled by default.
        /// </summary>
        public bool IsPauseButtonEnabled { get { return m_IsPauseButtonEnabled; } set { m_IsPauseButtonEnabled = value; } }

        /// <summary>
        /// Indicates whether or not the video slider is enabled. The button is disabled by default.
        /// </summary>
        public bool IsVideoSliderEnabled { get { return m_IsVideoSliderEnabled; } set { m_IsVideoSliderEnabled = value; } }

        /// <summary>
        /// Gets the video slider used to display seeking progress.
        /// </summary>
        public VideoPlayerSlider VideoSlider { get { return m_VideoSlider; } }

        /// <summary>
        /// Gets or sets the duration (in seconds) of inactivity to wait for before automatically hiding controls.
        /// </summary>
        public float AutoHideDelay { get { return m_AutoHideDelay; } set { m_AutoHideDelay = value; } }


        public event Action SkipAction { add { m_SkipAction += value; } remove { m_SkipAction -= value; } }
        public event Action PauseAction { add { m_PauseAction += value; } remove { m_PauseAction -= value; } }
        public event Action ResumeAction { add { m_ResumeAction += value; } remove { m_ResumeAction -= value; } }


        //----------------------------------------------------------
        private void OnDisable()
        {
            // Method groups naming the same method on the same instance compare equal, so these
            // removals match the delegates added in OnEnable.
            UnregisterButtonAction(m_FullscreenButton, OnFullscreenButtonPressed);
            UnregisterButtonAction(m_SkipButton, OnSkipButtonPressed);
            UnregisterButtonAction(m_PauseButton, OnPauseButtonPressed);
        }

        private void OnEnable()
        {
            RegisterButtonAction(m_FullscreenButton, OnFullscreenButtonPressed);
            RegisterButtonAction(m_SkipButton, OnSkipButtonPressed);
            RegisterButtonAction(m_PauseButton, OnPauseButtonPressed);
        }

        /// <summary>
        /// Update only runs while the component is enabled, so both countdowns stand still while it
        /// is disabled.
        /// </summary>
        private void Update()
        {
            UpdateHideDelayTimer();
            UpdateShowDelayTimer();
        }


        //----------------------------------------------------------
        public void Hide()
        {
            // The fullscreen button is not touched here; only SetFullscreenButtonActive changes
            // it.
            m_AreControlsVisible = false;
            SetSkipButtonVisible(false);
            SetPauseButtonVisible(false);
            SetVideoSliderVisible(false);
        }

        public void Show()
        {
            m_AreControlsVisible = true;
            // A control whose flag is off is faded out rather than left as it was.
            SetSkipButtonVisible(m_IsSkipButtonEnabled);
            SetPauseButtonVisible(m_IsPauseButtonEnabled);
            SetVideoSliderVisible(m_IsVideoSliderEnabled);

            // Each Show starts the hide timer again with the current delay, with Hide as its
            // callback.
            if (m_HideDelayTimer != null && m_AutoHideDelay > 0.0f)
            {
                m_HideDelayTimer.m_OnDone = Hide;
                m_HideDelayTimer.Start(m_AutoHideDelay);
            }
        }

        public void Show(float delay)
        {
            if (delay > 0.0f)
            {
                // The method group picks the parameterless Show overload, so a delayed show also
                // arms the auto-hide timer.
                m_ShowDelayTimer.m_OnDone = Show;
                m_ShowDelayTimer.Start(delay);
            }
            else
            {
                // A delay of 0 or less shows at once without touching the show timer.
                Show();
            }
        }

        /// <summary>
        /// Only the hide timer is affected; a pending delayed show keeps counting.
        /// </summary>
        public void PauseHideDelayTimer()
        {
            if (m_HideDelayTimer != null)
            {
                m_HideDelayTimer.Pause();
            }
        }

        public void ResumeHideDelayTimer()
        {
            if (m_HideDelayTimer != null)
            {
                m_HideDelayTimer.Resume();
            }
        }

        public void SetFullscreenButtonActive(bool isActive)
        {
            SetButtonActive(m_FullscreenButton, isActive);
        }


        //----------------------------------------------------------
        private static void SetButtonActive(VideoPlayerButton button, bool isActive)
        {
            if (button != null)
            {
                button.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Both helpers skip a null button, so any of the three buttons can be left unassigned.
        /// </summary>
        private static void RegisterButtonAction(VideoPlayerButton button, Action action)
        {
            if (button != null)
            {
                button.Released += action;
            }
        }

        private static void UnregisterButtonAction(VideoPlayerButton button, Action action)
        {
            if (button != null)
            {
                button.Released -= action;
            }
        }


        //----------------------------------------------------------
        private void OnFullscreenButtonPressed()
        {
            // If the controls are canceling a delayed call to show then stop counting down.
            if (!m_AreControlsVisible && ShouldShowControls())
            {
                // Controls are hidden and at least one is enabled: a show may be pending from
                // Show(delay), so it is stopped and the controls appear now. This branch does not
                // depend on the fullscreen flag.
                if (m_ShowDelayTimer != null)
                {
                    m_ShowDelayTimer.Stop();
                }

                Show();
            }
            else if (m_IsFullscreenButtonEnabled)
            {
                // If the controls are visible, or the skip button is NOT enabled, then the player can skip the video.
                if (m_AreControlsVisible || !m_IsSkipButtonEnabled)
                {
                    // Trace with skip enabled and controls hidden: the first tap shows them and a
                    // tap while they are visible skips. With no control enabled and the fullscreen
                    // flag on, one tap skips straight away.
                    OnSkipButtonPressed();
                }
            }
        }

        /// <summary>
        /// Shared by the skip button and the fullscreen button; with no subscribers nothing
        /// happens.
        /// </summary>
        private void OnSkipButtonPressed()
        {
            if (m_SkipAction != null)
            {
                m_SkipAction();
            }
        }

        private void SetSkipButtonIdleSprite(Sprite sprite)
        {
            if (m_SkipButton != null)
            {
                m_SkipButton.IdleSprite = sprite;
            }
        }

        private void SetSkipButtonPressedSprite(Sprite sprite)
        {
            if (m_SkipButton != null)
            {
                m_SkipButton.PressedSprite = sprite;
            }
        }

        /// <summary>
        /// The parameter only chooses fade in or fade out through VideoPlayerControl.IsEnabled.
        /// </summary>
        private void SetSkipButtonVisible(bool isEnabled)
        {
            if (m_SkipButton != null)
            {
                m_SkipButton.IsEnabled = isEnabled;
            }
        }


        //----------------------------------------------------------
        private void OnPauseButtonPressed()
        {
            // Trace from the start: the first press shows the play sprites and raises PauseAction,
            // the second restores the pause sprites and raises ResumeAction, and so on
            // alternately.
            if (m_IsPaused == true)
            {
                SetPauseButtonIdleSprite(m_PauseButtonIdleSprite);
                SetPauseButtonPressedSprite(m_PauseButtonPressedSprite);

                if (m_ResumeAction != null)
                {
                    m_ResumeAction();
                }
            }
            else
            {
                SetPauseButtonIdleSprite(m_PlayButtonIdleSprite);
                SetPauseButtonPressedSprite(m_PlayButtonPressedSprite);

                if (m_PauseAction != null)
                {
                    m_PauseAction();
                }
            }

            // The state flips even when no handler is attached, so sprites and state stay in step
            // with presses.
            m_IsPaused = !m_IsPaused;
        }

        private void SetPauseButtonIdleSprite(Sprite sprite)
        {
            if (m_PauseButton != null)
            {
                m_PauseButton.IdleSprite = sprite;
            }
        }

        private void SetPauseButtonPressedSprite(Sprite sprite)
        {
            if (m_PauseButton != null)
            {
                m_PauseButton.PressedSprite = sprite;
            }
        }

        private void SetPauseButtonVisible(bool isEnabled)
        {
            if (m_PauseButton != null)
            {
                m_PauseButton.IsEnabled = isEnabled;
            }
        }


        //----------------------------------------------------------
        private void SetSliderHandleSprite(Sprite sprite)
        {
            if (m_VideoSlider != null)
            {
                m_VideoSlider.HandleSprite = sprite;
            }
        }

        private void SetSliderBackgroundSprite(Sprite sprite)
        {
            if (m_VideoSlider != null)
            {
                m_VideoSlider.BackgroundSprite = sprite;
            }
        }

        private void SetSliderFillSprite(Sprite sprite)
        {
            if (m_VideoSlider != null)
            {
                m_VideoSlider.FillSprite = sprite;
            }
        }

        private void SetVideoSliderVisible(bool isEnabled)
        {
            if (m_VideoSlider != null)
            {
                m_VideoSlider.IsEnabled = isEnabled;
            }
        }


        //----------------------------------------------------------
        private void UpdateHideDelayTimer()
        {
            if (m_HideDelayTimer != null)
            {
                m_HideDelayTimer.Update();
            }
        }


        //----------------------------------------------------------
        private void UpdateShowDelayTimer()
        {
            if (m_ShowDelayTimer != null)
            {
                m_ShowDelayTimer.Update();
            }
        }


        //----------------------------------------------------------
        private bool ShouldShowControls()
        {
            // The fullscreen flag is not counted, so with only it enabled a tap never shows
            // controls and goes to the skip check instead.
            return (m_IsSkipButtonEnabled == true || m_IsPauseButtonEnabled == true || m_IsVideoSliderEnabled == true);
        }
    }
}
