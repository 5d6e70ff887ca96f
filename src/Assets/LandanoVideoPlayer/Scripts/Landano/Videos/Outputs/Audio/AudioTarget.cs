using System;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.Output.Audio
{
    [DisallowMultipleComponent]
    public abstract class AudioTarget : MonoBehaviour
    {
        [SerializeField]
        [Header("Audio Target")]
        [Range(0.0f, 1.0f)]
        [Tooltip("The volume multiplier applied to the video's audio.")]
        protected float m_Volume = 1.0f;

        // End inspector variables.

        /// <summary>
        /// Gets the VideoAudioOutputMode corresponding to this AudioTarget type.
        /// </summary>
        public abstract VideoAudioOutputMode OutputMode { get; }

        /// <summary>
        /// The volume multiplier applied to the video's audio.
        /// </summary>
        public float Volume { get { return m_Volume; } }

        protected event Action<AudioTarget> m_Modified = null;
        public event Action<AudioTarget> Modified { add { m_Modified += value; } remove { m_Modified -= value; } }
    }
}
