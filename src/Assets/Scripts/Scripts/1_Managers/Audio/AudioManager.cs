using System.Collections;
using System.Collections.Generic;
using TelraTia.Settings.Configurations;
using UnityEngine;

/// <summary>
/// The game's sounds, on sources it owns: the music on two sources that cross-fade, the UI music, the audio of videos,
/// 2D sound effects by name or clip, 3D sound effects at a position or under a transform (on pooled AudioSourceHandlers),
/// and looping sound effects that run begin -> loop -> end under a tag (on pooled LoopingSFX3DHandlers, 2D or 3D).
/// Clips are loaded from Resources by name. Sound effects only play while the sound effects setting is on.
/// </summary>
public class AudioManager : SingletonComponent<AudioManager>
{
	#region Nested Types

	public enum eSfxType
	{
		SFX
	}

	/// <summary>
	/// The settings of the sources that play a sound.
	/// </summary>
	public class AudioSourceData
	{
		public bool m_IsLooping;
		public float m_Volume;
		public float m_SpatialBlend;
		public float m_MinDistance;
		public float m_MaxDistance;
		public AudioRolloffMode m_VolumeRolloffMode;

		public AudioSourceData(bool isLoop, float volume, float spatialBlend, float minDistance, float maxDistance, AudioRolloffMode volumeRolloffMode)
		{
			m_IsLooping = isLoop;
			m_Volume = volume;
			m_SpatialBlend = spatialBlend;
			m_MinDistance = minDistance;
			m_MaxDistance = maxDistance;
			m_VolumeRolloffMode = volumeRolloffMode;
		}
	}

	/// <summary>
	/// A looping sound effect by the names of its clips, and the tag it plays under.
	/// </summary>
	public class LoopingSFXData
	{
		public string m_TagName;
		public string m_StartSFXName;
		public string m_LoopingSFXName;
		public string m_EndSFXName;

		public LoopingSFXData(string tagName, string startSFXName, string loopingSFXName, string endSFXName)
		{
			m_TagName = tagName;
			m_StartSFXName = startSFXName;
			m_LoopingSFXName = loopingSFXName;
			m_EndSFXName = endSFXName;
		}

		public void PlayLoopingSFX()
		{
			AudioManager.Instance.PlayLoopingSFX(m_TagName, m_StartSFXName, m_LoopingSFXName, m_EndSFXName, 1.0f, false);
		}

		public void StopLoopingSFX()
		{
			AudioManager.Instance.StopLoopingSFX(m_TagName, false);
		}
	}

	// A looping sound effect being played: the name and id it was asked for under, and its handler.
	private class LoopingSFX
	{
		public string m_Name;
		public GameObject m_SfxId;
		public LoopingSFX3DHandler m_Handler;
		public bool m_IsEnding;
	}

	#endregion

	#region Constants

	private const string MUSIC_PATH = "Audio/Music/";
	private const string SFX_PATH = "Audio/SFX/";
	private const string AUDIO_SOURCE_HANDLER_PREFAB_PATH = "Prefabs/Audio/AudioSourceHandler";
	private const string LOOPING_SFX_3D_HANDLER_PREFAB_PATH = "Prefabs/Audio/LoopingSFX3DHandler";

	private const float MUSIC_FADE_DURATION = 1.0f;
	private const float LOOPING_SFX_FADE_DURATION = 0.5f;

	// Looping sound effects played by tag are heard the same everywhere.
	private static readonly AudioSourceData LOOPING_SFX_2D_AUDIO_SOURCE_DATA = new AudioSourceData(true, 1.0f, 0.0f, 1.0f, 500.0f, AudioRolloffMode.Logarithmic);

	#endregion

	#region Members

	private AudioSource m_MusicAudioSource1;
	private AudioSource m_MusicAudioSource2;
	private AudioSource m_CurrentMusicAudioSource;
	private AudioSource m_UIMusicAudioSource;
	private AudioSource m_VideoAudioSource;

	private List<AudioSource> m_SFXAudioSources = new List<AudioSource>();

	private AudioSourceHandler m_AudioSourceHandlerPrefab;
	private LoopingSFX3DHandler m_LoopingSFX3DHandlerPrefab;
	private List<AudioSourceHandler> m_AudioSourceHandlers = new List<AudioSourceHandler>();
	private List<LoopingSFX3DHandler> m_LoopingSFX3DHandlers = new List<LoopingSFX3DHandler>();
	private List<LoopingSFX> m_LoopingSFX = new List<LoopingSFX>();

	private Dictionary<AudioSource, Coroutine> m_Fades = new Dictionary<AudioSource, Coroutine>();

	private bool m_IsMusicLooping = true;
	private bool m_IsMusicMuted;
	private bool m_IsLoopingSFXPaused;

	#endregion

	#region Properties

	public AudioSource GetMusicAudioSource1 { get { return m_MusicAudioSource1; } }
	public AudioSource GetMusicAudioSource2 { get { return m_MusicAudioSource2; } }
	public AudioSource VideoAudioSource { get { return m_VideoAudioSource; } }

	public bool IsPlayingMusic { get { return m_MusicAudioSource1.isPlaying || m_MusicAudioSource2.isPlaying; } }
	public bool IsMusicMuted { get { return m_IsMusicMuted; } }
	public bool IsVOEnabled { get { return UserPreferences.VoiceoversEnabled; } }

	#endregion

	#region Unity Methods

	// The sounds are there from the start, before any scene plays one.
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	private static void PrewarmAudioManager()
	{
		PrewarmInstance();
	}

	protected override void Initialize()
	{
		base.Initialize();

		m_MusicAudioSource1 = CreateAudioSource("MusicAudioSource1");
		m_MusicAudioSource2 = CreateAudioSource("MusicAudioSource2");
		m_CurrentMusicAudioSource = m_MusicAudioSource1;
		m_UIMusicAudioSource = CreateAudioSource("UIMusicAudioSource");
		m_VideoAudioSource = CreateAudioSource("VideoAudioSource");

		m_AudioSourceHandlerPrefab = Resources.Load<AudioSourceHandler>(AUDIO_SOURCE_HANDLER_PREFAB_PATH);
		m_LoopingSFX3DHandlerPrefab = Resources.Load<LoopingSFX3DHandler>(LOOPING_SFX_3D_HANDLER_PREFAB_PATH);
	}

	// Moves the looping sound effects on: a begin clip that is over hands over to the loop, and the ones that ended free their handler.
	private void Update()
	{
		for (int i = m_LoopingSFX.Count - 1; i >= 0; i--)
		{
			LoopingSFX3DHandler handler = m_LoopingSFX[i].m_Handler;

			if (handler == null)
			{
				// Destroyed with the object it played under
				m_LoopingSFX.RemoveAt(i);
				continue;
			}

			if (m_IsLoopingSFXPaused)
			{
				continue;
			}

			if (!m_LoopingSFX[i].m_IsEnding && IsOver(handler.BeginAudioSource) && !handler.LoopingAudioSource.isPlaying)
			{
				handler.LoopingAudioSource.Play();
			}

			if (!handler.IsLoopingSFXPlayingOrPaused)
			{
				m_LoopingSFX.RemoveAt(i);
			}
		}
	}

	#endregion

	#region Music

	public void SetMusicAsLooping(bool isLooping)
	{
		m_IsMusicLooping = isLooping;
		m_CurrentMusicAudioSource.loop = isLooping;
	}

	public void PlayMusic(string musicName, bool fadeIn = false)
	{
		PlayMusic(Resources.Load<AudioClip>(MUSIC_PATH + musicName), fadeIn);
	}

	// Plays the clip on the other music source; with fadeIn, the music playing fades out as the new one fades in.
	public void PlayMusic(AudioClip musicClip, bool fadeIn)
	{
		AudioSource previousAudioSource = m_CurrentMusicAudioSource;
		m_CurrentMusicAudioSource = previousAudioSource == m_MusicAudioSource1 ? m_MusicAudioSource2 : m_MusicAudioSource1;

		StopFade(m_CurrentMusicAudioSource);
		m_CurrentMusicAudioSource.clip = musicClip;
		m_CurrentMusicAudioSource.loop = m_IsMusicLooping;
		m_CurrentMusicAudioSource.mute = m_IsMusicMuted;
		m_CurrentMusicAudioSource.volume = fadeIn ? 0.0f : 1.0f;
		m_CurrentMusicAudioSource.Play();

		if (fadeIn)
		{
			FadeTo(m_CurrentMusicAudioSource, 1.0f, MUSIC_FADE_DURATION, false);
		}

		if (fadeIn && previousAudioSource.isPlaying)
		{
			FadeTo(previousAudioSource, 0.0f, MUSIC_FADE_DURATION, true);
		}
		else
		{
			StopFade(previousAudioSource);
			previousAudioSource.Stop();
		}
	}

	// Resumes the music paused by PauseMusic.
	public void PlayMusic()
	{
		m_MusicAudioSource1.UnPause();
		m_MusicAudioSource2.UnPause();
	}

	public void PauseMusic()
	{
		m_MusicAudioSource1.Pause();
		m_MusicAudioSource2.Pause();
	}

	public void StopMusic(bool stopMusicAfterFade = true)
	{
		StopMusic(m_MusicAudioSource1, stopMusicAfterFade);
		StopMusic(m_MusicAudioSource2, stopMusicAfterFade);
	}

	public void MuteMusic(bool mute)
	{
		m_IsMusicMuted = mute;
		m_MusicAudioSource1.mute = mute;
		m_MusicAudioSource2.mute = mute;
	}

	public void PlayUIMusic()
	{
		m_UIMusicAudioSource.UnPause();
	}

	public void PauseUIMusic()
	{
		m_UIMusicAudioSource.Pause();
	}

	#endregion

	#region Video

	public void PlayVideoSource(AudioClip audioClip, bool isLooping)
	{
		m_VideoAudioSource.clip = audioClip;
		m_VideoAudioSource.loop = isLooping;
		m_VideoAudioSource.Play();
	}

	public void PauseVideoSource()
	{
		m_VideoAudioSource.Pause();
	}

	public void ResumeVideoSource()
	{
		m_VideoAudioSource.UnPause();
	}

	public void StopVideoSource()
	{
		m_VideoAudioSource.Stop();
	}

	#endregion

	#region SFX

	public AudioClip GetSFXClip(string sfxName)
	{
		return Resources.Load<AudioClip>(SFX_PATH + sfxName);
	}

	public void PlaySFX(string sfxName, bool isLooping = false, float delay = 0.0f, float volume = 1.0f)
	{
		PlaySFX(GetSFXClip(sfxName), isLooping, delay, volume);
	}

	public void PlaySFX(AudioClip audioClip)
	{
		PlaySFX(audioClip, false, 0.0f, 1.0f);
	}

	public void StopSFX(string sfxName)
	{
		for (int i = 0; i < m_SFXAudioSources.Count; i++)
		{
			if (m_SFXAudioSources[i].clip != null && m_SFXAudioSources[i].clip.name == sfxName)
			{
				m_SFXAudioSources[i].Stop();
			}
		}
	}

	// Pauses the sound effects that are not looping ones, 2D and 3D.
	public void PauseVOSFX()
	{
		for (int i = 0; i < m_SFXAudioSources.Count; i++)
		{
			m_SFXAudioSources[i].Pause();
		}

		for (int i = 0; i < m_AudioSourceHandlers.Count; i++)
		{
			if (m_AudioSourceHandlers[i] != null)
			{
				m_AudioSourceHandlers[i].AudioSource.Pause();
			}
		}
	}

	public void ResumeVOSFX()
	{
		for (int i = 0; i < m_SFXAudioSources.Count; i++)
		{
			m_SFXAudioSources[i].UnPause();
		}

		for (int i = 0; i < m_AudioSourceHandlers.Count; i++)
		{
			if (m_AudioSourceHandlers[i] != null)
			{
				m_AudioSourceHandlers[i].AudioSource.UnPause();
			}
		}
	}

	public AudioSourceHandler Play3DSFXAtPosition(GameObject sfxId, eSfxType sfxType, Vector3 sourcePosition, AudioClip audioClip, AudioSourceData audioSourceData)
	{
		AudioSourceHandler audioSourceHandler = Play3DSFX(sfxId, sfxType, transform, audioClip, audioSourceData);

		if (audioSourceHandler != null)
		{
			audioSourceHandler.transform.position = sourcePosition;
		}

		return audioSourceHandler;
	}

	public AudioSourceHandler Play3DSFXUnderTransform(GameObject sfxId, eSfxType sfxType, Transform parentTransform, AudioClip audioClip, AudioSourceData audioSourceData)
	{
		return Play3DSFX(sfxId, sfxType, parentTransform, audioClip, audioSourceData);
	}

	public void Stop3DSFX(string audioName, GameObject sfxId)
	{
		for (int i = 0; i < m_AudioSourceHandlers.Count; i++)
		{
			AudioSourceHandler audioSourceHandler = m_AudioSourceHandlers[i];

			if (audioSourceHandler != null && audioSourceHandler.SfxId == sfxId
				&& audioSourceHandler.AudioSource.clip != null && audioSourceHandler.AudioSource.clip.name == audioName)
			{
				audioSourceHandler.AudioSource.Stop();
			}
		}
	}

	#endregion

	#region Looping SFX

	public void PlayLoopingSFX(string tag, string loopingSFXName, float volume)
	{
		PlayLoopingSFX(tag, null, loopingSFXName, null, volume, false);
	}

	// Plays begin -> loop under the tag, 2D; the end clip plays when it is stopped.
	public void PlayLoopingSFX(string tag, string beginSFXName, string loopingSFXName, string endSFXName, float volume, bool fadeIn)
	{
		LoopingSFX loopingSFX = StartLoopingSFX(gameObject, eSfxType.SFX, transform, GetOptionalSFXClip(beginSFXName), GetSFXClip(loopingSFXName), GetOptionalSFXClip(endSFXName), tag, LOOPING_SFX_2D_AUDIO_SOURCE_DATA);

		if (loopingSFX != null)
		{
			SetVolume(loopingSFX.m_Handler, fadeIn ? 0.0f : volume);

			if (fadeIn)
			{
				FadeTo(loopingSFX.m_Handler.BeginAudioSource, volume, LOOPING_SFX_FADE_DURATION, false);
				FadeTo(loopingSFX.m_Handler.LoopingAudioSource, volume, LOOPING_SFX_FADE_DURATION, false);
				FadeTo(loopingSFX.m_Handler.EndAudioSource, volume, LOOPING_SFX_FADE_DURATION, false);
			}
		}
	}

	// Ends the looping sound effect of the tag with its end clip, or fades it out.
	public void StopLoopingSFX(string tag, bool fadeOut)
	{
		StopLoopingSFX(FindLoopingSFX(tag, gameObject), fadeOut);
	}

	public LoopingSFX3DHandler Play3DLoopingSFXAtPosition(GameObject sfxId, eSfxType sfxType, Vector3 sourcePosition, AudioClip beginClip, AudioClip loopClip, AudioClip endClip, string loopingSFXName, AudioSourceData audioSourceData)
	{
		LoopingSFX loopingSFX = StartLoopingSFX(sfxId, sfxType, transform, beginClip, loopClip, endClip, loopingSFXName, audioSourceData);

		if (loopingSFX == null)
		{
			return null;
		}

		loopingSFX.m_Handler.transform.position = sourcePosition;
		return loopingSFX.m_Handler;
	}

	public LoopingSFX3DHandler Play3DLoopingSFXUnderTransform(GameObject sfxId, eSfxType sfxType, Transform parentTransform, AudioClip beginClip, AudioClip loopClip, AudioClip endClip, string loopingSFXName, AudioSourceData audioSourceData)
	{
		LoopingSFX loopingSFX = StartLoopingSFX(sfxId, sfxType, parentTransform, beginClip, loopClip, endClip, loopingSFXName, audioSourceData);
		return loopingSFX != null ? loopingSFX.m_Handler : null;
	}

	public void StopLooping3DSFX(string loopingSFXName, GameObject sfxId)
	{
		StopLoopingSFX(FindLoopingSFX(loopingSFXName, sfxId), false);
	}

	public void StopAllLooping3DSFXUnderTransform(Transform parentTransform)
	{
		for (int i = 0; i < m_LoopingSFX.Count; i++)
		{
			if (m_LoopingSFX[i].m_Handler != null && m_LoopingSFX[i].m_Handler.transform.parent == parentTransform)
			{
				StopLoopingSFX(m_LoopingSFX[i], false);
			}
		}
	}

	public void StopAllLoopingSFX()
	{
		for (int i = 0; i < m_LoopingSFX.Count; i++)
		{
			StopLoopingSFX(m_LoopingSFX[i], false);
		}
	}

	public bool IsLooping3DSFXPlaying(string loopingSFXName, GameObject sfxId)
	{
		return FindLoopingSFX(loopingSFXName, sfxId) != null;
	}

	public void SetPitchLoopingSFX(string loopingSFXName, GameObject sfxId, float pitch)
	{
		LoopingSFX loopingSFX = FindLoopingSFX(loopingSFXName, sfxId);

		if (loopingSFX != null)
		{
			loopingSFX.m_Handler.SetPitch(pitch);
		}
	}

	public void SetVolumeLoopingSFX(string loopingSFXName, GameObject sfxId, float volume)
	{
		LoopingSFX loopingSFX = FindLoopingSFX(loopingSFXName, sfxId);

		if (loopingSFX != null)
		{
			SetVolume(loopingSFX.m_Handler, volume);
		}
	}

	public void PauseAllLoopingSFX()
	{
		m_IsLoopingSFXPaused = true;

		for (int i = 0; i < m_LoopingSFX.Count; i++)
		{
			LoopingSFX3DHandler handler = m_LoopingSFX[i].m_Handler;

			if (handler != null)
			{
				handler.BeginAudioSource.Pause();
				handler.LoopingAudioSource.Pause();
				handler.EndAudioSource.Pause();
			}
		}
	}

	public void ResumeAllLoopingSFX()
	{
		m_IsLoopingSFXPaused = false;

		for (int i = 0; i < m_LoopingSFX.Count; i++)
		{
			LoopingSFX3DHandler handler = m_LoopingSFX[i].m_Handler;

			if (handler != null)
			{
				handler.BeginAudioSource.UnPause();
				handler.LoopingAudioSource.UnPause();
				handler.EndAudioSource.UnPause();
			}
		}
	}

	#endregion

	#region Private Methods

	// Each source on its own object, so that a filter added to its object filters it alone.
	private AudioSource CreateAudioSource(string sourceName)
	{
		GameObject sourceObject = new GameObject(sourceName);
		sourceObject.transform.SetParent(transform, false);
		return sourceObject.AddComponent<AudioSource>();
	}

	private AudioClip GetOptionalSFXClip(string sfxName)
	{
		return string.IsNullOrEmpty(sfxName) ? null : GetSFXClip(sfxName);
	}

	private void PlaySFX(AudioClip audioClip, bool isLooping, float delay, float volume)
	{
		if (!UserPreferences.SoundEffectsEnabled)
		{
			return;
		}

		AudioSource audioSource = GetFreeSFXAudioSource();
		audioSource.clip = audioClip;
		audioSource.loop = isLooping;
		audioSource.volume = volume;
		audioSource.PlayDelayed(delay);
	}

	private AudioSource GetFreeSFXAudioSource()
	{
		for (int i = 0; i < m_SFXAudioSources.Count; i++)
		{
			if (!m_SFXAudioSources[i].isPlaying && m_SFXAudioSources[i].timeSamples == 0)
			{
				return m_SFXAudioSources[i];
			}
		}

		AudioSource audioSource = gameObject.AddComponent<AudioSource>();
		m_SFXAudioSources.Add(audioSource);
		return audioSource;
	}

	private AudioSourceHandler Play3DSFX(GameObject sfxId, eSfxType sfxType, Transform parentTransform, AudioClip audioClip, AudioSourceData audioSourceData)
	{
		if (!UserPreferences.SoundEffectsEnabled)
		{
			return null;
		}

		AudioSourceHandler audioSourceHandler = GetFreeAudioSourceHandler();
		audioSourceHandler.ResetHandler(parentTransform);
		audioSourceHandler.ApplyAudioSourceData(audioSourceData);
		audioSourceHandler.SfxId = sfxId;
		audioSourceHandler.SFXType = sfxType;
		audioSourceHandler.AudioSource.clip = audioClip;
		audioSourceHandler.AudioSource.Play();

		return audioSourceHandler;
	}

	private AudioSourceHandler GetFreeAudioSourceHandler()
	{
		// Handlers destroyed with the object they played under are gone from the pool
		m_AudioSourceHandlers.RemoveAll(handler => handler == null);

		for (int i = 0; i < m_AudioSourceHandlers.Count; i++)
		{
			if (!m_AudioSourceHandlers[i].IsPlayingOrPaused)
			{
				return m_AudioSourceHandlers[i];
			}
		}

		AudioSourceHandler audioSourceHandler = Instantiate(m_AudioSourceHandlerPrefab, transform);
		m_AudioSourceHandlers.Add(audioSourceHandler);
		return audioSourceHandler;
	}

	private LoopingSFX StartLoopingSFX(GameObject sfxId, eSfxType sfxType, Transform parentTransform, AudioClip beginClip, AudioClip loopClip, AudioClip endClip, string loopingSFXName, AudioSourceData audioSourceData)
	{
		if (!UserPreferences.SoundEffectsEnabled)
		{
			return null;
		}

		LoopingSFX loopingSFX = FindLoopingSFX(loopingSFXName, sfxId);

		if (loopingSFX != null)
		{
			return loopingSFX;
		}

		LoopingSFX3DHandler handler = GetFreeLoopingSFX3DHandler();
		StopFade(handler.BeginAudioSource);
		StopFade(handler.LoopingAudioSource);
		StopFade(handler.EndAudioSource);

		handler.ResetHandler(parentTransform);
		handler.ApplyAudioSourceData(audioSourceData);
		handler.SFXType = sfxType;
		handler.BeginAudioSource.clip = beginClip;
		handler.LoopingAudioSource.clip = loopClip;
		handler.EndAudioSource.clip = endClip;

		if (beginClip != null)
		{
			handler.BeginAudioSource.Play();
		}
		else
		{
			handler.LoopingAudioSource.Play();
		}

		loopingSFX = new LoopingSFX();
		loopingSFX.m_Name = loopingSFXName;
		loopingSFX.m_SfxId = sfxId;
		loopingSFX.m_Handler = handler;
		m_LoopingSFX.Add(loopingSFX);

		return loopingSFX;
	}

	private LoopingSFX3DHandler GetFreeLoopingSFX3DHandler()
	{
		m_LoopingSFX3DHandlers.RemoveAll(handler => handler == null);

		for (int i = 0; i < m_LoopingSFX3DHandlers.Count; i++)
		{
			if (!m_LoopingSFX.Exists(loopingSFX => loopingSFX.m_Handler == m_LoopingSFX3DHandlers[i]))
			{
				return m_LoopingSFX3DHandlers[i];
			}
		}

		LoopingSFX3DHandler handler = Instantiate(m_LoopingSFX3DHandlerPrefab, transform);
		m_LoopingSFX3DHandlers.Add(handler);
		return handler;
	}

	// The looping sound effect playing under that name and id, not counting those already ending.
	private LoopingSFX FindLoopingSFX(string loopingSFXName, GameObject sfxId)
	{
		return m_LoopingSFX.Find(loopingSFX => !loopingSFX.m_IsEnding && loopingSFX.m_Handler != null
			&& loopingSFX.m_Name == loopingSFXName && loopingSFX.m_SfxId == sfxId);
	}

	private void StopLoopingSFX(LoopingSFX loopingSFX, bool fadeOut)
	{
		if (loopingSFX == null || loopingSFX.m_IsEnding || loopingSFX.m_Handler == null)
		{
			return;
		}

		loopingSFX.m_IsEnding = true;
		LoopingSFX3DHandler handler = loopingSFX.m_Handler;

		if (fadeOut)
		{
			FadeTo(handler.BeginAudioSource, 0.0f, LOOPING_SFX_FADE_DURATION, true);
			FadeTo(handler.LoopingAudioSource, 0.0f, LOOPING_SFX_FADE_DURATION, true);
			return;
		}

		handler.BeginAudioSource.Stop();
		handler.LoopingAudioSource.Stop();

		if (handler.EndAudioSource.clip != null)
		{
			handler.EndAudioSource.Play();
		}
	}

	private void StopMusic(AudioSource musicAudioSource, bool stopMusicAfterFade)
	{
		if (stopMusicAfterFade && musicAudioSource.isPlaying)
		{
			FadeTo(musicAudioSource, 0.0f, MUSIC_FADE_DURATION, true);
		}
		else
		{
			StopFade(musicAudioSource);
			musicAudioSource.Stop();
		}
	}

	private static bool IsOver(AudioSource audioSource)
	{
		return audioSource.clip != null && !audioSource.isPlaying && audioSource.timeSamples == 0;
	}

	private static void SetVolume(LoopingSFX3DHandler handler, float volume)
	{
		handler.BeginAudioSource.volume = volume;
		handler.LoopingAudioSource.volume = volume;
		handler.EndAudioSource.volume = volume;
	}

	private void FadeTo(AudioSource audioSource, float targetVolume, float duration, bool stopAtEnd)
	{
		StopFade(audioSource);
		m_Fades[audioSource] = StartCoroutine(Fade(audioSource, targetVolume, duration, stopAtEnd));
	}

	private void StopFade(AudioSource audioSource)
	{
		Coroutine fade;

		if (m_Fades.TryGetValue(audioSource, out fade))
		{
			StopCoroutine(fade);
			m_Fades.Remove(audioSource);
		}
	}

	// Audio runs in real time: fades do not follow the time scale.
	private IEnumerator Fade(AudioSource audioSource, float targetVolume, float duration, bool stopAtEnd)
	{
		float startVolume = audioSource.volume;

		for (float time = 0.0f; time < duration; time += Time.unscaledDeltaTime)
		{
			audioSource.volume = Mathf.Lerp(startVolume, targetVolume, time / duration);
			yield return null;
		}

		audioSource.volume = targetVolume;
		m_Fades.Remove(audioSource);

		if (stopAtEnd)
		{
			audioSource.Stop();
		}
	}

	#endregion
}
