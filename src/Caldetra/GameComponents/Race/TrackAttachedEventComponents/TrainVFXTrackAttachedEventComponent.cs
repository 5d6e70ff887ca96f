/*
 * Plays one train visual effect on the triggering train and cancels it when the event ends. Trains
 * with no controller found are skipped in both cases.
 */
using UnityEngine;

public class TrainVFXTrackAttachedEventComponent : TrackAttachedEventComponent
{
	[SerializeField]
	protected TrainVFXController.eTrainVFX m_TrainVFX;

	[SerializeField]
	protected float m_OptionalVFXDuration = -1f;

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
		if (trainController != null)
		{
			trainController.TrainVisual.TrainVFXController.PlayTrainVFX(m_TrainVFX, m_OptionalVFXDuration);
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
		if (trainController != null)
		{
			trainController.TrainVisual.TrainVFXController.CancelTrainVFX(m_TrainVFX);
		}
	}
}
