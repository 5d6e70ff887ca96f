/*
 * Runs the countdown before the race. On begin it plays the track's music if one is mapped, starts
 * the UI countdown, puts both trains into their race-start state and sends race-start telemetry.
 * When the countdown reports done, OnCountdownDone puts both cameras in the free state, shows the
 * pause button, enables the gate banner and marks the state done.
 */
using UnityEngine;
using DG.Tweening;

public class RaceStartState : RaceBaseState
{
	protected const string DEFAULT_FREE_CAM_STATE_NAME = "FREE";
	protected int m_FreeCameraAnimStateId = int.MaxValue;

	/// <summary>
	/// int.MaxValue means not yet hashed. Awake normally fills the value, and the getter hashes it
	/// lazily if it is read before Awake.
	/// </summary>
	public int		FreeCameraAnimStateId			{ get { if (m_FreeCameraAnimStateId == int.MaxValue) m_FreeCameraAnimStateId = Animator.StringToHash(DEFAULT_FREE_CAM_STATE_NAME); return m_FreeCameraAnimStateId; } }

	#region Unity Interface
	protected override void Awake()
	{
		base.Awake();
		m_FreeCameraAnimStateId = Animator.StringToHash(DEFAULT_FREE_CAM_STATE_NAME);
	}
	#endregion

	#region Interface
	public override void OnBegin()
	{
		base.OnBegin();
		
		GameEnums.eTrackTypes track = ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID;

		if(GameConstants.TRACK_MUSIC.ContainsKey(track))
			ApplicationServices.Instance.AudioService.PlayMusic( GameConstants.TRACK_MUSIC[track]);

		GameSceneServices.Instance.GameUIService.StartRaceCountdown(OnCountdownDone);
		GameSceneServices.Instance.RaceController.TrainControllerLeft.SetState(eTrainStateID.RACE_START);
		GameSceneServices.Instance.RaceController.TrainControllerRight.SetState(eTrainStateID.RACE_START);

		GenericFunctions.GGTTelemetryData telemData = GenericFunctions.GetGenericTelemetryData();
		if (telemData.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			Telemetry.Race_Started(telemData.GameMode.ToString(), telemData.TrainPlayer1);
		}

		if (telemData.GameMode == GameEnums.eGameModes.TWO_PLAYERS)
		{
			// Two-player telemetry joins both trains with a comma, so trains A and B are sent as
			// "A,B". Game modes other than these two send no race-start event.
			string trainStr = telemData.TrainPlayer1 + "," + telemData.TrainPlayer2;
			Telemetry.Race_Started(telemData.GameMode.ToString(), trainStr);
		}

	}
	#endregion

	#region Implementation
	protected void OnCountdownDone()
	{
		GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(GameSceneServices.Instance.RaceController.TrainControllerLeft.Vehicle, FreeCameraAnimStateId );
		GameSceneServices.Instance.GameCamerasController.PlayAnimatorState(GameSceneServices.Instance.RaceController.TrainControllerRight.Vehicle, FreeCameraAnimStateId );
		GameSceneServices.Instance.GameUIService.SetPauseButtonPanel(true);
		RaceUtilities.Instance.RaceGate.EnableBannerVisuals();
		m_IsDone = true;

		// The FTUX race-started step is sent only once per save, guarded by a saved flag.
		if (!SaveManager.Instance.Load("TELEMETRY_FTUX_RACE_STARTED", false))
		{
		    Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.RACE_STARTED.ToString());
		    SaveManager.Instance.Save("TELEMETRY_FTUX_RACE_STARTED", true);
		}
	}
	#endregion
}
