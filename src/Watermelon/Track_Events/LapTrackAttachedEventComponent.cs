/// <summary>
/// Reports a completed lap for the triggering vehicle to the race controller each time the event
/// fires.
/// </summary>
public class LapTrackAttachedEventComponent : TrackAttachedEventComponent
{
    #region Event Overrides 
    public override void Trigger(VehicleBase vehicleBase)
    {
        base.Trigger(vehicleBase);

        GameSceneServices.Instance.RaceController.OnLapCompleted(vehicleBase);
    }
    #endregion
}
