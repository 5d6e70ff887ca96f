/*
 * Plays the end-of-race sequence as a chain of callbacks. On entry it slows time, triggers the
 * barrier-explosion camera states and switches the screen to the winner's side. A white flash then
 * plays, followed by the win or lose audio, teleporting both trains, the final camera and a
 * delayed winner text with voice-overs. If a card payoff follows, the winner rolls off while the
 * screen fades to white and a payoff camera is created; otherwise the race is ended at once. Both
 * timers advance only in UpdateState, so every delayed step depends on the state being updated.
 */
using System;
using TelraTia.Voiceovers.VoiceoverResources;
using DG.Tweening;
using UnityEngine;

public class RaceEndState : RaceBaseState {

    const string BARRIER_EXPLOSION_CAM_STATE_NAME = "BARRIER_EXPLOSION";
    /// <summary>
    /// Race-ratio threshold at the moment of overtaking the AI; a human win above it can pick the
    /// turn-of-events voice-over.
    /// </summary>
    protected const float TURN_OF_EVENT_RATIO = 0.95f;

    protected const float WHITE_FLASH_DELAY = 1.0f;
    protected const float SHOW_WINNER_TEXT_DELAY = 1.0f;
    protected const float MOVE_WINNER_DURATION = 1.0f;

    [Header("Audio")]
    [SerializeField] protected AudioClip m_RaceWon;
    [SerializeField] protected AudioClip m_RaceLost;
    [SerializeField] protected AudioClip m_CharWinsTextSFX;
    
    [SerializeField] protected Color m_WinnerTextColor = Color.white;

    /// <summary>
    /// Shared by two delays (the flash wait and the winner-text wait); each Start call gives its
    /// own duration.
    /// </summary>
    protected Timer m_Sequencetimer = new Timer(0);
    protected Timer m_MoveWinnerTimer = new Timer(MOVE_WINNER_DURATION);

    protected bool m_IsTextShown;
    protected PayoffTrainCamera m_PayoffTrainCamera;

    /// <summary>
    /// Animator hash of the explosion camera state, which OnBegin plays on both players' cameras.
    /// </summary>
    public int ExplosionCamStateName {
        get {
            const int invalid = Int32.MaxValue;
            int value = invalid;
            if (value == invalid) {
                value = Animator.StringToHash(BARRIER_EXPLOSION_CAM_STATE_NAME);
            }
            return value;
        }
    }

    /// <summary>
    /// Stops both timers and removes their callbacks so neither fires on a destroyed state.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();

        if(m_Sequencetimer != null) {
            m_Sequencetimer.Stop();
            m_Sequencetimer.m_OnDone = null;
        }

        if(m_MoveWinnerTimer != null) {
            m_MoveWinnerTimer.Stop();
            m_MoveWinnerTimer.m_OnDone = null;
        }
    }

    public override void OnBegin() {
        base.OnBegin();

        // Makes both timers follow the pause manager so the sequence waits during a pause.
        m_Sequencetimer.IsHandlingPauseManager = true;
        m_MoveWinnerTimer.IsHandlingPauseManager = true;
        m_MoveWinnerTimer.m_OnDone = OnWinnerOutOfScreen;

        GameSceneServices.Instance.GameUIService.OnRaceEnd();

        GameSceneServices.Instance.TimeScaleService.ResetTimeScale();
        GameSceneServices.Instance.RaceController.RubberbandController.Deactivate();

        AudioManager.Instance.PlaySFX("GGT2_IG_EndOfRaceWin");
        
        SetWinnerScreenDivision();

        // Slow motion for the explosion; the time scale is reset in OnWhiteFlashDone.
        GameSceneServices.Instance.TimeScaleService.SetTimeScale(0.2f, 0.8f);

        GameSceneServices.Instance.GameCamerasController.PlayAnimatorState( GameSceneServices.Instance.RaceController.TrainControllerLeft.Vehicle, ExplosionCamStateName );
        GameSceneServices.Instance.GameCamerasController.PlayAnimatorState( GameSceneServices.Instance.RaceController.TrainControllerRight.Vehicle, ExplosionCamStateName );

        //Telemetry for FTUX
        if (!SaveManager.Instance.Load(SaveDataConstants.TELEMETRY_FTUX_RACE_COMPLETED, false)) {
            Telemetry.FTUX_Solo_Steps(GameEnums.eTelemetryFtuxSteps.RACE_COMPLETED.ToString());
            // Saving the flag makes later race ends skip this telemetry step.
            SaveManager.Instance.Save(SaveDataConstants.TELEMETRY_FTUX_RACE_COMPLETED, true);
        }
    }

    /// <summary>
    /// This is the only place where the sequence timers advance.
    /// </summary>
    public override void UpdateState() {
        base.UpdateState();

        m_Sequencetimer.Update();
        m_MoveWinnerTimer.Update();
    }

    /// <summary>
    /// Picks the single-camera layout for the winner's track side. If that layout is already
    /// showing, a one-second timer stands in for the transition; otherwise the controller runs a
    /// one-second transition. Both paths lead to OnScreenDivisionDone, and with no winner the
    /// sequence stops here.
    /// </summary>
    protected void SetWinnerScreenDivision() {
        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        if (winner != null) {
            RaceLane.eTrackSide trackSide = winner.RaceLane.TrackSide;
            ScreenDivisionController.eScreenDivisionType type = trackSide == RaceLane.eTrackSide.LEFT ? ScreenDivisionController.eScreenDivisionType.CAMERA_LEFT_ONLY : ScreenDivisionController.eScreenDivisionType.CAMERA_RIGHT_ONLY;
            if(GameSceneServices.Instance.GameCamerasController.ScreenDivisionController.CurrentDivision == type) {
                m_Sequencetimer.m_OnDone = OnScreenDivisionDone;
                m_Sequencetimer.Start(WHITE_FLASH_DELAY);
            } else {
                GameSceneServices.Instance.GameCamerasController.ScreenDivisionController.m_OnScreenDivisionDone = OnScreenDivisionDone;
                GameSceneServices.Instance.GameCamerasController.ScreenDivisionController.SetScreenDivisionType(type, 1.0f, ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER);
            }
        }
    }

    protected void OnScreenDivisionDone() {
        // The callback is cleared so that later division changes do not start the flash again.
        GameSceneServices.Instance.GameCamerasController.ScreenDivisionController.m_OnScreenDivisionDone = null;
        ShowWhiteFlash();
    }

    protected void ShowWhiteFlash() {
        ApplicationServices.Instance.AudioService.StopMusic();
        // The flash's completion callback moves the sequence on to OnWhiteFlashDone.
        GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = OnWhiteFlashDone;
        GameSceneServices.Instance.GameUIService.WhiteScreenController.Show(Color.white, 0.2f, Ease.Linear, true);
    }

    protected void OnWhiteFlashDone(bool isHidden, WhiteScreenController whiteScreenController) {
        GameSceneServices.Instance.GameUIService.WhiteScreenController.OnCompleteCallback = null;
        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        // A human winner gets the won clip when one is assigned; any other case falls through to
        // the lost clip if it is assigned.
        if (winner.IsHuman && m_RaceWon != null) {
            AudioManager.Instance.PlaySFX(m_RaceWon);
        }
        else if (m_RaceLost != null) {
            AudioManager.Instance.PlaySFX(m_RaceLost);
        }

        HideWhiteFlash();
        // The winner text waits on the sequence timer, while the teleport and final camera happen
        // at once under the white flash.
        ShowWinnerTextAfterDelay();
        TeleportTrains();
        PlayFinalCamera();
        GameSceneServices.Instance.TimeScaleService.ResetTimeScale();
        RaceUtilities.Instance.RaceGate.StopFinishLineParticles();
    }

    protected void HideWhiteFlash() {
        GameSceneServices.Instance.GameUIService.WhiteScreenController.Hide(0.2f, Ease.Linear, true );
    }

    protected void ShowWinnerTextAfterDelay() {
        // Reuses m_Sequencetimer, replacing its previous callback.
        m_Sequencetimer.m_OnDone = ShowWinnerText;
        m_Sequencetimer.Start(SHOW_WINNER_TEXT_DELAY);
    }

    protected void ShowWinnerText() {
        m_IsTextShown = false;

        // Returns early if any service singleton or the needed controller is gone by the time the
        // delay ends.
        if (GameSceneServices.IsInstanceNull || ApplicationServices.IsInstanceNull || RaceUtilities.IsInstanceNull || GameSceneServices.Instance.RaceController == null || ApplicationServices.Instance.GameStatusService == null) {
            return;
        }

        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        if (winner != null) {
            GameSceneServices.Instance.GameUIService.ShowWinnerText(winner.TrainId);
        }

        VOController.StopAllVoiceOvers();
        // A human win queues a first win line and then a second line; a loss queues a lose line
        // and then a hint line.
        if (winner.IsHuman) {
            VOController.PlayVoiceOverQueuedOnce(VoiceOverData.RACING_FINISH_WIN_1);

            // Single-player wins with an overtaking ratio above 0.95 get the turn-of-events line;
            // all other wins get one of four random lines.
            string voiceOverSampleRef = RaceUtilities.Instance.GetTrainRatioOnRace(winner.DistanceWhenOvertakingAI, winner.RaceLane) > TURN_OF_EVENT_RATIO && ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER ? VoiceOverData.RACING_FINISH_TURN_OF_EVENTS : VOUtilities.GetRandomVO(VoiceOverData.RACING_FINISH_WIN_2_A, VoiceOverData.RACING_FINISH_WIN_2_B, VoiceOverData.RACING_FINISH_WIN_2_C, VoiceOverData.RACING_FINISH_WIN_2_D);

            VOController.PlayVoiceOverQueuedOnce(voiceOverSampleRef);
        } else {
            VOController.PlayVoiceOverQueuedOnce(VOUtilities.GetRandomVO(VoiceOverData.RACING_FINISH_LOSE_1, VoiceOverData.RACING_FINISH_LOSE_2));
            // When the hint line completes, the character select button flashes.
            VOController.PlayVoiceOverQueuedOnce(VoiceOverData.RACING_FINISH_LOSE_HINT, delegate (VoiceoverResource VoiceoverResources) {
                GameSceneServices.Instance.GameUIService.FlashCharacterSelectButton();
            });
        }
    }

    /// <summary>
    /// Stops both trains and moves each one through the teleport component of its own side.
    /// </summary>
    protected void TeleportTrains() {
        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        if (winner != null) {
            winner.SetState(eTrainStateID.IDLE);
            winner.CurrentVelocity = 0.0f;
            RaceLane.eTrackSide trackSide = winner.RaceLane.TrackSide;
            // Index 0 is the left lane and 1 is the right, matching the lane order set in
            // RaceInitState.
            WinnerTeleportTrackAttachedEventComponent component = RaceUtilities.Instance.GetTrackAttachedEventComponent<WinnerTeleportTrackAttachedEventComponent>( trackSide == RaceLane.eTrackSide.LEFT ? 0 : 1 );
            if (component != null) {
                component.Teleport(winner);
            }
        }

        TrainController loser = GameSceneServices.Instance.RaceController.Loser;
        if (loser != null) {
            loser.SetState(eTrainStateID.IDLE);
            loser.CurrentVelocity = 0.0f;
            RaceLane.eTrackSide trackSide = loser.RaceLane.TrackSide;
            LoserTeleportTrackAttachedEventComponent component = RaceUtilities.Instance.GetTrackAttachedEventComponent<LoserTeleportTrackAttachedEventComponent>( trackSide == RaceLane.eTrackSide.LEFT ? 0 : 1 );
            if (component != null) {
                component.Teleport(loser);
            }
        }
    }

    protected void PlayFinalCamera() {
        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        if (winner != null) {
            GameSceneServices.Instance.GameCamerasController.PlayFinalCamera(winner.Vehicle, OnFinalCameraMovementDone);
            // The audio listener moves to the winner's camera and 3D sound effects are allowed
            // again.
            GameSceneServices.Instance.GameCamerasController.AddAudioListenerUnderCamera(winner.Vehicle);
            GameSceneServices.Instance.GameSceneAudioService.OnlyPlay2DSfx = false;
        }
    }

    protected void OnFinalCameraMovementDone() {
        // The payoff path ends in QuitRace later, through OnTransitionToPayoff.
        if (GameSceneServices.Instance.RaceController.WillTriggerCardPayoff) {
            MoveWinnerOutOfScreen();
        }
        else {
            QuitRace();
        }
    }

    protected void QuitRace() {
        // Hands over the payoff camera (null on the path with no payoff) and drops this state's
        // reference to it.
        GameSceneServices.Instance.RaceController.OnRaceOver(m_PayoffTrainCamera);
        m_PayoffTrainCamera = null;
    }

    void MoveWinnerOutOfScreen() {
        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        if (winner != null) {
            var playerCamerasController = GameSceneServices.Instance.GameCamerasController.GetPlayerCamerasController(winner.Vehicle);
            // The front anchor target is moved under the camera state machine, and the winner is
            // then set rolling at speed 4.
            playerCamerasController.TrainFrontAnchorTarget.parent = playerCamerasController.CameraStateMachine.transform;
            winner.CurrentVelocity = 4.0f;
        }

        GameSceneServices.Instance.GameUIService.WhiteScreenController.Show(Color.white, MOVE_WINNER_DURATION, Ease.Linear, true );
        // The white fade and this timer have the same length, so OnWinnerOutOfScreen fires when
        // the screen is fully white.
        m_MoveWinnerTimer.Start(MOVE_WINNER_DURATION);
    }

    void OnWinnerOutOfScreen() {
        GameSceneServices.Instance.GameUIService.HideEndRaceUI();
        SetupPayoffTrainCamera();
    }

    void SetupPayoffTrainCamera() {
        PayoffTrainCamera prefab = Resources.Load<PayoffTrainCamera>("Prefabs/Payoff/PayoffTrainCamera");
        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        // If the prefab fails to load or there is no winner, nothing is created and QuitRace is
        // never reached from this path.
        if (winner != null && prefab != null) {
            m_PayoffTrainCamera = GameObject.Instantiate( prefab );
            m_PayoffTrainCamera.Init( winner.TrainVisual );
            winner.CurrentVelocity = 2.0f;
            m_PayoffTrainCamera.StartInitialMovement( OnTransitionToPayoff );
            // Once the payoff camera is in place, the white screen is removed at once.
            GameSceneServices.Instance.GameUIService.WhiteScreenController.Hide( 0.0f, Ease.Linear, true );
        }
    }

    void OnTransitionToPayoff() {
        TrainController winner = GameSceneServices.Instance.RaceController.Winner;
        if(winner != null) {
            winner.CurrentVelocity = 0.0f;
            // The train and its wheel animation both stop before the race is handed off.
            winner.TrainVisual.TrainAnimationController.WheelController.UpdateSpeedMultiplier(0.0f);
        }
        QuitRace();
    }
}
