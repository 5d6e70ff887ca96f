using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
	/// <summary>
	/// A voiceover: its clip, and how a <see cref="VoiceoverManager"/> plays it (the delay before it starts, how long it plays,
	/// the pause after it, and whether it interrupts the voiceover that is playing).
	/// </summary>
	public class VoiceoverResource : ScriptableObject
	{
		#region Fields

		[SerializeField]
		private string m_Name;

		[SerializeField]
		private AudioClip m_AudioClip;

		[SerializeField, Tooltip("A forced voiceover interrupts the one playing instead of being ignored.")]
		private bool m_IsForced;

		[SerializeField, Tooltip("Seconds to wait, once its turn comes, before it starts.")]
		private float m_DelayDuration;

		[SerializeField]
		private float m_DisableDuration;

		[SerializeField, Tooltip("Seconds it plays for; 0 plays the whole clip.")]
		private float m_PlaybackDuration;

		[SerializeField, Tooltip("Seconds of silence after it, before the next queued voiceover.")]
		private float m_PostPlaybackDelayDuration;

		#endregion

		#region Properties

		public string Name
		{
			get => m_Name;
			set => m_Name = value;
		}

		public AudioClip AudioClip => m_AudioClip;

		public bool IsForced => m_IsForced;

		public float DelayDuration => m_DelayDuration;

		public float DisableDuration => m_DisableDuration;

		public float PlaybackDuration
		{
			get => m_PlaybackDuration;
			set => m_PlaybackDuration = value;
		}

		public float PostPlaybackDelayDuration => m_PostPlaybackDelayDuration;

		#endregion

		#region Playback Notifications

		/// <summary>
		/// Called when the voiceover starts playing; resources that act on it override this.
		/// </summary>
		public virtual void OnStarted()
		{
		}

		/// <summary>
		/// Called when the voiceover has played to its end; resources that act on it override this.
		/// </summary>
		public virtual void OnEnded()
		{
		}

		#endregion
	}
}
