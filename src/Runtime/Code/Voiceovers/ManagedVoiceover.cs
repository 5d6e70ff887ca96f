/*
 * Wraps one voiceover resource in its own copy and drives an assigned AudioSource, using DSP-clock
 * scheduled start and end times. Play schedules the clip to start one output sample after the
 * current DSP time and sets its end from the clip's remaining length. Pause moves the end to
 * double.MaxValue, and Resume recomputes it from the source's current position. Scheduling does
 * nothing until AudioSource is assigned. The On* methods raise the matching callbacks, the delay,
 * disable and playback timers are plain fields set from outside and zeroed by Reset, and equality
 * and hashing go by the copied resource.
 */
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;
using TelraTia.Settings.Configurations;

namespace TelraTia.Voiceovers
{
	/// <summary>
	/// Represents a VO (voiceover) which is managed by a <see cref="VoiceoverManager"/>.
	/// </summary>
	internal class ManagedVoiceover
	{
        #region Constants
		
		/// <summary>
		/// Used only by GetHashCode.
		/// </summary>
		protected const int ARBITRARY_PRIME_1 = 17;
		protected const int ARBITRARY_PRIME_2 = 23;
		
		#endregion
		
        #region Event Delegates
		
		/// <summary>
		/// Exposed through properties whose setters replace the whole delegate list rather than
		/// adding to it.
		/// </summary>
		private event System.Action<VoiceoverResource> m_OnEnd;
		private event System.Action<VoiceoverResource> m_OnInterrupt;
		private event System.Action<VoiceoverResource> m_OnPause;
		private event System.Action<VoiceoverResource> m_OnResume;
		private event System.Action<VoiceoverResource> m_OnStart;
		private event System.Action<VoiceoverResource> m_OnIgnore;
		
		#endregion
		
		#region Fields

		/// <summary>
		/// Copy made in the constructor, owned by this object and destroyed in Destroy.
		/// </summary>
		private VoiceoverResource m_Resource;

		private AudioSource m_AudioSource;

		private bool m_IsPlaying;

		private float m_DelayTime;
		private float m_DisableTime;
		private float m_PlaybackTime;

		#endregion

		#region Properties

		public System.Action<VoiceoverResource> OnEnd
		{
			get => m_OnEnd;
			set => m_OnEnd = value;
		}
		public System.Action<VoiceoverResource> OnInterrupt
		{
			get => m_OnInterrupt;
			set => m_OnInterrupt = value;
		}
		public System.Action<VoiceoverResource> OnPause
		{
			get => m_OnPause;
			set => m_OnPause = value;
		}
		public System.Action<VoiceoverResource> OnResume
		{
			get => m_OnResume;
			set => m_OnResume = value;
		}
		public System.Action<VoiceoverResource> OnStart
		{
			get => m_OnStart;
			set => m_OnStart = value;
		}
		public System.Action<VoiceoverResource> OnIgnore
		{
			get => m_OnIgnore;
			set => m_OnIgnore = value;
		}

		public VoiceoverResource Resource => m_Resource;
		
		public AudioSource AudioSource
		{
			get => m_AudioSource;
			set => m_AudioSource = value;
		}

		/// <summary>
		/// Reads the AudioSource's isPlaying, so it is false whenever no source is assigned.
		/// </summary>
		public bool IsPlaying => IsAudioSourcePlaying();

		public bool IsForced => m_Resource != null && m_Resource.IsForced;

		/// <summary>
		/// Each duration is read from the resource copy and is 0 when the copy is null.
		/// </summary>
		public float DelayDuration => GetDelayDuration();

		public float DelayTime
		{
			get => m_DelayTime;
			set => m_DelayTime = value;
		}

		public float DisableDuration => GetDisableDuration();

		public float DisableTime
		{
			get => m_DisableTime;
			set => m_DisableTime = value;
		}

		public float PlaybackDuration => GetPlaybackDuration();

		public float PlaybackTime
		{
			get => m_PlaybackTime;
			set => m_PlaybackTime = value;
		}

		public float PostPlaybackDelayDuration => GetPostPlaybackDelayDuration();

		#endregion

		#region Constructors
		
		public ManagedVoiceover(VoiceoverResource resource)
		{
			// Make local copy of resource so that all updates are contained to this ManagedVoiceover.
			m_Resource = UnityEngine.Object.Instantiate(resource);
			// Instantiate gives the copy a "(Clone)" suffix, so the asset name is restored here
			// and the resource's own Name is copied across as well.
			m_Resource.name = resource.name;

			m_Resource.Name = resource.Name;
		}

		~ManagedVoiceover()
		{
			m_OnEnd    = null;
			m_OnInterrupt = null;
			m_OnPause  = null;
			m_OnResume = null;
			m_OnStart  = null;
		}
		
		#endregion

		public void Reset()
		{
			m_DelayTime    = 0.0f;
			m_DisableTime  = 0.0f;
			m_PlaybackTime = 0.0f;
		}
		
		public override bool Equals(object obj)
		{
			var other = obj as ManagedVoiceover;
			
			if(other == null)
			{
				return false;
			}
			
			// Compares the resource copies, not the source asset. Two wrappers built from the same
			// asset hold different copies and compare unequal.
			return m_Resource == other.Resource;
		}

		public override int GetHashCode()
		{
			var code = ARBITRARY_PRIME_1;

			// Hash is 17 * (23 + h), where h is the resource's hash code. For example, h = 100
			// gives 17 * 123 = 2091, and large values wrap around in unchecked arithmetic.
			code *= ARBITRARY_PRIME_2 + m_Resource.GetHashCode();

			return code;
		}
		
		public static bool operator ==(ManagedVoiceover a, ManagedVoiceover b)
		{
			// If a is null, they are equal only when b is null too.
			if(System.Object.ReferenceEquals(null, a))
			{
				return System.Object.ReferenceEquals(null, b);
			}

			// Return true if the fields match:
			return a.Equals(b);
		}

		public static bool operator !=(ManagedVoiceover a, ManagedVoiceover b)
		{
			// Mirrors ==, handling null on either side before calling Equals.
			if(System.Object.ReferenceEquals(null, a))
			{
				return !System.Object.ReferenceEquals(null, b);
			}
			
			if(System.Object.ReferenceEquals(null, b))
			{
				return !System.Object.ReferenceEquals(null, a);
			}
			
			return !a.Equals(b);
		}

		public void Destroy()
		{
			if(m_Resource != null)
			{
				// Destroys only this wrapper's copy; the original asset is untouched.
				UnityEngine.Object.Destroy(m_Resource);
			}
			
			m_OnEnd    = null;
			m_OnInterrupt = null;
			m_OnPause  = null;
			m_OnResume = null;
			m_OnStart  = null;
		}

		public void OnEnded()
		{
			if(m_Resource != null)
			{
				// The callback runs before the resource's own OnEnded; OnStarted uses the same
				// order.
				m_OnEnd?.Invoke(m_Resource);
				m_Resource.OnEnded();
			}
		}

		public void OnInterrupted()
		{
			if(m_Resource != null)
			{
				m_OnInterrupt?.Invoke(m_Resource);
			}
		}

		public void OnStarted()
		{
			if(m_Resource != null)
			{
				m_OnStart?.Invoke(m_Resource);
				m_Resource.OnStarted();
			}
		}

		public void OnIgnored()
		{
			if(m_Resource != null)
			{
				m_OnIgnore?.Invoke(m_Resource);
			}
		}

		public void Play()
		{
			// The end is scheduled right after the start, using the source's current time once the
			// clip is assigned.
			SchedulePlaybackStart(m_Resource);
			SchedulePlaybackEnd(m_Resource);
		}

		public void Stop()
		{
			if(m_AudioSource != null)
			{
				m_AudioSource.Stop();
			}
		}

		public void Pause()
		{
			if(m_AudioSource != null)
			{
				m_AudioSource.Pause();
			}

			// Pause raises OnPause even when no AudioSource is assigned.
			SchedulePlaybackEnd(m_Resource, double.MaxValue);
			OnPaused();
		}

		public void Resume()
		{
			if(m_AudioSource != null)
			{
				m_AudioSource.UnPause();
			}
			
			// With the default endTime, the end is recomputed from the position where playback was
			// paused.
			SchedulePlaybackEnd(m_Resource);
			OnResumed();
		}

		private float GetDelayDuration()
		{
			if(m_Resource != null)
			{
				return m_Resource.DelayDuration;
			}
			
			return 0.0f;
		}

		private float GetDisableDuration()
		{
			if(m_Resource != null)
			{
				return m_Resource.DisableDuration;
			}
			
			return 0.0f;
		}

		private float GetPlaybackDuration()
		{
			if(m_Resource != null)
			{
				return m_Resource.PlaybackDuration;
			}

			return 0.0f;
		}

		private float GetPostPlaybackDelayDuration()
		{
			if(m_Resource != null)
			{
				return m_Resource.PostPlaybackDelayDuration;
			}
			
			return 0.0f;
		}
		
		private bool IsAudioSourcePlaying()
		{
			return m_AudioSource != null && m_AudioSource.isPlaying;
		}

		private void OnPaused()
		{
			if(m_Resource != null)
			{
				m_OnPause?.Invoke(m_Resource);
			}
		}

		private void OnResumed()
		{
			if(m_Resource != null)
			{
				m_OnResume?.Invoke(m_Resource);
			}
		}
		
		private void SchedulePlaybackEnd(VoiceoverResource resource, double endTime = -1.0)
		{
			if(m_AudioSource != null && resource != null)
			{
				AudioClip clip = resource.AudioClip;
	
				if(clip != null && endTime <= 0.0) // We don't have to guess when the end will be : Timing could be off of next SchedulePlaybackEnd might be later than expected 
				{
					// For example, 88200 samples at 44100 Hz is 2.0 s; with the source at 0.5 s,
					// the end becomes dspTime + 1.5.
					var durationInSeconds = (double)clip.samples / clip.frequency;
					var playbackTime      = durationInSeconds - m_AudioSource.time;
					
					endTime = AudioSettings.dspTime + playbackTime;
				}
				
				// Setting it to double.max indefinitely pauses the playback without need for StopScheduled & no need to set it to 0 either on resume.
				m_AudioSource.SetScheduledEndTime(endTime);
			}
		}

		private void SchedulePlaybackStart(VoiceoverResource resource)
		{
			if(m_AudioSource != null && resource != null)
			{
				AudioClip clip = resource.AudioClip;
				
				if(clip != null)
				{
					m_AudioSource.clip = clip;
	
					// At 48000 Hz this is about 0.0000208 s, putting the start just past the
					// current DSP time.
					var extraTime = 1.0 / AudioSettings.outputSampleRate; // One sample at the output sample rate.
	
					// Retrieve time off of current audio thread.
					var startTime = AudioSettings.dspTime + extraTime;
					
					// In case it was muted and unmuted
					m_AudioSource.volume = UserPreferences.VoiceoversEnabled ? 1.0f : 0.0f;
					
					// Schedule audio on mixer.
					m_AudioSource.PlayScheduled(startTime);
				}
			}
        }
    }
}
