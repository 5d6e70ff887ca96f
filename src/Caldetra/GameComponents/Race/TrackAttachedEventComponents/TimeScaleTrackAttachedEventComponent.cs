/*
 * Slows the game while a train passes through the event. Trigger eases the time scale toward a
 * value chosen from the train's speed, and the end callback eases it back to normal over
 * m_EndEaseDuration.
 */
using UnityEngine;

public class TimeScaleTrackAttachedEventComponent : TrackAttachedEventComponent
{
	[SerializeField]
	protected float m_EaseDuration;

	[SerializeField]
	protected float m_EndEaseDuration;

	[Tooltip("The timescale at minimum velocity")]
	[SerializeField]
	[Range(0f, 1f)]
	protected float m_MinimumTimeScale = 0.3f;

	[Range(0f, 1f)]
	[Tooltip("The timescale at maximum velocity")]
	[SerializeField]
	protected float m_MaximumTimeScale = 0.1f;

	[SerializeField]
	protected float m_MinimumVelocity = 3f;

	[SerializeField]
	protected float m_MaximumVelocity = 7.5f;

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
		if (trainController != null)
		{
			float timeScale = CalculateTimeScale(trainController.CurrentVelocity);
			GameSceneServices.Instance.TimeScaleService.SetTimeScale(timeScale, m_EaseDuration);
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		GameSceneServices.Instance.TimeScaleService.ResetTimeScale(m_EndEaseDuration);
	}

	private float CalculateTimeScale(float currentVelocity)
	{
		// With the default values, velocity 5.25 gives (5.25 - 3) / 4.5 = 0.5, so the scale is 0.3
		// + 0.5 × (0.1 - 0.3) = 0.2. A velocity at or below 3 gives 0.3, and at or above 7.5 gives
		// 0.1, so faster trains get slower time.
		float value = (currentVelocity - m_MinimumVelocity) / (m_MaximumVelocity - m_MinimumVelocity);
		value = Mathf.Clamp01(value);
		float timeScaleRange = m_MaximumTimeScale - m_MinimumTimeScale;
		return m_MinimumTimeScale + value * timeScaleRange;
	}
}
