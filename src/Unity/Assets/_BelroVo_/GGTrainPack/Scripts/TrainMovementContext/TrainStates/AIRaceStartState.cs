//----------------------------------------------------------------------------------------------
/// AIRaceStartState defines the AI train's behavior before the 3-2-1 ready set go sequence displays, but after the
/// train's position is moved on the splines.
//----------------------------------------------------------------------------------------------
public class AIRaceStartState : TrainRaceStartState
{
    //--------------------------------------------------------------
    #region State Management

    public override void OnEnd()
    {
        base.OnEnd();

        if (!ApplicationServices.IsInstanceNull && !ApplicationServices.Instance.VideoRecordingMode)
        {
            // The highest unlocked zone is scaled by the success percentage and truncated.
            // Example: zone 4 × 0.6 = 2.4 gives 2. The result must index the velocity table.
            int zoneIndex = (int)(TrainMovementContext.TrainController.PlayerRaceUI.Tachometer.HightestUnlockedZoneIndex
                            * RacingStats.AIInitialBoostSuccessPercentage);
            RacingStats.InitialBoostResultVelocity = CalculateInitialBoostSpeed(zoneIndex);
        }
    }


    /// <summary>
    /// Left empty so no hint is shown for the AI.
    /// </summary>
    protected override void ShowHint()
    {
    }

    #endregion
}
