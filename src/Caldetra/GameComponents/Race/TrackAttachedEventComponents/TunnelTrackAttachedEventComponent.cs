/*
 * Starts a train height transition toward m_MaxTrainHeightInTunnel when a train enters, and resets
 * it when the train leaves. Both directions use m_Duration seconds and an OutQuad ease, and trains
 * with no controller are skipped.
 */
using UnityEngine;

public class TunnelTrackAttachedEventComponent : TrackAttachedEventComponent
{
	[SerializeField]
	protected float m_MaxTrainHeightInTunnel = 15f;

	[SerializeField]
	protected float m_Duration = 0.25f;

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
		if (trainController != null)
		{
			trainController.TrainVisual.TrainHeightController.StartHeightTransition(m_Duration, DG.Tweening.Ease.OutQuad, m_MaxTrainHeightInTunnel);
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
		if (trainController != null)
		{
			trainController.TrainVisual.TrainHeightController.ResetHeightTransition(m_Duration, DG.Tweening.Ease.OutQuad);
		}
	}
}
