/*
 * Muffles the music with a low-pass filter while a human-controlled train is inside the event.
 * Trigger sets the jump frequency and the end callback restores the default frequency. Both do
 * nothing when the application services instance or its audio service is absent.
 */
using UnityEngine;

public class LowPassFilterMusicTrackAttachedEventComponent : TrackAttachedEventComponent
{
	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		GGTVehicleBase gGTVehicleBase = vehicleBase as GGTVehicleBase;
		// Computer-controlled trains pass through without changing the filter.
		if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.AudioService != null && gGTVehicleBase.TrainController.IsHuman)
		{
			ApplicationServices.Instance.AudioService.SetLowPassFilterFrequency(GameConstants.JUMP_LOW_PASS_FILTER_FREQUENCY);
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		GGTVehicleBase gGTVehicleBase = vehicleBase as GGTVehicleBase;
		if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.AudioService != null && gGTVehicleBase.TrainController.IsHuman)
		{
			ApplicationServices.Instance.AudioService.SetLowPassFilterFrequency(GameConstants.DEFAULT_LOW_PASS_FILTER_FREQUENCY);
		}
	}
}
