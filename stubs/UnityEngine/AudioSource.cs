// Stand-in for UnityEngine.AudioSource, AudioRolloffMode and AudioSettings (the Unity engine is not part of this project).
// Nothing is heard: a source holds its settings and plays its clip for the clip's length (times its pitch),
// looping or stopping at the end. As in Unity, audio runs on its own clock (AudioSettings.dspTime), which
// follows real time and not Time.timeScale; playing sources advance once a frame, after LateUpdate.
// A source can start at a scheduled dsp time (PlayScheduled), after a delay (PlayDelayed), and end at a
// scheduled dsp time (SetScheduledEndTime). Disabling the source or its object stops it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public static class AudioSettings
    {
        // The audio clock, in seconds: it follows real time.
        public static double dspTime { get { return Time.realtimeSinceStartup; } }

        public static int outputSampleRate { get { return 48000; } }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();

        static AudioSource()
        {
            EngineHost.LateFrame += AdvanceAll;
            EngineHost.Resetting += s_Playing.Clear;
        }

        bool m_IsPlaying;
        bool m_IsPaused;
        float m_Time;
        double m_StartTime;
        double m_EndTime = double.MaxValue;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        // Playing, or waiting for its scheduled start; not when paused or stopped.
        public bool isPlaying { get { return m_IsPlaying && !m_IsPaused; } }

        // The playback position in seconds; it stays where it was while paused and goes back to 0 on stop.
        public float time
        {
            get { return m_Time; }
            set { m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
        }

        public int timeSamples { get { return clip != null ? (int)(m_Time * clip.frequency) : 0; } }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }

        public void PlayDelayed(float delay) { PlayScheduled(AudioSettings.dspTime + delay); }

        public void PlayScheduled(double time)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_IsPlaying || m_IsPaused) m_Time = 0f;
            m_IsPlaying = true;
            m_IsPaused = false;
            m_StartTime = time;
            m_EndTime = double.MaxValue;
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
        }

        public void SetScheduledEndTime(double time) { m_EndTime = time; }

        public void Stop()
        {
            m_IsPlaying = false;
            m_IsPaused = false;
            m_Time = 0f;
            m_EndTime = double.MaxValue;
            s_Playing.Remove(this);
        }

        public void Pause()
        {
            if (m_IsPlaying) m_IsPaused = true;
        }

        public void UnPause() { m_IsPaused = false; }

        internal override void OnEngineDisable() { Stop(); }

        internal override void EngineDestroy() { s_Playing.Remove(this); }

        static void AdvanceAll()
        {
            double now = AudioSettings.dspTime;
            foreach (var source in s_Playing.ToArray()) source.Advance(now, Time.unscaledDeltaTime);
        }

        void Advance(double now, float deltaTime)
        {
            if (m_IsPaused || now < m_StartTime) return;
            if (now >= m_EndTime || clip == null)
            {
                Stop();
                return;
            }
            float played = (float)System.Math.Min(deltaTime, now - m_StartTime) * pitch;
            m_Time += played;
            if (m_Time < clip.length) return;
            if (loop && clip.length > 0f) m_Time %= clip.length;
            else Stop();
        }
    }
}
