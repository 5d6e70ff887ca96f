using UnityEngine.Video;

namespace TelraTia.Videos.Output.Audio
{
    public class AudioDeviceTarget : AudioTarget
    {
        /// <summary>
        /// Gets the VideoAudioOutputMode corresponding to this AudioTarget type: the audio goes straight to the audio device.
        /// </summary>
        public override VideoAudioOutputMode OutputMode { get { return VideoAudioOutputMode.Direct; } }
    }
}
