/*
 * Plays a single clip, either as a 2D sound or as a 3D sound at SFXAnchor, at once or after
 * m_Delay seconds. Stopping targets the 3D sound by the clip's name.
 */
using UnityEngine;

public class SingleSFXTrackAttachedEventComponent : SFXTrackAttachedEventComponent
{
	[SerializeField]
	[Header("Single Audio Info")]
	protected AudioClip m_AudioClip;

	[SerializeField]
	protected float m_Delay;

	[SerializeField]
	protected bool m_Play2DSFX;

	protected override void StopSFX()
	{
		base.StopSFX();
		if (m_AudioClip != null)
		{
			GameSceneServices.Instance.GameSceneAudioService.Stop3DSFX(m_AudioClip.name, base.gameObject);
		}
	}

	protected override void PlaySFX(VehicleBase vehicleBase)
	{
		base.PlaySFX(vehicleBase);
		if (m_AudioClip != null)
		{
			if (m_Delay > 0f)
			{
				DelayCall.BySeconds(m_Delay, PlayAudioSFX);
			}
			else
			{
				PlayAudioSFX();
			}
		}
	}

	private void PlayAudioSFX()
	{
		if (m_AudioClip != null)
		{
			if (m_Play2DSFX)
			{
				// The 2D path uses neither SFXAnchor nor AudioSourceData.
				AudioManager.Instance.PlaySFX(m_AudioClip);
			}
			else
			{
				GameSceneServices.Instance.GameSceneAudioService.Play3DSFXUnderTransform(base.gameObject, AudioManager.eSfxType.SFX, SFXAnchor, m_AudioClip, AudioSourceData);
			}
		}
	}
}
