/*
 * Runs the stretch between tapping and the end state. The train eases its speed toward a bounded
 * target while the player can press an event button for a stunt. OnBegin picks the target and
 * hides the acceleration button, and UpdateState steps the velocity each frame. OnEventButton
 * plays the stunt, sounds and telemetry. OnEnd turns whether a stunt happened into the landing
 * boost written to the racing stats.
 */
using System.Collections.Generic;
using UnityEngine;

//----------------------------------------------------------------------------------------------
/// TrainAutopilotState defines the train's behavior between the TAP state and the END state, where it is gradually and smoothly
/// gaining or losing velocity towards its target, with an optional trick to be performed by the user via the on-screen
/// button.
//----------------------------------------------------------------------------------------------
public class TrainAutopilotState : BasicTrainState
{
    protected float         m_TargetVelocity;
    protected float         m_TimeToReachTargetVelocity;
    protected bool          m_TrickPerformed   = false;

    /// <summary>
    /// Sum of the base duration, a per-evolution-level bonus from a static table, and
    /// InitialBoostStat times the per-stat increase. Example: 1 + 0.5 + 10 × 0.05 = 2.0.
    /// CurrentEvolutionIndex must be a valid index into the table.
    /// </summary>
    protected float LandingBoostDuration
    {
        get
        {
            float idleMovementSpeedIncrease   = EngineRacingStats.s_CardLevelToLandingBoostDurationIncrease[RacingStats.CurrentEvolutionIndex];
            float maxFinalWindUpMeterIncrease = RacingStats.InitialBoostStat * RacingStats.LandingBoostDurationIncreasePerStat;
            return RacingStats.LandingBoostBaseDuration + idleMovementSpeedIncrease + maxFinalWindUpMeterIncrease;
        }
    }

    public override void OnBegin()
    {
        base.OnBegin();

        //hide the players' existing button as the new one will fade in
        m_TrickPerformed = false;
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.AccelerationButtonPanel.Hide(false, true);
        
        // Clamps the entry speed into the autopilot range. Below the minimum it targets the
        // minimum. Above the maximum it targets the maximum only when a positive maximum is set,
        // so a maximum of 0 disables the upper cap.
        if (TrainMovementContext.CurrentVelocity < RacingStats.AutopilotStateMinVelocity)
        {
            m_TargetVelocity = RacingStats.AutopilotStateMinVelocity;
        }
        else if (TrainMovementContext.CurrentVelocity > RacingStats.AutopilotStateMaxVelocity && RacingStats.AutopilotStateMaxVelocity > 0)
        {
            m_TargetVelocity = RacingStats.AutopilotStateMaxVelocity;
        }
        else
        {
            m_TargetVelocity = TrainMovementContext.CurrentVelocity;
        }

        // A positive duration makes UpdateState approach the target. Otherwise the speed snaps at
        // once and the stored duration is left unchanged, but the gap is then zero, so UpdateState
        // changes nothing.
        if (RacingStats.AutopilotStateDuration > 0)
        {
            m_TimeToReachTargetVelocity = RacingStats.AutopilotStateDuration;
        }
        else
        {
            TrainMovementContext.CurrentVelocity = m_TargetVelocity;
        }

        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.CancelTrainVFX(TrainVFXController.eTrainVFX.TILT);
    }

    public override void UpdateState()
    {
        base.UpdateState();

        float velocityDifference                          = m_TargetVelocity - TrainMovementContext.CurrentVelocity;
        // The rate is recomputed from the remaining gap each frame, so every frame closes
        // deltaTime/duration of what is left. Example: target 100, current 80, duration 2 and
        // deltaTime 0.1 give a rate of 10 and a new speed of 81.
        float rateOfChangeToReachTargetVelocityInDuration = m_TimeToReachTargetVelocity > 0 ? velocityDifference / m_TimeToReachTargetVelocity : 0f;
        float currentVelocity                             = TrainMovementContext.CurrentVelocity + rateOfChangeToReachTargetVelocityInDuration * Time.deltaTime;
        TrainMovementContext.CurrentVelocity              = currentVelocity;
    }

    public override void OnEventButton()
    {
        base.OnEventButton();
        // Set before the animation checks, so the press counts toward the landing boost even when
        // the train has no body animation controller.
        m_TrickPerformed = true;

        if (TrainMovementContext.TrainController.TrainVisual.TrainAnimationController != null && TrainMovementContext.TrainController.TrainVisual.TrainAnimationController.BodyAnimationController != null)
        {
            TrainMovementContext.TrainController.TrainVisual.TrainVFXController.CancelStuntAnimation();
            TrainMovementContext.TrainController.TrainVisual.TrainAnimationController.BodyAnimationController.PlayStuntAnimation(TrainMovementContext.TrainController.CurrentVelocity, TrainMovementContext.TrainController.IsHuman);

            TrainBodyAnimationController.eStuntType stuntType = TrainMovementContext.TrainController.TrainVisual.TrainAnimationController.BodyAnimationController.CurrentStuntType;
            // Random.Range with int bounds excludes the upper bound, so any entry of the flips
            // list can be chosen.
            AudioClip FlipsSFXClip = AudioManager.Instance.GetSFXClip(GameConstants.FLIPS_SFX_LIST[Random.Range(0, GameConstants.FLIPS_SFX_LIST.Length)]);
            GameSceneServices.Instance.GameSceneAudioService.Play3DSFXUnderTransform(gameObject, AudioManager.eSfxType.SFX, gameObject.transform, FlipsSFXClip);
            
            if(RacingStats.AutoPilotType == GameEnums.eAutoPilotTypes.DROP && ApplicationServices.Instance.GameStatusService.TrackData.TrackTypeID == GameEnums.eTrackTypes.ROARING_FALLS)
            {
                AudioClip WhistleSFXClip = TrainMovementContext.TrainController.TrainVisual.TrainSFXWhistle;
                GameSceneServices.Instance.GameSceneAudioService.Play3DSFXUnderTransform(gameObject, AudioManager.eSfxType.SFX, gameObject.transform, WhistleSFXClip);
            }

            // Wagons replay the locomotive's chosen stunt type so the whole train performs the
            // same trick; with no stunt, the wagons are left alone.
            if (stuntType != TrainBodyAnimationController.eStuntType.NONE)
            {
                List<Wagon> wagons = TrainMovementContext.TrainController.Wagons;

                if (wagons != null)
                {
                    for (int i = 0; i < wagons.Count; i++)
                    {
                        wagons[i].TrainVisual.TrainAnimationController.BodyAnimationController.PlaySpecificStuntAnimation(stuntType, TrainMovementContext.TrainController.CurrentVelocity);
                    }
                }
            }
        }

        var telemetryData = GenericFunctions.GetGenericTelemetryData();
        if(telemetryData.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
        {
            Telemetry.Race_StuntTapped(telemetryData.GameMode.ToString(), telemetryData.TrainPlayer1);
        } 
        // The event panel and tap hint are hidden on every press, whether or not a stunt animation
        // played.
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.ToggleEventPanel(false);
        TrainMovementContext.TrainController.PlayerRaceUI.PlayerControls.TapPulseHint.Stop();
    }

    public override void OnEnd()
    {
        base.OnEnd();

        //cancel boost animation
        if (m_TrickPerformed)
        {
            // The boost animation is cancelled only after a stunt; the tilt effect cancelled in
            // OnBegin is then replayed.
            TrainMovementContext.TrainController.TrainVisual.TrainVFXController.CancelBoostAnimation();
        }

        TrainMovementContext.TrainController.TrainVisual.TrainVFXController.PlayTrainVFX(TrainVFXController.eTrainVFX.TILT, 0);

        //notify player evaluation controller about jump
        RacingStats.InitialBoostResultVelocity = m_TrickPerformed ? CalculateInitialBoostSpeed(TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.HightestUnlockedZoneIndex) : 0f;
        // Without a stunt, the landing boost velocity is 0, while the duration is written either
        // way.
        RacingStats.InitialBoostResultDuration = LandingBoostDuration;

        if (RacingStats.UpdatePlayerEvaluation)
        {
            GameSceneServices.Instance.PlayerEvaluationService.NotifyPlayerJump(m_TrickPerformed);
        }

        // The landing voice hint plays only for a human train's first stunt; the flag keeps it
        // from repeating.
        if (m_TrickPerformed && !FTUXUtilities.PerformedJump && TrainMovementContext.TrainController.IsHuman)
        {
            VOController.PlayVoiceOverQueuedOnce("FTUX_JUMP_TRICK_LAND_HINT");
            FTUXUtilities.PerformedJump = true;
        }
    }

    protected float CalculateInitialBoostSpeed(int meterZoneIndex)
    {
        // The index must lie within the tachometer zone table.
        return EngineRacingStats.s_TachometerZonesToInitialBoostVelocity[meterZoneIndex];
    }
}
