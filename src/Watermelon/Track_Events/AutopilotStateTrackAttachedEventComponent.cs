/*
 * Puts the triggering train into autopilot for the length of the track event. Trigger copies the
 * serialized velocity range, duration and autopilot type into the train's racing stats and
 * switches it to the AUTOPILOT state. End writes default values back and switches it to
 * INITIAL_BOOST. Vehicles with no train controller are ignored both times.
 */
using UnityEngine;

public class AutopilotStateTrackAttachedEventComponent : TrackAttachedEventComponent
{
    #region Fields
    [SerializeField]
    protected float m_MinVelocity;
    [SerializeField]
    protected float m_MaxVelocity;
    [SerializeField]
    protected GameEnums.eAutoPilotTypes m_AutoPilotType;
    [SerializeField]
    protected float m_Duration = 0.15f;
    #endregion

    #region Update
    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);

        TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
        if (trainController != null)
        {
            // The stats are written before SetState, so the autopilot settings are already in
            // place when the state changes.
            trainController.EngineRacingStats.AutopilotStateMaxVelocity = m_MaxVelocity;
            trainController.EngineRacingStats.AutopilotStateMinVelocity = m_MinVelocity;
            trainController.EngineRacingStats.AutopilotStateDuration = m_Duration;
            trainController.EngineRacingStats.AutoPilotType = m_AutoPilotType;
            trainController.SetState(eTrainStateID.AUTOPILOT);
        }
    }
    public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
    {
        base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);

        TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
        if (trainController != null)
        {
            // The autopilot ceiling goes back to the tap maximum velocity, and the minimum,
            // duration and type are cleared.
            trainController.EngineRacingStats.AutopilotStateMaxVelocity = trainController.EngineRacingStats.TapMaxVelocity;
            trainController.EngineRacingStats.AutopilotStateMinVelocity = 0f;
            trainController.EngineRacingStats.AutopilotStateDuration = 0f;
            trainController.EngineRacingStats.AutoPilotType = GameEnums.eAutoPilotTypes.NONE;
            trainController.SetState(eTrainStateID.INITIAL_BOOST);
        }
    }
    #endregion
}
