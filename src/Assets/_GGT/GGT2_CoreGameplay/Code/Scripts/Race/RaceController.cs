/*
 * Runs a two-train race from start to results. InitRace binds the two TrainControllers to the left
 * and right tracks and zeroes a per-vehicle lap table. OnLapCompleted counts laps and settles the
 * winner and loser. OnRaceOver saves single-player results, updates AI difficulty, and then either
 * hands off to the card payoff callback or opens the end-race UI. Reset, OnPause and OnResume
 * dereference both trains, so InitRace must have run before them. Winner, loser and the lap table
 * are shared state that Reset clears so the race can restart without reassigning trains.
 */
using UnityEngine;
using System.Collections.Generic;
using Landano.Advertisements;

public class RaceController : GGTGameService
{
	/// <summary>
	/// Tag under which OnRaceOver starts the ending ambience loop and under which CleanUp and Reset
	/// stop it.
	/// </summary>
	private const string AMBIENT_ENDING_SFX_TAG = "AmbientEndingSFX";
	/// <summary>
	/// Ending ambience clip for each track type; two track types share the docks loop. OnRaceOver
	/// indexes this table directly, so a track type with no entry makes the lookup throw
	/// KeyNotFoundException.
	/// </summary>
	private static readonly Dictionary<GameEnums.eTrackTypes, string> TRACK_TYPE_TO_ENDING_LOOPING_SFX = new Dictionary<GameEnums.eTrackTypes, string>{
		{ GameEnums.eTrackTypes.FUNNEL_TUNNEL, "GGT2_AMB_FTunnels_LOOP" },
		{ GameEnums.eTrackTypes.DARING_DOCKS, "GGT2_AMB_RDocks_LOOP" },
		{ GameEnums.eTrackTypes.CHILLY_CASTLE, "GGT2_AMB_Castle_LOOP" },
		{ GameEnums.eTrackTypes.ROARING_FALLS, "GGT2_AMB_RDocks_LOOP" }
	};

	/// <summary>
	/// OnRaceOver invokes this instead of showing the end-race UI when WillTriggerCardPayoff is
	/// true; CleanUp clears it.
	/// </summary>
	public System.Action<PayoffTrainCamera> m_OnMissionSuccess;
	[SerializeField]
	protected RaceContext m_RaceContext;
	[SerializeField]
	protected RubberbandController m_RubberbandController;

	protected bool m_IsRaceInit;
	protected bool m_IsRaceRestarted;
	protected TrainController m_TrainControllerLeft;
	protected TrainController m_TrainControllerRight;
	/// <summary>
	/// Set by OnRaceWon. OnLapCompleted also sets it on its own when the single-player AI finishes
	/// first, and in that case m_Loser stays null until the human finishes.
	/// </summary>
	protected TrainController m_Winner;
	protected TrainController m_Loser;
	/// <summary>
	/// Finds which controller owns a vehicle reported by a lap event. AssignTrains fills it and
	/// CleanUp sets it to null.
	/// </summary>
	protected Dictionary<VehicleBase, TrainController> m_VehicleBaseToTrainController = new Dictionary<VehicleBase, TrainController>(2);
	/// <summary>
	/// Laps finished per vehicle, which OnLapCompleted compares against GameStatusService.LapCount.
	/// </summary>
	protected Dictionary<VehicleBase, int> m_LapCompleted = new Dictionary<VehicleBase, int>(2);

	public RaceContext RaceContext
	{
		get
		{
			return m_RaceContext;
		}
	}

	public TrainController TrainControllerLeft
	{
		get
		{
			return m_TrainControllerLeft;
		}
	}

	public TrainController TrainControllerRight
	{
		get
		{
			return m_TrainControllerRight;
		}
	}

	public TrainController Winner
	{
		get
		{
			return m_Winner;
		}
	}

	public TrainController Loser
	{
		get
		{
			return m_Loser;
		}
	}

	public bool IsRaceRestarted
	{
		get
		{
			return m_IsRaceRestarted;
		}

		set
		{
			m_IsRaceRestarted = value;
		}
	}

	public RubberbandController RubberbandController{
		get{ return m_RubberbandController; }
	}

	/// <summary>
	/// True only when a human wins in single player with a positive mission reward and the
	/// character is not at FOIL evolution; a null winner gives false. The winner is read through
	/// GameSceneServices rather than from this instance's field.
	/// </summary>
	public bool WillTriggerCardPayoff
	{
		get
		{
			TrainController winner = GameSceneServices.Instance.RaceController.Winner;
			bool willTriggerCardPayoff = (winner != null) && winner.IsHuman && (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
				&& (ApplicationServices.Instance.GameStatusService.CurrentMissionReward > 0)
				&& !(ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(winner.TrainId).GetCurrentCharacterEvolution() == CharacterCard.eCharacterEvolution.FOIL);

			return willTriggerCardPayoff;
		}
	}

	public override void Init()
	{
		base.Init();

		m_RaceContext.Init();

		if (m_RubberbandController != null)
			m_RubberbandController.Init();
	}

	/// <summary>
	/// Trains are assigned and the lap table rebuilt only on the first call. Later calls, such as a
	/// restart, reuse the same trains and rely on Reset having zeroed the laps. Every call
	/// reinitializes both trains, enters the INIT race state and shows the full lap count on both
	/// gate displays.
	/// </summary>
	public void InitRace(TrainController trainControllerOne, TrainController trainControllerTwo)
	{
		RaceUtilities.Instance.Initialize();
		if (m_IsRaceInit == false)
		{
			AssignTrains(trainControllerOne, trainControllerTwo);
			m_LapCompleted.Clear();
			m_LapCompleted.Add(trainControllerOne.Vehicle, 0);
			m_LapCompleted.Add(trainControllerTwo.Vehicle, 0);
		}
		InitTrains();

		SetRaceState(eRaceStateId.INIT);
		
		int lapCount = ApplicationServices.Instance.GameStatusService.LapCount;
		RaceUtilities.Instance.RaceGate.SetLapVisuals(1, lapCount);
		RaceUtilities.Instance.RaceGate.SetLapVisuals(2, lapCount);

		m_IsRaceInit = true;
	}

	public override void CleanUp()
	{
		base.CleanUp();

		// The null check lets CleanUp run a second time after the dictionary has already been set
		// to null.
		if(m_VehicleBaseToTrainController != null)
		{
			m_VehicleBaseToTrainController.Clear();
			m_VehicleBaseToTrainController = null;
		}

		if(m_TrainControllerLeft != null)
		{
			m_TrainControllerLeft.CleanUp();
			m_TrainControllerLeft = null;
		}

		if(m_TrainControllerRight != null)
		{
			m_TrainControllerRight.CleanUp();
			m_TrainControllerRight = null;
		}

		m_Winner = null;
		m_Loser = null;
		m_OnMissionSuccess = null;

		if (m_RubberbandController != null)
		{
			m_RubberbandController.CleanUp();
		}
		AudioManager.Instance.StopLoopingSFX(AMBIENT_ENDING_SFX_TAG, false);
	}

	public override void Reset()
	{
		base.Reset();

		if (RaceUtilities.Instance != null)
		{
			if (RaceUtilities.Instance.RaceGate != null)
			{
				RaceUtilities.Instance.RaceGate.Reset();
			}

			RaceUtilities.Instance.Reset();
		}

		// The indexer reuses the vehicle keys added by InitRace, so these lines need InitRace to
		// have run.
		m_LapCompleted[m_TrainControllerLeft.Vehicle] = 0;
		m_LapCompleted[m_TrainControllerRight.Vehicle] = 0;
		m_Winner = null;
		m_Loser = null;
		m_TrainControllerLeft.Reset();
		m_TrainControllerRight.Reset();

		if (m_RubberbandController != null)
		{
			m_RubberbandController.Reset();
		}
		AudioManager.Instance.StopLoopingSFX(AMBIENT_ENDING_SFX_TAG, false);		
	}

	public override void OnPause()
	{
		base.OnPause();

		m_TrainControllerLeft.Pause();
		m_TrainControllerRight.Pause();
		m_RaceContext.Pause();

		if (m_RubberbandController != null)
		{
			m_RubberbandController.Pause();
		}
	}

	public override void OnResume()
	{
		base.OnResume();

		m_TrainControllerLeft.Resume();
		m_TrainControllerRight.Resume();
		m_RaceContext.Resume();

		if (m_RubberbandController != null)
		{
			m_RubberbandController.Resume();
		}
	}

	public void SetRaceState(eRaceStateId raceStateId)
	{
		m_RaceContext.SetCurrentState(raceStateId);
	}

	public TrainController GetTrainController(VehicleBase vehicleBase)
	{
		// Returns null for an unknown vehicle, or after CleanUp, instead of throwing.
		if(m_VehicleBaseToTrainController != null && m_VehicleBaseToTrainController.ContainsKey(vehicleBase))
		{
			return m_VehicleBaseToTrainController[vehicleBase];
		}

		return null;
	}

	public void OnLapCompleted(VehicleBase vehicleBase)
	{
		if (m_Winner != null && m_Loser != null)
		{
			//we already have our winner and loser, 
			//this must be a cleanup to end the loser's race
			m_Loser.SetState(eTrainStateID.END);
		}
		else
		{
			m_LapCompleted[vehicleBase]++;
			int lapCount = ApplicationServices.Instance.GameStatusService.LapCount;
			// With LapCount 3, a vehicle's third report reaches the finish branch. Earlier reports
			// only update the lap display, and only for a human train.
			if (m_LapCompleted[vehicleBase] >= lapCount)
			{
				//we need to figure out who won and which was the loser
				TrainController trainController = (m_Winner != null) ? m_Winner : GetTrainController(vehicleBase);
				// In single player, an AI that finishes first is recorded as winner and stopped,
				// but the race is not settled yet. When the human later finishes, m_Winner is
				// non-null, so trainController is the AI, and OnRaceWon makes it the winner and
				// the human the loser. A human finishing first, or either train in two-player
				// mode, settles the race at once.
				if (m_Winner == null && ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER && !trainController.IsHuman)
				{
					m_Winner = trainController;
					m_Winner.SetState(eTrainStateID.END);
				}
				else
				{
					OnRaceWon(trainController);
					// tell both train who won and loss
					m_Winner.SetState(eTrainStateID.END);
					m_Loser.SetState(eTrainStateID.END_AUTOPILOT);
				}

				RaceUtilities.Instance.RaceGate.PlayFinishLineParticles();
			}
			else if (GetTrainController(vehicleBase).IsHuman)
			{
				PlayLapVOAndSFX(m_LapCompleted[vehicleBase]);

				// Index 1 is the left track and 2 the right, matching InitRace. The display shows
				// laps left: with LapCount 3 and 1 lap done it shows 2.
				int raceIndex = (GetTrainController(vehicleBase) == m_TrainControllerLeft) ? 1 : 2;
				RaceUtilities.Instance.RaceGate.SetLapVisuals(raceIndex, lapCount - m_LapCompleted[vehicleBase]);
			}
		}
	}

	/// <summary>
	/// Assumes Winner is set, and in single player that Loser is set too, which OnRaceWon ensures.
	/// </summary>
	public void OnRaceOver(PayoffTrainCamera winnerCamera = null)
	{
		if (GameSceneServices.Instance.RaceController.Winner.IsHuman)
		{
			// Save free loop completions
			SaveManager.Instance.Save("FREE_LOOP_COMPLETED", true);
		}
		else
		{
			//play ending win/loss loop sfx
			GameEnums.eTrackTypes trackType = ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID;
			AudioManager.Instance.PlayLoopingSFX(
				AMBIENT_ENDING_SFX_TAG, 
				TRACK_TYPE_TO_ENDING_LOOPING_SFX[trackType], 
				1f);
		}

		if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
		{
			// Evaluate player's performance
			GameSceneServices.Instance.PlayerEvaluationService.OnEvaluationOver();

			// Calculate AI difficulty for next race
			GameEnums.eTrainIDs firstPlaceTrainID = GameSceneServices.Instance.RaceController.Winner.IsHuman ? GameSceneServices.Instance.RaceController.Winner.TrainId : GameSceneServices.Instance.RaceController.Loser.TrainId;

			// firstPlaceTrainID holds the human's train either way: the winner when the human won,
			// otherwise the loser. In single player the loser is the human, because AssignTrains
			// makes the second train AI.
			ApplicationServices.Instance.AIDifficultyService.UpdateCampaignWinLossStreak(
				firstPlaceTrainID,
				GameSceneServices.Instance.RaceController.Winner.IsHuman,
                ApplicationServices.Instance.GameStatusService.RivalLevel);
            
			// Save whether the last mission failed
			SaveManager.Instance.Save("LAST_MISSION_FAILED", !GameSceneServices.Instance.RaceController.Winner.IsHuman);

			// Save track direction
			GameEnums.eTrackTypes trackType = ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID;
			// Direction is saved only for tracks listed as reversible, keyed by the track type
			// name plus a shared suffix.
			bool isReversable = GameConstants.REVERSABLE_TRACKS.Contains(trackType);
			if (isReversable)
				SaveManager.Instance.Save(trackType.ToString() + GameConstants.TRACK_DIRECTION_ON_LAST_PLAY_SAVE_KEY, ApplicationServices.Instance.GameStatusService.IsReversed);
		}

		// Wait to trigger race win screens if card payoff happens
		if (WillTriggerCardPayoff && m_OnMissionSuccess != null)
		{
			// Stored so the payoff flow knows which train's card to reward; the end-race UI is not
			// opened on this path.
			ApplicationServices.Instance.GameStatusService.TrainAwaitingPayoff = GameSceneServices.Instance.RaceController.Winner.TrainId;
			m_OnMissionSuccess.Invoke(winnerCamera);
		}
		else
		{
			// The interstitial plays only after an AI win or a two-player race, and only when the
			// ChartBoostEnabled inspector flag is set.
			if (!GameSceneServices.Instance.RaceController.Winner.IsHuman || ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS) {
				if (ApplicationServices.Instance.ChartBoostEnabled)
				{
                    AdvertisementHelper.ShowInterstitial("EndRaceMenu", 0.0f, string.Empty);
				}
			}

			GameSceneServices.Instance.GameUIService.SetPauseButtonPanel(false);
			GameSceneServices.Instance.GameUIService.SetEndRaceUIStatus(true);
		}
	}

	/// <summary>
	/// The player UIs are bound to trainControllerOne and trainControllerTwo before any side swap,
	/// so each UI follows its train rather than its track. TrainsOnTracksSwitched decides which
	/// train goes on the left. In single player trainControllerTwo is forced to AI.
	/// </summary>
	protected void AssignTrains(TrainController trainControllerOne, TrainController trainControllerTwo)
	{
		bool isSinglePlayer = ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER;
		if (isSinglePlayer)
			trainControllerTwo.IsHuman = false;

		GameSceneServices.Instance.GameUIService.SetupRaceUI();
		trainControllerOne.PlayerRaceUI = GameSceneServices.Instance.GameUIService.PlayerOneRaceUI;
		trainControllerTwo.PlayerRaceUI = GameSceneServices.Instance.GameUIService.PlayerTwoRaceUI;

		if (!ApplicationServices.Instance.GameStatusService.TrainsOnTracksSwitched)
		{
			m_TrainControllerLeft = trainControllerOne;
			m_TrainControllerRight = trainControllerTwo;
		}
		else
		{
			m_TrainControllerLeft = trainControllerTwo;
			m_TrainControllerRight = trainControllerOne;
		}

		// Cleared first because Dictionary.Add throws on a key that is already present.
		m_VehicleBaseToTrainController.Clear();
		m_VehicleBaseToTrainController.Add(m_TrainControllerLeft.Vehicle, m_TrainControllerLeft);
		m_VehicleBaseToTrainController.Add(m_TrainControllerRight.Vehicle, m_TrainControllerRight);
	}

	protected void InitTrains()
	{
		m_TrainControllerLeft.Init();
		m_TrainControllerRight.Init();
	}

	protected void OnRaceWon(TrainController trainController)
	{
		m_Winner = trainController;
		// The loser is always the train on the other side, so both fields are set together.
		m_Loser = (trainController == m_TrainControllerLeft) ? m_TrainControllerRight : m_TrainControllerLeft;
		// Progression is saved before telemetry is sent and before the race state moves to END.
		TrySaveProgression();

		GenericFunctions.GGTTelemetryData genericTelemetryData = GenericFunctions.GetGenericTelemetryData();

		if (trainController.IsHuman)
		{
			if (genericTelemetryData.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
				Telemetry.Race_Completed_Won(genericTelemetryData.GameMode.ToString(), m_Winner.TrainId.ToString());

			if (genericTelemetryData.GameMode == GameEnums.eGameModes.TWO_PLAYERS)
				Telemetry.Race_Completed_Won(genericTelemetryData.GameMode.ToString(), m_Winner.TrainId + "," + m_Loser.TrainId);
		}
		else
		{
			Telemetry.Race_Completed_Lost(genericTelemetryData.TrainPlayer1, genericTelemetryData.RivalTrain);
		}

		SetRaceState(eRaceStateId.END);
	}

	protected void TrySaveProgression()
	{
		bool isSinglePlayer = ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER;
		// This static flag is reset on every call so it reflects only this race. It becomes true
		// only when a positive reward is actually added.
		CogPayoff.m_WasCogProgressionSavedOnRaceWon = false;

		if (isSinglePlayer && m_Winner.IsHuman)
		{
			CharacterDatas.CharacterData characterCardData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Winner.TrainId);
			int currentMissionCardReward = ApplicationServices.Instance.GameStatusService.CurrentMissionReward;
            // Example: progression 4 plus reward 2 gives 6, which counts as maxed, so nothing is
            // added. Progression 2 plus reward 2 gives 4, so both cog counters grow by 2 and the
            // character data is saved.
            bool isMaxphoto = (characterCardData.CogWheelProgression + currentMissionCardReward) >= 6;

			if (!isMaxphoto)
			{
                if (currentMissionCardReward > 0)
                {
                    CogPayoff.m_WasCogProgressionSavedOnRaceWon = true;
                }
                ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Winner.TrainId).CogPiecesCollected += currentMissionCardReward;
				ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Winner.TrainId).CogWheelProgression += currentMissionCardReward;

				ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_Winner.TrainId).SaveAll();
			}

			// The recently defeated track is saved when cogs were added, or when the reward is 0
			// regardless of progression.
			if(!isMaxphoto || currentMissionCardReward == 0)
			{
				SaveManager.Instance.Save(MissionMap.GetFormattedSaveKey(m_Winner.TrainId, "_RecentlyDefeatedTrack"), (int)ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID);
			}
		}
	}

	private void PlayLapVOAndSFX(int lapsFinished)
	{
		// Voice and sound follow the laps remaining. 1 plays the last-lap cue; 2 to 5 play the
		// generic lap cue with their own voice line; any other value plays nothing. For example,
		// LapCount 3 after lap 1 gives 2.
		int lapsRemaining = ApplicationServices.Instance.GameStatusService.LapCount - lapsFinished;

		switch(lapsRemaining)
		{
			case 1:
			{
				VOController.PlayVoiceOver(VOController.eVoiceOvers.RACING_LAP_1.ToString(), null);
				AudioManager.Instance.PlaySFX("GGT2_IG_LastLap", false);
				break;
			}
			case 2:
			{
				VOController.PlayVoiceOver(VOController.eVoiceOvers.RACING_LAP_2.ToString(), null);
				AudioManager.Instance.PlaySFX("GGT2_IG_Lap", false);
				break;
			}
			case 3:
			{
				VOController.PlayVoiceOver(VOController.eVoiceOvers.RACING_LAP_3.ToString(), null);
				AudioManager.Instance.PlaySFX("GGT2_IG_Lap", false);
				break;
			}
			case 4:
			{
				VOController.PlayVoiceOver(VOController.eVoiceOvers.RACING_LAP_4.ToString(), null);
				AudioManager.Instance.PlaySFX("GGT2_IG_Lap", false);
				break;
			}
			case 5:
			{
				VOController.PlayVoiceOver(VOController.eVoiceOvers.RACING_LAP_5.ToString(), null);
				AudioManager.Instance.PlaySFX("GGT2_IG_Lap", false);
				break;
			}
		}
	}
}
