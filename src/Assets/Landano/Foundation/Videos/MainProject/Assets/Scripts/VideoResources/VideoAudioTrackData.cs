/*
 * Serializable record of one audio track's playback settings and metadata, edited in the Unity
 * inspector. IsEnabled, IsMuted and Volume are user-set playback options. Language, SampleRate,
 * ChannelCount and Name are descriptive values that VideoResource copies from a VideoClip when it
 * rebuilds its track list. ToString joins all seven values into one line for logging.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.VideoResources {
	[Serializable]
	public class VideoAudioTrackData {

		[SerializeField,
		Tooltip("Indicates whether or not this track should be played.")]
		bool m_IsEnabled = true;

		[SerializeField,
		Tooltip("Indicates whether or not this track should be silent when played.")]
		bool m_IsMuted;

		/// <summary>
		/// Range(0, 1) only limits the inspector slider; the Volume setter stores any float
		/// unchanged.
		/// </summary>
		[SerializeField, Range(0, 1),
		Tooltip("The volume multiplier to be used when this track is played.")]
		float m_Volume = 1;

		/// <summary>
		/// ReadOnly because the value is copied from the clip's track metadata rather than typed
		/// in, so an edit here would not match the clip.
		/// </summary>
		[SerializeField, ReadOnly,
        Tooltip("The language code (ISO 639-2) used by the audio track.")]
		string m_Language = string.Empty;

		/// <summary>
		/// Hidden because VideoResource builds this label from the track index, channel count,
		/// sample rate and language.
		/// </summary>
		[SerializeField,
        Tooltip("The name of the audio track."),
		LandanoHideInInspector]
		string m_Name = string.Empty;

		[SerializeField, ReadOnly,
		Tooltip("The sample rate (in Hz) of the audio track.")]
		uint m_SampleRate;

		[SerializeField, ReadOnly,
		Tooltip("The number of channels in the audio track (e.g., 2: stereo).")]
		ushort m_ChannelCount;

		public VideoAudioTrackData() { }

		#region Properties
		public bool IsEnabled { get { return m_IsEnabled; } set { m_IsEnabled = value; } }
		public bool IsMuted { get { return m_IsMuted; } set { m_IsMuted = value; } }
		public float Volume { get { return m_Volume; } set { m_Volume = value; } }
		public string Language { get { return m_Language; } set { m_Language = value; } }
		public string Name { get { return m_Name; } set { m_Name = value; } }
		public uint SampleRate { get { return m_SampleRate; } set { m_SampleRate = value; } }
		public ushort ChannelCount { get { return m_ChannelCount; } set { m_ChannelCount = value; } }
		#endregion // Properties

		/// <summary>
		/// Produces, for example, VideoAudioTrackData (ChannelCount="2", IsEnabled="True",
		/// IsMuted="False", Language="eng", Name="Track 0 (2 ch, 48000 Hz) [eng]",
		/// SampleRate="48000", Volume="1"). AppendFormat is given no format provider, so Volume
		/// uses the current culture's decimal separator.
		/// </summary>
		public override string ToString() {
			StringBuilder output = new StringBuilder();

			output.AppendFormat("{0} (", typeof(VideoAudioTrackData).Name);
			output.AppendFormat("ChannelCount=\"{0}\", ", ChannelCount);
			output.AppendFormat("IsEnabled=\"{0}\", ", IsEnabled);
			output.AppendFormat("IsMuted=\"{0}\", ", IsMuted);
			output.AppendFormat("Language=\"{0}\", ", Language);
			output.AppendFormat("Name=\"{0}\", ", Name);
			output.AppendFormat("SampleRate=\"{0}\", ", SampleRate);
			output.AppendFormat("Volume=\"{0}\"", Volume);
			output.Append(")");

			return output.ToString();
		}
	} // VideoAudioTrackData

} // TelraTia.Videos.VideoResources
