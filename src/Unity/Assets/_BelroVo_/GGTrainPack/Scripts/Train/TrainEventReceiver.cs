using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------------------------------------
/// TrainEventReceiver is a VehicleBase implmentation that acts as a proxy that forwards all track-attached events to the 
/// underlying TrainController.
//-------------------------------------------------------------------------------------------------
public class TrainEventReceiver : GGTVehicleBase
{
    public override RaceLane RaceLane
    {
        get
        {
            // The getter reads the controller's lane, not the one the setter stores in the base
            // class. It returns null until a controller is present.
            if (m_TrainController != null)
            {
                return m_TrainController.RaceLane;
            }
            return null;
        }
        set
        {
            base.RaceLane = value;
        }
    }

    /// <summary>
    /// This forwards every track event to the controller and requires m_TrainController to be set.
    /// </summary>
    protected override void TriggerAllTrackAttachedEvents(List<TrackAttachedEvent> trackAttachedEvents)
    {
        m_TrainController.TriggerTrackAttachedEvents(trackAttachedEvents);
    }
}
