/*
 * Wraps the shared AudioManager for music and adds a low-pass filter to each of its two music
 * sources. It also tracks which voiceovers have already played, either this session or ever in the
 * save. Session voiceovers are kept in memory until Reset, and per-save ones are stored as saved
 * booleans.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioService : GGTService
{
	[SerializeField]
	protected AudioListener m_AudioListener;

	private AudioLowPassFilter m_LowPassFilter1;
	private AudioLowPassFilter m_LowPassFilter2;

	private List<string> m_OncePerGameSessionVoiceovers = new List<string>();

	public AudioListener AudioListener
	{
		get { return m_AudioListener; }
	}

	public override void Init()
	{
		base.Init();

		// Without an AudioManager the filters stay null and later cutoff changes do nothing. Each
		// call adds another filter component to both sources.
		if (!AudioManager.IsInstanceNull)
		{
			m_LowPassFilter1 = AudioManager.Instance.GetMusicAudioSource1.gameObject.AddComponent<AudioLowPassFilter>();
			m_LowPassFilter2 = AudioManager.Instance.GetMusicAudioSource2.gameObject.AddComponent<AudioLowPassFilter>();

      SetLowPassFilterFrequency(GameConstants.DEFAULT_LOW_PASS_FILTER_FREQUENCY);
		}
	}

	public void Reset()
	{
        if (m_OncePerGameSessionVoiceovers != null)
        {
		    m_OncePerGameSessionVoiceovers.Clear();
        }
	}

	public bool CanPlayOncePerSessionVO(string voName)
	{
		// Names are matched exactly; Reset empties the list so every once-per-session line can
		// play again.
		return !m_OncePerGameSessionVoiceovers.Contains(voName);
	}

	public void AddToOncePerGameSessionVOs(string voName)
	{
		m_OncePerGameSessionVoiceovers.Add(voName);
	}

	public bool CanPlayOncePerSaveVO(string voName)
	{
		// The voiceover name is itself the save key. Names outside VO_SAVE_KEYS can never play
		// under this rule and are never saved.
		return GameConstants.VO_SAVE_KEYS.Contains(voName) && !SaveManager.Instance.Load(voName, false);
	}

	public void AddToOncePerSaveVOs(string voName)
	{
		if (GameConstants.VO_SAVE_KEYS.Contains(voName)) 
		{
			SaveManager.Instance.Save(voName, true);
		}
	}

	public void PlayMusic(string path, bool fadeIn = true, bool forcePlay = true)
	{
		// With the default forcePlay of true the new track is always requested; passing false
		// leaves any music already playing untouched.
		if (!AudioManager.Instance.IsPlayingMusic || forcePlay)
        {
            AudioManager.Instance.SetMusicAsLooping(true);
		    AudioManager.Instance.PlayMusic(path, fadeIn);
        }
	}

	public void PlayMusic(AudioClip audioClip, bool fadeIn = true, bool forcePlay = true)
	{
		if (!AudioManager.Instance.IsPlayingMusic || forcePlay)
		{
            AudioManager.Instance.SetMusicAsLooping(true);
			AudioManager.Instance.PlayMusic(audioClip, fadeIn);
        }
	}

	public void StopMusic()
	{
		AudioManager.Instance.StopMusic();
	}

	public void StopMusic(bool fadeOut)
	{
		AudioManager.Instance.StopMusic(fadeOut);
	}

	public void ResetAudioListenerParent()
	{
		if (m_AudioListener != null)
		{
			// Puts the listener back under this service with an identity local transform.
			m_AudioListener.transform.parent = transform;
			m_AudioListener.transform.localPosition = Vector3.zero;
			m_AudioListener.transform.localEulerAngles = Vector3.zero;
			m_AudioListener.transform.localScale = Vector3.one;
		}
	}

	public void SetLowPassFilterFrequency(float frequency)
	{
		if(m_LowPassFilter1 != null)
		{
			m_LowPassFilter1.cutoffFrequency = frequency;
		}

		if (m_LowPassFilter2 != null)
		{
			m_LowPassFilter2.cutoffFrequency = frequency;
		}
	}
}
