/// <summary>
/// Inside the event, stops every looping sound on the train except the one named in the last
/// Trigger call. On exit, it updates two stored loops with fixed pitch settings. Trigger fetches
/// both loops from the train's SFX controller before stopping the rest, and the end callback passes
/// them back. The fields keep only the loops of the last train that triggered, so the end call
/// relies on that same train.
/// </summary>
public class TrainAirBorneAttachedEventComponent : TrackAttachedEventComponent
{
	private const float PITCH_BASE = 0.9f;

	private const float PITCH_MIN = 1f;

	private const float PITCH_MAX = 1.5f;

	private const float PITCH_DIVIDER = 10f;

	private TrainMovementSFXController.Looping3DSFXWithPitch m_TrainLoopingSFX;

	private TrainMovementSFXController.Looping3DSFXWithPitch m_TrainWindLoopingSFX;

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		m_TrainLoopingSFX = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).TrainMovementContext.TrainMovementSFXController.GetLoopingSFX("GGT2_IG_TrainNormalSpeed");
		m_TrainWindLoopingSFX = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).TrainMovementContext.TrainMovementSFXController.GetLoopingSFX("GGT2_IG_NormalWind_LOOP");
		GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).TrainMovementContext.TrainMovementSFXController.StopAllLoopingTrainSFX_Except("GGT2_IG_NormalWind_LOOP");
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).TrainMovementContext.TrainMovementSFXController.UpdateLoopingTrainSFX(m_TrainLoopingSFX, PITCH_BASE, 1f, PITCH_MAX, PITCH_DIVIDER);
		GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).TrainMovementContext.TrainMovementSFXController.UpdateLoopingTrainSFX(m_TrainWindLoopingSFX, PITCH_BASE, 1f, PITCH_MAX, PITCH_DIVIDER);
	}
}
