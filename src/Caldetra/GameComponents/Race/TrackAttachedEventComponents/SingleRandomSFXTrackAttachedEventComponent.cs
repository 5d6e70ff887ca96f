/*
 * Plays one clip picked at random from m_AudioClips as a 3D sound at SFXAnchor. Stopping targets
 * the clip picked last, by its name.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingleRandomSFXTrackAttachedEventComponent : SFXTrackAttachedEventComponent
{
	[SerializeField]
	[Header("Audio Clips")]
	protected List<AudioClip> m_AudioClips;

	private AudioClip m_CurrentAudioClip;

	protected override void StopSFX()
	{
		base.StopSFX();
		if (m_CurrentAudioClip != null)
		{
			GameSceneServices.Instance.GameSceneAudioService.Stop3DSFX(m_CurrentAudioClip.name, base.gameObject);
		}
	}

	protected override void PlaySFX(VehicleBase vehicleBase)
	{
		base.PlaySFX(vehicleBase);
		if (m_AudioClips != null && m_AudioClips.Count >= 1)
		{
			// The integer overload of Random.Range excludes its upper bound, so any index from 0
			// to Count - 1 can be picked.
			m_CurrentAudioClip = m_AudioClips[Random.Range(0, m_AudioClips.Count)];
		}
		// If the list is empty or missing, the clip picked on an earlier play, if any, is played
		// again.
		if (m_CurrentAudioClip != null)
		{
			GameSceneServices.Instance.GameSceneAudioService.Play3DSFXUnderTransform(base.gameObject, AudioManager.eSfxType.SFX, SFXAnchor, m_CurrentAudioClip, AudioSourceData);
		}
	}
}
