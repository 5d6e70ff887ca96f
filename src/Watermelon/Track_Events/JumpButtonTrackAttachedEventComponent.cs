/*
 * While the event is active, shows the event button panel for the triggering train and hides its
 * acceleration panel. At End the event panel is hidden and the hint is stopped. For a human player
 * in single player it plays a tap pulse hint and, while FTUXUtilities.PerformedJump is false,
 * queues a one-time voice-over. For human players in other modes it fires the event button
 * directly. Trains without a controller or race UI are skipped.
 */
using UnityEngine;

public class JumpButtonTrackAttachedEventComponent : TrackAttachedEventComponent
{
    #region Event Overrides
    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);

        TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
        if (trainController != null && trainController.PlayerRaceUI != null)
        {
            trainController.PlayerRaceUI.PlayerControls.AccelerationButtonPanel.Hide(false, true);

            trainController.PlayerRaceUI.PlayerControls.ToggleEventPanel(true);
            // Non-human trains only get the panel changes above.
            if(trainController.IsHuman)
            {
                if (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER)
                {
                    trainController.PlayerRaceUI.PlayerControls.TapPulseHint.PlayHint(true, true);
                    if (FTUXUtilities.PerformedJump == false)
                    {
                        VOController.PlayVoiceOverQueuedOnce("FTUX_JUMP_TRICK_HINT", null, 0f);
                    }
                }
                else
                {
                    trainController.PlayerRaceUI.PlayerControls.OnEventButtonFired();
                }
            }
        }
    }
    public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
    {
        base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);

        TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
        if (trainController != null && trainController.PlayerRaceUI != null)
        {
            trainController.PlayerRaceUI.PlayerControls.ToggleEventPanel(false);
            trainController.PlayerRaceUI.PlayerControls.TapPulseHint.Stop();
        }
    }
    #endregion
}
