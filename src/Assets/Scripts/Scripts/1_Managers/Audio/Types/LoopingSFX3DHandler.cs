/*
 * Plays a looping 3D effect through three AudioSources for its start, loop and end parts.
 * ResetHandler brings each source back under this object with stopped playback, no clip and pitch
 * 1. ApplyAudioSourceData and SetPitch apply settings to all three alike. The query properties
 * check the sources in begin, loop, end order.
 */
using UnityEngine;
using UnityEngine.Audio;

public class LoopingSFX3DHandler : MonoBehaviour 
{ 
	private const float DEFAULT_PITCH = 1.0f;
	
	[SerializeField] protected AudioSource m_BeginAudioSource;
    [SerializeField] protected AudioSource m_LoopingAudioSource;
    [SerializeField] protected AudioSource m_EndAudioSource;

	protected AudioManager.AudioSourceData m_CurrentAudioSourceData;
	protected AudioManager.eSfxType m_SFXType;

	protected float m_VolumeBeforeMute;

	public AudioSource BeginAudioSource { get { return m_BeginAudioSource; } }
	public AudioSource LoopingAudioSource { get { return m_LoopingAudioSource; } }
	public AudioSource EndAudioSource { get { return m_EndAudioSource; } }
	public AudioManager.AudioSourceData AudioSourceData { get { return m_CurrentAudioSourceData; }}
	public AudioManager.eSfxType SFXType { get { return m_SFXType; } set { m_SFXType = value; } }
	public float VolumeBeforeMute { get { return m_VolumeBeforeMute;} set { m_VolumeBeforeMute = value; }}

	public AudioSource CurrentPlayingAudioSource
	{
		get
		{
			// The first playing source wins, in begin, loop, end order. Paused sources are not
			// counted, so this returns null while all three are paused.
			if (m_BeginAudioSource.isPlaying)
            {
	            return m_BeginAudioSource;
            }
			if (m_LoopingAudioSource.isPlaying)
            {
	            return m_LoopingAudioSource;
            }
			if (m_EndAudioSource.isPlaying)
            {
	            return m_EndAudioSource;
            }
            return null;
		}

	}

	public string CurrentAudioClipName
	{
		get
		{
			// Unlike CurrentPlayingAudioSource, a paused source with a nonzero timeSamples counts
			// here. With nothing active, the empty string is returned.
			if (m_BeginAudioSource.isPlaying || m_BeginAudioSource.timeSamples > 0)
            {
	            return m_BeginAudioSource.clip.name;
            }
			if (m_LoopingAudioSource.isPlaying || m_LoopingAudioSource.timeSamples > 0)
            {
	            return m_LoopingAudioSource.clip.name;
            }
			if (m_EndAudioSource.isPlaying || m_EndAudioSource.timeSamples > 0)
            {
	            return m_EndAudioSource.clip.name;
            }

            return string.Empty;
		}
		
	}
	
	public bool IsLoopingSFXPlayingOrPaused
	{
		get
		{
			bool isBeginPlayingOrPaused = m_BeginAudioSource.clip != null && (m_BeginAudioSource.isPlaying || m_BeginAudioSource.timeSamples > 0);
			bool isLoopPlayingOrPaused = m_LoopingAudioSource.clip != null && (m_LoopingAudioSource.isPlaying || m_LoopingAudioSource.timeSamples > 0);
			// The end part counts only while it is actually playing, not while paused.
			bool isEndPlayingOrPaused = m_EndAudioSource.clip != null && m_EndAudioSource.isPlaying;

			return isBeginPlayingOrPaused || isLoopPlayingOrPaused || isEndPlayingOrPaused;
		}
	}

	public bool IsEndAudioSourcePlaying
	{
		get
		{
			var isEndPlaying = m_EndAudioSource.clip != null && m_EndAudioSource.isPlaying;
			return isEndPlaying;
		}
	}

	public void ResetHandler(Transform parentTransform = null)
	{
		transform.SetParent(parentTransform, false);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localEulerAngles = Vector3.zero;

		ResetAudioSource(m_BeginAudioSource);
		ResetAudioSource(m_LoopingAudioSource);
		ResetAudioSource(m_EndAudioSource);

		m_CurrentAudioSourceData = null;

		// Restores the fixed pattern: only the middle source loops.
		m_BeginAudioSource.loop = false;
		m_LoopingAudioSource.loop = true;
		m_EndAudioSource.loop = false;
	}

	/// <summary>
	/// With autoSetLoop false, all three sources take the data's m_IsLooping, so data with looping
	/// on makes the start and end parts loop as well.
	/// </summary>
	public void ApplyAudioSourceData(AudioManager.AudioSourceData audioSourceData, bool autoSetLoop = true)
	{
		m_CurrentAudioSourceData = audioSourceData;
		
		SetAudioSourceData(m_BeginAudioSource, audioSourceData);
		SetAudioSourceData(m_LoopingAudioSource, audioSourceData);
		SetAudioSourceData(m_EndAudioSource, audioSourceData);
		
		// This runs after SetAudioSourceData, so the fixed loop pattern replaces the looping flag
		// that the data just wrote.
		if (autoSetLoop)
		{
			m_BeginAudioSource.loop = false;
            m_LoopingAudioSource.loop = true;
            m_EndAudioSource.loop = false;
		}
	}

	public void SetPitch(float pitch)
	{
		// The same pitch goes on all three parts so moving from one to the next keeps the pitch.
		m_BeginAudioSource.pitch = pitch;
		m_LoopingAudioSource.pitch = pitch;
		m_EndAudioSource.pitch = pitch;
	}

	protected void ResetAudioSource(AudioSource audioSource)
	{
		// Sources may have been moved elsewhere, so they are reparented here before the local
		// transform is zeroed.
		audioSource.transform.SetParent(transform, false);
		audioSource.transform.localPosition = Vector3.zero;
		audioSource.transform.localScale = Vector3.one;
		audioSource.transform.localEulerAngles = Vector3.zero;
		
		audioSource.Stop();
		audioSource.clip = null;
		audioSource.pitch = DEFAULT_PITCH;
	}
	
	protected void SetAudioSourceData(AudioSource audioSource, AudioManager.AudioSourceData audioSourceData)
	{
		audioSource.loop = audioSourceData.m_IsLooping;
		audioSource.volume = audioSourceData.m_Volume;
		
		audioSource.rolloffMode = audioSourceData.m_VolumeRolloffMode;
		audioSource.minDistance = audioSourceData.m_MinDistance;
		audioSource.maxDistance = audioSourceData.m_MaxDistance;
		audioSource.spatialBlend = audioSourceData.m_SpatialBlend;
	}
	
}
