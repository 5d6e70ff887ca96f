using System.Collections.Generic;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

namespace TelraTia.Voiceovers
{
	/// <summary>
	/// Plays voiceovers one at a time on its audio source, each as a <see cref="ManagedVoiceover"/> working on its own copy of the resource.
	/// A voiceover asked to play while another one plays is ignored, unless it is forced: then it interrupts the one playing.
	/// A queued voiceover waits for the current one and those queued before it; a voiceover already playing or queued is not queued twice.
	/// Each voiceover waits its delay, plays its clip (or its playback duration), then leaves its post playback delay before the next one.
	/// Voiceovers run in real time, and hold still while the manager is paused.
	/// </summary>
	public class VoiceoverManager : SingletonComponent<VoiceoverManager>
	{
		#region Fields

		private AudioSource m_AudioSource;

		private ManagedVoiceover m_Current;
		private bool m_IsCurrentStarted;
		private readonly List<ManagedVoiceover> m_Queue = new List<ManagedVoiceover>();

		private float m_PostPlaybackDelayTime;
		private bool m_IsPaused;

		#endregion

		#region MonoBehaviour

		protected override void Initialize()
		{
			base.Initialize();

			m_AudioSource = gameObject.AddComponent<AudioSource>();
		}

		private void Update()
		{
			if (m_IsPaused)
			{
				return;
			}

			float deltaTime = Time.unscaledDeltaTime;

			if (m_Current == null)
			{
				if (m_PostPlaybackDelayTime > 0.0f)
				{
					m_PostPlaybackDelayTime -= deltaTime;
					return;
				}

				if (m_Queue.Count == 0)
				{
					return;
				}

				Begin(m_Queue[0]);
				m_Queue.RemoveAt(0);
			}

			if (!m_IsCurrentStarted)
			{
				m_Current.DelayTime += deltaTime;

				if (m_Current.DelayTime >= m_Current.DelayDuration)
				{
					m_IsCurrentStarted = true;
					m_Current.Play();
					m_Current.OnStarted();
				}

				return;
			}

			m_Current.PlaybackTime += deltaTime;

			bool isOver = m_Current.PlaybackDuration > 0.0f ? m_Current.PlaybackTime >= m_Current.PlaybackDuration : !m_Current.IsPlaying;

			if (isOver)
			{
				End();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Plays the voiceover now if no other one is playing, or if it is forced. onDone is called when it has played,
		/// or at once when it is ignored; playbackDuration, when given, is how long it plays.
		/// </summary>
		public void Play(VoiceoverResource resource, System.Action<VoiceoverResource> onDone, float? playbackDuration)
		{
			ManagedVoiceover voiceover = CreateVoiceover(resource, onDone);

			if (playbackDuration.HasValue)
			{
				voiceover.Resource.PlaybackDuration = playbackDuration.Value;
			}

			if (m_Current != null && !voiceover.IsForced)
			{
				Ignore(voiceover);
				return;
			}

			Interrupt();
			Begin(voiceover);
		}

		/// <summary>
		/// Plays the voiceover after the current one and those queued, unless it is already playing or queued.
		/// onDone is called when it has played, or at once when it is not queued.
		/// </summary>
		public void Enqueue(VoiceoverResource resource, System.Action<VoiceoverResource> onDone)
		{
			ManagedVoiceover voiceover = CreateVoiceover(resource, onDone);

			if (IsPlayingOrQueued(resource.name))
			{
				Ignore(voiceover);
				return;
			}

			m_Queue.Add(voiceover);
		}

		/// <summary>
		/// Stops the voiceover of that name if it plays, and takes it out of the queue.
		/// </summary>
		public void Stop(string voiceoverName)
		{
			for (int i = m_Queue.Count - 1; i >= 0; i--)
			{
				if (m_Queue[i].Resource.name == voiceoverName)
				{
					m_Queue[i].Destroy();
					m_Queue.RemoveAt(i);
				}
			}

			if (m_Current != null && m_Current.Resource.name == voiceoverName)
			{
				Interrupt();
			}
		}

		public void StopAll()
		{
			for (int i = 0; i < m_Queue.Count; i++)
			{
				m_Queue[i].Destroy();
			}

			m_Queue.Clear();
			m_PostPlaybackDelayTime = 0.0f;

			Interrupt();
		}

		public void Pause()
		{
			m_IsPaused = true;

			if (m_Current != null && m_IsCurrentStarted)
			{
				m_Current.Pause();
			}
		}

		public void Resume()
		{
			m_IsPaused = false;

			if (m_Current != null && m_IsCurrentStarted)
			{
				m_Current.Resume();
			}
		}

		#endregion

		#region Private Methods

		private ManagedVoiceover CreateVoiceover(VoiceoverResource resource, System.Action<VoiceoverResource> onDone)
		{
			ManagedVoiceover voiceover = new ManagedVoiceover(resource);
			voiceover.AudioSource = m_AudioSource;
			voiceover.OnEnd = onDone;
			voiceover.OnIgnore = onDone;
			return voiceover;
		}

		private bool IsPlayingOrQueued(string voiceoverName)
		{
			return (m_Current != null && m_Current.Resource.name == voiceoverName)
				|| m_Queue.Exists(voiceover => voiceover.Resource.name == voiceoverName);
		}

		private void Begin(ManagedVoiceover voiceover)
		{
			voiceover.Reset();
			m_Current = voiceover;
			m_IsCurrentStarted = false;
		}

		private void End()
		{
			ManagedVoiceover voiceover = m_Current;
			m_Current = null;
			m_PostPlaybackDelayTime = voiceover.PostPlaybackDelayDuration;

			voiceover.Stop();
			voiceover.OnEnded();
			voiceover.Destroy();
		}

		private void Interrupt()
		{
			if (m_Current == null)
			{
				return;
			}

			ManagedVoiceover voiceover = m_Current;
			m_Current = null;

			if (m_IsCurrentStarted)
			{
				voiceover.Stop();
			}

			voiceover.OnInterrupted();
			voiceover.Destroy();
		}

		private void Ignore(ManagedVoiceover voiceover)
		{
			voiceover.OnIgnored();
			voiceover.Destroy();
		}

		#endregion
	}
}
