/*
 * Runs the pre-race track preview: it plays the track's voice-over and audio, then plays the
 * scene's preview camera segments in order, and each segment's completion calls OnSegmentDone to
 * start the next one. A skip button, offered after the white screen fades and only for tracks
 * already previewed, flags the run so that the next completion ends it. OnPreviewSegmentsDone
 * unhooks handlers, restores audio and saves the track as seen. A frame later it sets the cameras
 * at the start line and shows the start-race UI, whose callback resets the segments and marks the
 * state done. Without segments, or on a restarted race, it jumps straight to that ending.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using DG.Tweening;

using TelraTia.Extensions;

public class RacePreviewState : RaceBaseState
{
	#region  Constants
	protected const string CAMERA_ANIMATOR_START_LINE_STATE_NAME = "START_LINE";
	protected const string CAMERA_ANIMATOR_START_LINE_MULTI_STATE_NAME = "START_LINE_MULTI";
	#endregion

	#region  Members
	protected List<RacePreviewCameraSegment> m_RacePreviewCameraSegments;
	protected int m_CurrentSegmentIndex;
	/// <summary>
	/// Both hash fields use int.MaxValue to mean not yet computed, so each property hashes its
	/// state name on first read and returns the cached value after that.
	/// </summary>
	protected int m_CameraAnimatorStartLineStateInt = int.MaxValue;
	protected int m_CameraAnimatorStartLineMultiStateInt = int.MaxValue;
	/// <summary>
	/// Set by the skip button. OnSegmentDone checks it to end the preview instead of playing the
	/// next segment, and OnRaceUIShown clears it for the next run.
	/// </summary>
	protected bool m_IsSkipButtonFired;
	/// <summary>
	/// The track type is read once in OnBegin and reused to look up, and later stop, the intro
	/// sound, the music and the ambient loop.
	/// </summary>
	private GameEnums.eTrackTypes m_Track;
	#endregion

	#region Properties
	public int CameraAnimatorStartLineStateInt
	{
		get {
			if (m_CameraAnimatorStartLineStateInt == int.MaxValue) {
				m_CameraAnimatorStartLineStateInt = Animator.StringToHash( CAMERA_ANIMATOR_START_LINE_STATE_NAME );
			}
			return m_CameraAnimatorStartLineStateInt;
		}
	}

	public int CameraAnimatorStartLineMultiStateInt
	{
		get {
			if (m_CameraAnimatorStartLineMultiStateInt == int.MaxValue) {
				m_CameraAnimatorStartLineMultiStateInt = Animator.StringToHash( CAMERA_ANIMATOR_START_LINE_MULTI_STATE_NAME );
			}
			return m_CameraAnimatorStartLineMultiStateInt;
		}
	}
	#endregion

	// INTERFACE ==============================================================
	#region Interface
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Segments are only assigned in OnBegin, so the list is still null if the state is
		// destroyed before it ever began.
		if (m_RacePreviewCameraSegments != null)
		{
			int count = m_RacePreviewCameraSegments.Count;
			for (int i = 0; i < count; i++) 
			{
				m_RacePreviewCameraSegments[i].CleanUp();
			}
		}
	}

	public override void OnBegin()
	{
		base.OnBegin();

		m_Track = ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID;

		m_RacePreviewCameraSegments = RaceUtilities.Instance.RacePreviewCameraSegments;

		// The preview runs only when the scene supplies at least one segment and the race is not a
		// restart. Otherwise the else branch finishes the preview at once so the state still
		// advances.
		if (m_RacePreviewCameraSegments != null  && 
			m_RacePreviewCameraSegments.Count > 0 && 
			!GameSceneServices.Instance.RaceController.IsRaceRestarted)
		{

			VOController.PlayVoiceOverQueuedOnce("RACESTART_TRACK_PRESENTATION");
			// Unlike the sound lookups below, this map is indexed without a ContainsKey check, so
			// any track that reaches this point needs an entry in it.
			VOController.PlayVoiceOverQueuedOnce(VOUtilities.TRACK_TYPE_TO_PRESENTATION_VO[m_Track]);
		
			if(GameConstants.INTRO_SFX_FOR_TRACK.ContainsKey(m_Track))
				AudioManager.Instance.PlaySFX(GameConstants.INTRO_SFX_FOR_TRACK[m_Track]);

			//If track has a camera fly-by
			if(GameConstants.INTRO_MUSIC_FOR_TRACK.ContainsKey(m_Track))
			{
				//Play track-specific music
				AudioManager.Instance.SetMusicAsLooping(false);
				AudioManager.Instance.PlayMusic(GameConstants.INTRO_MUSIC_FOR_TRACK[m_Track]);

				//Open up the audio filter
				if(m_Track == GameEnums.eTrackTypes.ROARING_FALLS && 
					!ApplicationServices.IsInstanceNull && 
					ApplicationServices.Instance.AudioService != null)
				{
					// This filter change is made for this one track only. OnPreviewSegmentsDone
					// sets it back to the default frequency under the same conditions.
					ApplicationServices.Instance.AudioService.SetLowPassFilterFrequency(GameConstants.RF_FLY_BY_LOW_PASS_FILTER_FREQUENCY);
				}

			}

			// The ambient loop starts here and is stopped in OnPreviewSegmentsDone, so it lasts
			// only as long as the preview.
			if(GameConstants.AMBIENT_LOOPING_SFX_FOR_TRACK.ContainsKey(ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID))
				GameConstants.AMBIENT_LOOPING_SFX_FOR_TRACK[ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID].PlayLoopingSFX();


			int count = m_RacePreviewCameraSegments.Count;
			for (int i = 0; i < count; i++) 
			{
				m_RacePreviewCameraSegments[i].Init();
				// This removes any handler left over from a previous run. PlayNextSegment
				// subscribes each segment just before playing it, so no segment ends up holding
				// two subscriptions and advancing twice.
				m_RacePreviewCameraSegments[i].m_OnCompleted -= OnSegmentDone;
			}
			m_CurrentSegmentIndex = 0;
			// Only segment 0 is started here; each later segment is started from OnSegmentDone.
			PlayNextSegment();

			// The audio listener goes under the preview camera for the fly-by, and
			// MoveCameraToStartLine later re-parents it for the race layout.
			SetupAudioListener();
		}
		else
		{
			// if we don't have race preview camera segments, then just act like we're done with the preview.
			OnPreviewSegmentsDone();
		}


		// Trigger hide next frame
		this.StartStoppableCoroutine(HideWhiteScreenRendererOnNextFrame());

        // The FTUX race-intro telemetry step is sent once per save: the saved flag defaults to
        // false and is set right after sending.
        if (!SaveManager.Instance.Load("TELEMETRY_FTUX_RACE_INTRO", false))
        {
            Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.RACE_INTRO.ToString());
            SaveManager.Instance.Save("TELEMETRY_FTUX_RACE_INTRO", true);
        }
    }

	#endregion

	// IMPLEMENTATION =========================================================
	#region Implementation
	protected void PlayNextSegment()
	{
		if (m_RacePreviewCameraSegments.Count > 0)
		{
			// Only the segment about to play is subscribed, so just one segment can report
			// completion at a time and m_CurrentSegmentIndex stays in step with the one that
			// finished.
			m_RacePreviewCameraSegments[m_CurrentSegmentIndex].m_OnCompleted += OnSegmentDone;
			m_RacePreviewCameraSegments[m_CurrentSegmentIndex].Play();
		}
	}

	protected IEnumerator HideWhiteScreenRendererOnNextFrame()
	{
		yield return new WaitForEndOfFrame();
		// The callback is set before Hide so it is in place when the 0.25 second linear fade ends.
		// The skip button is offered only from this callback.
		GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = OnInitialWhiteScreenHidden;
		GameSceneServices.Instance.GameUIService.WhiteScreenController.Hide(0.25f, Ease.Linear, true);
	}

	protected void OnInitialWhiteScreenHidden(bool isHidden, WhiteScreenController whiteScreenController)
	{
		TryShowSkipButton();
	}
	
	protected void TryShowSkipButton()
	{
		// Example with three segments: the button is offered while the index is 0 or 1, but not at
		// 2, the last one. The seen flag is written only when a preview ends, so a track's first
		// preview cannot be skipped.
		if (this.m_RacePreviewCameraSegments != null && 
			this.m_RacePreviewCameraSegments.Count > 0
			&& m_CurrentSegmentIndex < this.m_RacePreviewCameraSegments.Count - 1 
			&& GameSceneServices.Instance.RaceController.IsRaceRestarted == false
			&& IsCurrentTrackPreviewPreviouslySeen())
		{
			GameSceneServices.Instance.GameUIService.SetRacePreviewSkipButtonPanel(true);
			GameSceneServices.Instance.GameUIService.SkipButton.ButtonFiredResponse += OnSkipButtonFired;
		}
	}

	protected void OnSkipButtonFired()
	{
		// The flag is set before Skip, so if the skipped segment then reports completion,
		// OnSegmentDone ends the preview instead of playing the next segment. Removing the handler
		// makes a second press do nothing.
		m_IsSkipButtonFired = true;
		GameSceneServices.Instance.GameUIService.SetRacePreviewSkipButtonPanel(false);
		GameSceneServices.Instance.GameUIService.SkipButton.ButtonFiredResponse -= OnSkipButtonFired;

		if (this.m_RacePreviewCameraSegments != null && this.m_RacePreviewCameraSegments.Count > 0)
		{
			m_RacePreviewCameraSegments[m_CurrentSegmentIndex].Skip();
		}
		
		// On skip, the intro sound and music are cut at once, while the ambient loop keeps running
		// until OnPreviewSegmentsDone stops it.
		if(GameConstants.INTRO_SFX_FOR_TRACK.ContainsKey(m_Track))
			AudioManager.Instance.StopSFX(GameConstants.INTRO_SFX_FOR_TRACK[m_Track]);

		if(GameConstants.INTRO_MUSIC_FOR_TRACK.ContainsKey(m_Track))
			AudioManager.Instance.StopMusic();
	}
	
	protected void OnSegmentDone()
	{
		// Example with two segments: after segment 0 the index becomes 1 and segment 1 plays;
		// after segment 1 it becomes 2, which equals Count, so the preview ends.
		m_RacePreviewCameraSegments[m_CurrentSegmentIndex].m_OnCompleted -= OnSegmentDone;
		m_CurrentSegmentIndex += 1;

		if (m_CurrentSegmentIndex >= m_RacePreviewCameraSegments.Count || m_IsSkipButtonFired)
		{
			OnPreviewSegmentsDone();
		}
		else
		{
			// go to next segment
			PlayNextSegment();
		}
	}
	
	protected void OnPreviewSegmentsDone()
	{
		// This method is reached both from the normal end and directly from OnBegin, so each
		// cleanup step copes with never having been set up; removing a handler that was never
		// added has no effect.
		if  (this.m_RacePreviewCameraSegments != null && this.m_RacePreviewCameraSegments.Count > 0)
		{			
			int count = m_RacePreviewCameraSegments.Count;
			for (int i = 0; i < count; i++) 
			{
				m_RacePreviewCameraSegments[i].m_OnCompleted -= OnSegmentDone;
			}
		}

		if(GameConstants.AMBIENT_LOOPING_SFX_FOR_TRACK.ContainsKey(m_Track))
			GameConstants.AMBIENT_LOOPING_SFX_FOR_TRACK[m_Track].StopLoopingSFX();
			
		if(m_Track == GameEnums.eTrackTypes.ROARING_FALLS && 
			!ApplicationServices.IsInstanceNull && 
			ApplicationServices.Instance.AudioService != null)
		{
			ApplicationServices.Instance.AudioService.SetLowPassFilterFrequency(GameConstants.DEFAULT_LOW_PASS_FILTER_FREQUENCY);
		}

		if (GameSceneServices.Instance.GameUIService.SkipPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWING || GameSceneServices.Instance.GameUIService.SkipPanel.CurrentStatus == EliteUIPanel.ePanelStatus.SHOWN)
		{
			GameSceneServices.Instance.GameUIService.SetRacePreviewSkipButtonPanel(false);
		}
		
		GameSceneServices.Instance.GameUIService.SkipButton.ButtonFiredResponse -= OnSkipButtonFired;

		// The track is marked as previewed here, on the no-segment and restart paths as well, so
		// later visits can offer the skip button.
		SaveCurrentTrackPreviewSeen();

		this.StartStoppableCoroutine(FinishPreviewSegmentsDoneOnNextFrame());
	}

	protected IEnumerator FinishPreviewSegmentsDoneOnNextFrame()
	{
		yield return new WaitForEndOfFrame();
		MoveCameraToStartLine();
		ShowUI();
	}

	protected void MoveCameraToStartLine()
	{
		// Single player shows only the human train's half of the screen: the left train if it is
		// human, otherwise the right one, with the side taken from its lane. The audio listener
		// follows that train's camera, and 3D sound is allowed.
		if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			TrainController trainController = GameSceneServices.Instance.RaceController.TrainControllerLeft.IsHuman
				? GameSceneServices.Instance.RaceController.TrainControllerLeft
				: GameSceneServices.Instance.RaceController.TrainControllerRight;

			ScreenDivisionController.eScreenDivisionType type = trainController.RaceLane.TrackSide == RaceLane.eTrackSide.LEFT ? ScreenDivisionController.eScreenDivisionType.CAMERA_LEFT_ONLY : ScreenDivisionController.eScreenDivisionType.CAMERA_RIGHT_ONLY;

			GameSceneServices.Instance.GameCamerasController.ScreenDivisionController.SetScreenDivisionType(type, 0.0f, false);
			GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(trainController.Vehicle, CameraAnimatorStartLineStateInt);
			GameSceneServices.Instance.GameCamerasController.AddAudioListenerUnderCamera(trainController.Vehicle);
			GameSceneServices.Instance.GameSceneAudioService.OnlyPlay2DSfx = false;
		}
		else
		{
			// The two-train layout shows both cameras, except in video recording mode, which shows
			// only the left one. The listener goes back to its default parent, and only 2D sound
			// effects play.
			ScreenDivisionController.eScreenDivisionType type = ScreenDivisionController.eScreenDivisionType.BOTH_CAMERA;
			if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.VideoRecordingMode)
			{
				type = ScreenDivisionController.eScreenDivisionType.CAMERA_LEFT_ONLY;
			}
			GameSceneServices.Instance.GameCamerasController.ScreenDivisionController.SetScreenDivisionType(type, 0.0f, false);

			VehicleBase vehicle = GameSceneServices.Instance.RaceController.TrainControllerLeft.Vehicle;
			GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(vehicle, CameraAnimatorStartLineMultiStateInt);

			vehicle = GameSceneServices.Instance.RaceController.TrainControllerRight.Vehicle;
			GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(vehicle, CameraAnimatorStartLineMultiStateInt);
			
			ApplicationServices.Instance.AudioService.ResetAudioListenerParent();
			GameSceneServices.Instance.GameSceneAudioService.OnlyPlay2DSfx = true;
		}
	}

	protected void ShowUI()
	{
		GameSceneServices.Instance.GameUIService.ShowStartRaceUI( OnRaceUIShown );
	}
	
	
	protected void OnRaceUIShown()
	{
		// The segments are reset and the skip flag cleared before m_IsDone is set, so the state
		// can begin again from a clean slate.
		Reset();
		m_IsSkipButtonFired = false;
		m_IsDone = true;
	}
	
	protected void Reset()
	{
		if  (this.m_RacePreviewCameraSegments != null)
		{			
			int count = m_RacePreviewCameraSegments.Count;
			for (int i = 0; i < count; i++) 
			{
				m_RacePreviewCameraSegments[i].Reset();
			}
		}
	}

	protected bool IsCurrentTrackPreviewPreviouslySeen()
	{
		// Reads the per-track seen flag, which defaults to false when nothing was saved. The
		// current track needs a key in this map.
		return SaveManager.Instance.Load<bool> (GameConstants.TRACK_IDS_TO_PREVIEW_SEEN_SAVE_KEY[ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID], false);
	}

	protected void SaveCurrentTrackPreviewSeen()
	{
		SaveManager.Instance.Save(GameConstants.TRACK_IDS_TO_PREVIEW_SEEN_SAVE_KEY[ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID], true);
	}

	// AUDIO
	protected void SetupAudioListener()
	{
		GameSceneServices.Instance.GameCamerasController.AddAudioListenerUnderPreviewCamera();
		GameSceneServices.Instance.GameSceneAudioService.OnlyPlay2DSfx = false;
	}
	
	#endregion
}
