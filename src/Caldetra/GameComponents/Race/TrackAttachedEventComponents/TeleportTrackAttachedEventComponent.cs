/*
 * Places a given train onto this event's track path at the event's transform by calling
 * InitPosition.
 */
using UnityEngine;

public class TeleportTrackAttachedEventComponent : TrackAttachedEventComponent
{
	public void Teleport(TrainController trainController)
	{
		trainController.InitPosition(m_TrackAttachedEvent.TrackPath, base.TrackAttachedEvent.transform);
	}
}
