/*
 * Plays a three-part looping 3D sound (begin, loop and end clips) while a train is inside a track
 * event, and can tie the volume to the train's speed. The base Trigger calls PlaySFX, which marks
 * this component as listening. Unless the paired component on the other race lane is already
 * listening, it then starts the loop at once or after m_DelayStartTime. The end callback removes
 * the volume handler and calls StopSFX, which clears the flag and stops the loop at once or after
 * m_DelayEndTime. The audio service keys the loop by m_UniqueId together with this game object.
 */
using UnityEngine;

public class LoopingSFXTrackAttachedEventComponent : SFXTrackAttachedEventComponent
{
	[Header("Looping Audio Info")]
	[SerializeField]
	protected string m_UniqueId;

	[SerializeField]
	protected AudioClip m_BeginAudioClip;

	[SerializeField]
	protected AudioClip m_LoopingAudioClip;

	[SerializeField]
	protected AudioClip m_EndAudioClip;

	[SerializeField]
	protected LoopingSFXTrackAttachedEventComponent m_OtherRaceLaneLoopingSFXComponent;

	[SerializeField]
	protected float m_DelayStartTime;

	[SerializeField]
	protected float m_DelayEndTime;

	[SerializeField]
	protected bool m_RelateVolumeToVelocity;

	/// <summary>
	/// Set in PlaySFX and cleared in StopSFX and Reset. The paired lane component reads it through
	/// IsVehiclesListening.
	/// </summary>
	protected bool m_IsVehiclesListening;

	public bool IsVehiclesListening => m_IsVehiclesListening;

	public override void Reset()
	{
		base.Reset();
		m_IsVehiclesListening = false;
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		// This is the same human-or-computer gate that the base Trigger uses before it plays the
		// sound.
		if (m_ComputerCanTrigger || GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).IsHuman)
		{
			if (m_RelateVolumeToVelocity)
			{
				GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).TrainMovementContext.TrainMovementSFXController.m_OnLoopingSFXUpdate -= SetVolume;
			}
			StopSFX();
		}
	}

	protected override void StopSFX()
	{
		base.StopSFX();
		// All three clips must be assigned. If any is missing, nothing is stopped and the
		// listening flag keeps its value.
		if (!(m_BeginAudioClip == null) && !(m_LoopingAudioClip == null) && !(m_EndAudioClip == null))
		{
			m_IsVehiclesListening = false;
			if (m_DelayEndTime > 0f)
			{
				DelayCall.BySeconds(m_DelayEndTime, StopAudio);
			}
			else
			{
				StopAudio();
			}
		}
	}

	protected override void PlaySFX(VehicleBase vehicleBase)
	{
		base.PlaySFX(vehicleBase);
		if (!(m_BeginAudioClip == null) && !(m_LoopingAudioClip == null) && !(m_EndAudioClip == null))
		{
			m_IsVehiclesListening = true;
			// When the other lane's component is listening, this one still raises its own flag but
			// plays nothing, so only one of the two lanes starts the loop.
			if (!IsSFXPlayingForOtherTrain())
			{
				if (m_DelayStartTime > 0f)
				{
					DelayCall.BySeconds(m_DelayStartTime, delegate
					{
						// Checked again when the delay ends, so a train that has already left does
						// not start the loop.
						if (m_IsVehiclesListening)
						{
							PlayAudio(vehicleBase);
						}
					});
				}
				else
				{
					PlayAudio(vehicleBase);
				}
			}
		}
	}

	protected bool IsSFXPlayingForOtherTrain()
	{
		// Returns true only when a paired component is assigned and it is currently listening.
		if (m_OtherRaceLaneLoopingSFXComponent == null || (m_OtherRaceLaneLoopingSFXComponent != null && !m_OtherRaceLaneLoopingSFXComponent.IsVehiclesListening))
		{
			return false;
		}
		return true;
	}

	protected override AudioManager.AudioSourceData CreateAudioSourceData()
	{
		// Uses the base settings except that isLoop is true.
		return new AudioManager.AudioSourceData(isLoop: true, 1f, 1f, 0.01f, m_SFXRange, AudioRolloffMode.Logarithmic);
	}

	private void PlayAudio(VehicleBase vehicleBase)
	{
		GameSceneServices.Instance.GameSceneAudioService.Play3DLoopingSFXUnderTransform(base.gameObject, AudioManager.eSfxType.SFX, SFXAnchor, m_BeginAudioClip, m_LoopingAudioClip, m_EndAudioClip, m_UniqueId, AudioSourceData);
		// A handler is added on each play, and the end callback removes it from the same train's
		// SFX controller.
		if (m_RelateVolumeToVelocity)
		{
			TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
			trainController.TrainMovementContext.TrainMovementSFXController.m_OnLoopingSFXUpdate += SetVolume;
		}
	}

	private void StopAudio()
	{
		GameSceneServices.Instance.GameSceneAudioService.Stop3DLoopingSFX(m_UniqueId, base.gameObject);
	}

	private void SetVolume(TrainController trainController)
	{
		// Below 1 the velocity itself becomes the volume, and from 1 up the volume is capped at 1.
		// For example, velocity 0.4 gives volume 0.4 and velocity 3 gives volume 1.
		if (trainController.CurrentVelocity >= 1f)
		{
			AudioManager.Instance.SetVolumeLoopingSFX(m_UniqueId, base.gameObject, 1f);
		}
		else
		{
			AudioManager.Instance.SetVolumeLoopingSFX(m_UniqueId, base.gameObject, trainController.CurrentVelocity);
		}
	}
}
