using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.Output.Audio
{
    public class AudioSourceTarget : AudioTarget
    {
        [Header("Audio Source Target")]
        [Tooltip("The AudioSource through which the video's audio is played.")]
        [SerializeField]
        private AudioSource m_AudioSource = null;

        // End inspector variables.

        /// <summary>
        /// The AudioSource through which the video's audio is played.
        /// </summary>
        public AudioSource AudioSource { get { return m_AudioSource; } }

        /// <summary>
        /// Gets the VideoAudioOutputMode corresponding to this AudioTarget type.
        /// </summary>
        public override VideoAudioOutputMode OutputMode { get { return VideoAudioOutputMode.AudioSource; } }
    }
}
