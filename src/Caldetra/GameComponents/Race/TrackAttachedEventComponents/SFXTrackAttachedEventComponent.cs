/*
 * Base class for sound events. Trigger calls PlaySFX only for human-controlled trains unless
 * m_ComputerCanTrigger is set, and Reset calls StopSFX. Both hooks are empty here for subclasses
 * to fill. Subclasses use SFXAnchor, which falls back to the event's transform, and
 * AudioSourceData, which is built once through the overridable CreateAudioSourceData.
 */
using UnityEngine;

public class SFXTrackAttachedEventComponent : TrackAttachedEventComponent
{
	[SerializeField]
	protected Transform m_SFXAnchor;

	[SerializeField]
	protected bool m_ComputerCanTrigger;

	protected AudioManager.AudioSourceData m_AudioSourceData;

	[SerializeField]
	protected float m_SFXRange = 350f;

	[SerializeField]
	[Header("Gizmo")]
	protected bool m_ShowGizmo = true;

	[SerializeField]
	protected string m_GizmoText = string.Empty;

	[SerializeField]
	protected Color m_GizmoColor = Color.red;

	public Transform SFXAnchor
	{
		get
		{
			if (m_SFXAnchor == null)
			{
				return m_TrackAttachedEvent.transform;
			}
			return m_SFXAnchor;
		}
	}

	public AudioManager.AudioSourceData AudioSourceData
	{
		get
		{
			if (m_AudioSourceData == null)
			{
				// Built on first read and reused after that, so changing m_SFXRange later does not
				// rebuild it.
				m_AudioSourceData = CreateAudioSourceData();
			}
			return m_AudioSourceData;
		}
	}

	public override void Reset()
	{
		base.Reset();
		StopSFX();
	}

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		if (m_ComputerCanTrigger || GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase).IsHuman)
		{
			PlaySFX(vehicleBase);
		}
	}

	protected virtual AudioManager.AudioSourceData CreateAudioSourceData()
	{
		return new AudioManager.AudioSourceData(isLoop: false, 1f, 1f, 0.01f, m_SFXRange, AudioRolloffMode.Logarithmic);
	}

	protected virtual void StopSFX()
	{
	}

	protected virtual void PlaySFX(VehicleBase vehicleBase)
	{
	}
}
