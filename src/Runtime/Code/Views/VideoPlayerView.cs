/*
 * Runs a video view that the flow system loads with an optional resource and callbacks. It sets up
 * and skins the on-screen controls from that resource, then starts the player. While enabled it
 * keeps the screen awake and subscribes to the controls' skip, pause and resume actions, the
 * slider drag event, the player's completed, skipped, started and seek events, and the flow back
 * button; disabling undoes both. Scrubbing pauses video and audio and seeks on release, and the
 * seek-completed handler resumes both and clears the drag flag. Regaining application focus also
 * resumes through a seek, and completion or skip stops the video audio and closes the view.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Utilities;
using TelraTia.Videos.UI;
using TelraTia.Videos.VideoResources;
using TelraTia.Videos.Views.Telemetry;

namespace TelraTia.Videos.Views
{
    public class VideoPlayerView : View
    {
        /// <summary>
        /// Seconds to wait after focus returns before SeekAndResume runs.
        /// </summary>
        private const float APPLICATION_FOCUS_DELAY = 1f;
        
        public static class FlowParameterKeys
        {
            /// <summary>
            /// Expected value is a VideoPlayerCallbacks; any other type is read as null by the `as`
            /// cast, and no callbacks are wired.
            /// </summary>
            public const string CALLBACKS = "CALLBACKS";
            /// <summary>
            /// Expected value is a VideoResource; any other type replaces m_Resource with null.
            /// </summary>
            public const string RESOURCE = "RESOURCE";
        }

        #region Fields
        
        [SerializeField] protected LandanoVideoPlayer m_Player;
        [SerializeField] protected VideoResource m_Resource;
        [SerializeField] protected VideoPlayerControls m_Controls;
        [SerializeField] private Camera m_Camera;
		/// <summary>
		/// When false, OnViewLoaded still stores the passed resource but does not start playback.
		/// </summary>
		[SerializeField] private bool m_PlayOnViewLoaded = true;
		
		/// <summary>
		/// True from the first drag-start until OnSeekCompleted runs, not just until release. While
		/// it is true, Update stops writing the slider so it does not fight the user's thumb.
		/// </summary>
		private bool m_Dragged;
		/// <summary>
		/// Recorded on focus loss and read on focus gain. It keeps its value until the next focus
		/// loss.
		/// </summary>
		private bool m_WasPlaying;
		
		#endregion
		
		#region Unity
		
		private void OnDisable()
		{
			// Restores the system sleep setting. Screen.sleepTimeout is global, so this affects
			// the whole app and not just this view.
			UnregisterDelegates();
			DisableScreenTimeout(false);
		}

		private void OnEnable()
		{
			RegisterDelegates();
			DisableScreenTimeout(true);
		}

		private void Update()
		{
			// Every frame the slider follows the normalized playback time unless a drag is in
			// progress. Each serialized reference is checked because it may be unassigned.
			if(m_Controls != null && m_Controls.IsVideoSliderEnabled && !m_Dragged && m_Player != null && m_Controls.VideoSlider != null)
			{
				m_Controls.VideoSlider.Value = m_Player.GetNormalizedTime();
			}
		}

		private void OnApplicationFocus(bool focus)
		{
			if(m_Player != null)
			{
				if(!focus)
				{
					// Captured before pausing, so a video the user had already paused is not
					// resumed when focus returns.
					m_WasPlaying = m_Player.VideoPlaying;

					if(m_WasPlaying)
					{
						Pause();
					}
				}
				else if(m_WasPlaying)
				{
					// Resuming is done by seeking to the current time. The SeekCompleted event
					// then runs OnSeekCompleted, which resumes both the player and the audio.
					DelayCall.BySeconds(APPLICATION_FOCUS_DELAY, SeekAndResume);
				}
			}
		}
		
        #endregion

        #region IFlowControllable

        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);

            if(parameters != null)
            {
                if(parameters.ContainsKey(FlowParameterKeys.CALLBACKS))
                {
                    var callbacks = parameters[FlowParameterKeys.CALLBACKS] as VideoPlayerCallbacks;
    
                    if(m_Player != null && callbacks != null)
                    {
                        // These caller handlers are separate from those in RegisterDelegates and
                        // are not removed by UnregisterDelegates. Each load that passes callbacks
                        // adds another subscription.
                        m_Player.ErrorReceived            += callbacks.ErrorReceived;
                        m_Player.FrameReady               += callbacks.FrameReady;
                        m_Player.FrameDropped             += callbacks.FrameDropped;
                        m_Player.PlaybackCompleted        += callbacks.PlaybackCompleted;
                        m_Player.PlaybackLooped           += callbacks.PlaybackLooped;
                        m_Player.PlaybackSkipped          += callbacks.PlaybackSkipped;
                        m_Player.PlaybackStarted          += callbacks.PlaybackStarted;
                        m_Player.PrepareCompleted         += callbacks.PrepareCompleted;
                        m_Player.SeekCompleted            += callbacks.SeekCompleted;
                    }
                }

                if(parameters.ContainsKey(FlowParameterKeys.RESOURCE))
                {
                    m_Resource = parameters[FlowParameterKeys.RESOURCE] as VideoResource;
                }
            }

			if(m_PlayOnViewLoaded == true)
			{
            	// With a null resource, control setup and background colour are skipped, but
            	// m_Player.Play is still called with null.
            	Play(m_Resource);
			}
        }

        #endregion
        
        #region VideoPlayerView

        protected virtual void Close()
		{
			// Closes only when a flow manager exists and it currently has a view.
			if(!FlowManager.IsInstanceNull && FlowManager.Instance.CurrentView != null)
			{
				CloseView();
			}
		}
		
		/// <summary>
		/// Fullscreen and skip buttons need both IsSkippable and their mask bit, while pause and
		/// slider depend on the mask alone. For example, a mask with SkipButton and PauseButton on
		/// a non-skippable resource enables only pause.
		/// </summary>
		private static void ConfigureControls(VideoPlayerControls controls, VideoResource resource)
		{
			if(controls != null && resource != null)
			{
				var isSkippable = resource.IsSkippable;
				
				var mask = resource.UIControlsMask;
	
				controls.AutoHideDelay = resource.UIControlsHideDelay;
	
				// Buttons
				controls.IsFullscreenButtonEnabled = isSkippable && IsFlagSet(mask, VideoResource.eUIControlFlags.FullscreenButton);
				controls.IsSkipButtonEnabled       = isSkippable && IsFlagSet(mask, VideoResource.eUIControlFlags.SkipButton);
				controls.IsPauseButtonEnabled      = IsFlagSet(mask, VideoResource.eUIControlFlags.PauseButton);
				
				// Slider
				controls.IsVideoSliderEnabled      = IsFlagSet(mask, VideoResource.eUIControlFlags.Slider);
				
				// Skin the controls
				controls.SkipButtonIdleSprite      = resource.SkipButtonSprite;
				controls.SkipButtonPressedSprite   = resource.SkipButtonSpriteOnPress;
				
				controls.PauseButtonIdleSprite     = resource.PauseButtonSprite;
				controls.PauseButtonPressedSprite  = resource.PauseButtonSpriteOnPress;
				
				controls.PlayButtonIdleSprite      = resource.PlayButtonSprite;
				controls.PlayButtonPressedSprite   = resource.PlayButtonSpriteOnPress;
				
				controls.SliderHandledSprite       = resource.SliderHandleSprite;
				controls.SliderBackgroundSprite    = resource.SliderBackgroundSprite;
				controls.SliderFillSprite          = resource.SliderFillSprite;
	
				if(resource.IsUIVisibleOnPlaybackStart)
				{
					// Shows the controls after UIControlsShowDelay, but only when the resource
					// asks for visible UI at playback start.
					controls.Show(resource.UIControlsShowDelay);
				}
			}
		}
		
		private static void DisableScreenTimeout(bool disable)
		{
			if(disable)
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}
			else
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
		}
		
		private static bool IsFlagSet(VideoResource.eUIControlFlags mask, VideoResource.eUIControlFlags flag)
		{
			// Every bit of flag must be present in mask. A multi-bit flag that only partly matches
			// returns false.
			var isSet = (mask & flag) == flag;
			
			return isSet;
		}

		private void StopAudio()
		{
			if(!AudioManager.IsInstanceNull)
			{
				AudioManager.Instance.VideoAudioSource.Stop();
			}
		}

		private Camera GetCamera()
		{
			// The CameraManager's GUI camera wins whenever that manager exists. The serialized
			// m_Camera is only the fallback.
			var camera = m_Camera;

			if(!CameraManager.IsInstanceNull)
			{
				camera = CameraManager.Instance.GUICamera;
			}

			return camera;
		}

		private void OnPlaybackCompleted(VideoResource resource)
		{
			if(resource != null)
			{
				VideoPlayerViewTelemetry.OnPlaybackCompleted(resource.Name);
			}

			// Completion and skip both stop the shared video audio source before closing.
			StopAudio();
			Close();
		}
		
		private void OnPlaybackSkipped(VideoResource resource)
		{
			if(resource != null)
			{
				VideoPlayerViewTelemetry.OnPlaybackSkipped(resource.Name);
			}
	
			StopAudio();
			Close();
		}
		
		private void OnPlaybackStarted(VideoResource resource)
		{
			if(resource != null)
			{
				VideoPlayerViewTelemetry.OnPlaybackStarted(resource.Name);
			}
		}
		
		private void OnSeekCompleted(VideoResource resource)
		{
			if(m_Player != null)
			{
				// Shared by the focus-return path and slider release. It resumes the player and
				// the audio source, then clears m_Dragged so Update drives the slider again.
				m_Player.Resume();

				if(!AudioManager.IsInstanceNull)
				{
					AudioManager.Instance.VideoAudioSource.Play();
				}
			}

			m_Dragged = false;
		}

		private void Play(VideoResource resource)
		{
			if(resource != null)
			{
				// Controls are configured before the player starts, so flags and sprites are in
				// place on the first frame.
				ConfigureControls(m_Controls, resource);
	
				SetBackgroundColor(resource.BackgroundColor);
			}
			
			if(m_Player != null)
			{
				m_Player.Play(resource);
			}
		}
		
		private void SetBackgroundColor(Color color)
		{
			var camera = GetCamera();

			if(camera != null)
			{
				camera.backgroundColor = color;
			}
		}
		
		private void Skip()
		{
			// Skipping is honoured only for skippable resources. Because the back button also
			// routes here, back does nothing during a non-skippable video.
			if(m_Player != null && m_Resource != null && m_Resource.IsSkippable)
			{
				m_Player.Skip();
			}
		}
		
		private void Pause()
		{
			// Reached from the controls' PauseAction and from focus loss. It pauses only the
			// player, not the video audio source.
			m_Player.Pause();
		}
		
		private void Resume()
		{
			m_Player.Resume();
 		}
		
		private void SeekAndResume()
		{
			// Seeks to where playback already is, purely to trigger SeekCompleted and its resume
			// logic.
			m_Player.SeekTo(m_Player.GetNormalizedTime());
		}
		
		private void RegisterDelegates()
		{
			if(m_Controls != null)
			{
				m_Controls.SkipAction    += Skip;
				m_Controls.PauseAction   += Pause;
				m_Controls.ResumeAction  += Resume;
	
				if(m_Controls.VideoSlider != null)
				{
					m_Controls.VideoSlider.SliderDragged += OnSliderDragged;
				}
			}
			
			if(m_Player != null)
			{
				m_Player.PlaybackCompleted += OnPlaybackCompleted;
				m_Player.PlaybackSkipped   += OnPlaybackSkipped;
				m_Player.PlaybackStarted   += OnPlaybackStarted;
				m_Player.SeekCompleted     += OnSeekCompleted;
			}
		
			// While the view is enabled, the flow back button acts as a skip request.
			FlowManager.Instance.OnBackButtonPressed += Skip;
		}

		private void UnregisterDelegates()
		{
			if(m_Controls != null)
			{
				m_Controls.SkipAction    -= Skip;
				m_Controls.PauseAction   -= Pause;
				m_Controls.ResumeAction  -= Resume;
	
				if(m_Controls.VideoSlider != null)
				{
					m_Controls.VideoSlider.SliderDragged -= OnSliderDragged;
				}
			}
			
			if(m_Player != null)
			{
				m_Player.PlaybackCompleted -= OnPlaybackCompleted;
				m_Player.PlaybackSkipped   -= OnPlaybackSkipped;
				m_Player.PlaybackStarted   -= OnPlaybackStarted;
				m_Player.SeekCompleted     -= OnSeekCompleted;
			}
		
			FlowManager.Instance.OnBackButtonPressed -= Skip;
		}
		
		private void OnSliderDragged(bool dragged)
		{
			if(m_Player != null)
			{
				if(dragged)
				{
					// The controls' hide timer is held while the thumb is dragged, so the controls
					// stay visible, and it restarts on release.
					m_Controls.PauseHideDelayTimer();
				}
				else
				{
					m_Controls.ResumeHideDelayTimer();
				}
				
				// Only the first drag-start pauses video and audio. Repeated drag-start events
				// while m_Dragged is true do nothing.
				if(!m_Dragged && dragged)
				{
					m_Player.Pause();

					if(!AudioManager.IsInstanceNull)
					{
						AudioManager.Instance.VideoAudioSource.Pause();
					}

					// Only ever sets true here, since dragged is true in this branch. It is
					// cleared later by OnSeekCompleted.
					m_Dragged = dragged;
				}

				if(m_Dragged && !dragged)
				{
					// On release, seeks to the thumb position, and playback resumes in
					// OnSeekCompleted. A release with no prior drag-start does nothing.
					m_Player.SeekTo(m_Controls.VideoSlider.Value);
				}
			}
			
		}

		#endregion
    }
}
