// Stand-in for UnityEngine.Video.VideoPlayer (the Unity engine is not part of this project).
// Nothing is decoded or drawn: a player holds its settings and plays its content for the content's length.
// Play prepares the content at once: prepareCompleted, then started, and the first frame (0) is ready; its
// texture has the clip's size. Playing players advance once a frame, after LateUpdate, on the clock their
// timeSource names (the audio clock follows real time, the game clock Time.deltaTime), times playbackSpeed;
// `frame` follows `time` and runs from 0 to frameCount - 1, with frameReady for each new frame while
// sendFrameReadyEvents is on. At the end of the content loopPointReached fires: a looping player goes on from
// the start, another one stops on its last frame (Play then starts it over). Pause keeps the place; setting
// `time` seeks at once (seekCompleted). Stop, or disabling the player, unloads the content and goes back to
// the start. A URL can't be read here: it plays as a blank clip would.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        static readonly List<VideoPlayer> s_Playing = new List<VideoPlayer>();

        static VideoPlayer()
        {
            EngineHost.LateFrame += AdvanceAll;
            EngineHost.Resetting += s_Playing.Clear;
        }

        bool m_IsPrepared;
        bool m_IsPlaying;
        double m_Time;
        long m_Frame = -1;
        ulong m_FrameCount;
        float m_FrameRate;
        Texture m_Texture;
        readonly Dictionary<ushort, float> m_DirectAudioVolumes = new Dictionary<ushort, float>();
        readonly Dictionary<ushort, AudioSource> m_TargetAudioSources = new Dictionary<ushort, AudioSource>();

        // Nothing fails to play and no frame is dropped here: these two never fire.
        public event ErrorEventHandler errorReceived;
        public event EventHandler frameDropped;
        public event FrameReadyEventHandler frameReady;
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        public event EventHandler seekCompleted;
        public event EventHandler started;

        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitVertically;
        public ushort controlledAudioTrackCount { get; set; }
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool sendFrameReadyEvents { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public VideoTimeSource timeSource { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public VideoRenderMode renderMode { get; set; }
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";

        // The picture of the current frame: the content's size once prepared, none before.
        public Texture texture { get { return m_Texture; } }

        public bool isPlaying { get { return m_IsPlaying; } }
        public long frame { get { return m_Frame; } }
        public ulong frameCount { get { return m_FrameCount; } }
        public float frameRate { get { return m_FrameRate; } }

        public double time
        {
            get { return m_Time; }
            set { Seek(value); }
        }

        double length { get { return m_FrameRate > 0f ? m_FrameCount / (double)m_FrameRate : 0.0; } }

        public void Play()
        {
            if (m_IsPlaying) return;
            if (!m_IsPrepared)
            {
                if (!Prepare()) return;
                StartPlaying();
                if (prepareCompleted != null) prepareCompleted(this);
                if (!m_IsPlaying) return;
                if (started != null) started(this);
                if (m_IsPlaying) ReportFrame();
            }
            else if (m_Time >= length)
            {
                // Stopped on its last frame at the end: it starts over.
                m_Time = 0.0;
                m_Frame = 0;
                StartPlaying();
                if (started != null) started(this);
                if (m_IsPlaying) ReportFrame();
            }
            else
            {
                StartPlaying();
            }
        }

        public void Pause()
        {
            m_IsPlaying = false;
            s_Playing.Remove(this);
        }

        public void Stop()
        {
            m_IsPlaying = false;
            m_IsPrepared = false;
            m_Time = 0.0;
            m_Frame = -1;
            m_Texture = null;
            s_Playing.Remove(this);
        }

        // Nothing is heard: the volume and output source of each audio track are kept.
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { m_DirectAudioVolumes[trackIndex] = volume; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_TargetAudioSources[trackIndex] = source; }

        internal override void OnEngineDisable() { Stop(); }

        internal override void EngineDestroy() { s_Playing.Remove(this); }

        bool Prepare()
        {
            VideoClip content = null;
            if (source == VideoSource.VideoClip) content = clip;
            else if (!string.IsNullOrEmpty(url)) content = new VideoClip();
            if (content == null) return false;

            m_FrameCount = content.m_FrameCount;
            m_FrameRate = (float)content.m_FrameRate;
            m_Texture = new Texture2D((int)content.m_Width, (int)content.m_Height);
            m_Time = 0.0;
            m_Frame = 0;
            m_IsPrepared = true;
            return true;
        }

        void StartPlaying()
        {
            m_IsPlaying = true;
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
        }

        void Seek(double value)
        {
            m_Time = System.Math.Max(0.0, System.Math.Min(value, length));
            if (!m_IsPrepared) return;
            m_Frame = FrameAt(m_Time);
            if (seekCompleted != null) seekCompleted(this);
        }

        long FrameAt(double time)
        {
            if (m_FrameCount == 0) return 0;
            return (long)System.Math.Min(System.Math.Floor(time * m_FrameRate), m_FrameCount - 1);
        }

        void ReportFrame()
        {
            if (sendFrameReadyEvents && frameReady != null) frameReady(this, m_Frame);
        }

        static void AdvanceAll()
        {
            foreach (var player in s_Playing.ToArray()) player.Advance();
        }

        void Advance()
        {
            if (!m_IsPlaying) return;
            float step = timeSource == VideoTimeSource.GameTimeSource ? Time.deltaTime : Time.unscaledDeltaTime;
            m_Time += step * playbackSpeed;
            long previous = m_Frame;
            bool ended = m_Time >= length;
            if (ended)
            {
                if (isLooping && length > 0.0)
                {
                    m_Time %= length;
                }
                else
                {
                    m_Time = length;
                    m_IsPlaying = false;
                    s_Playing.Remove(this);
                }
            }
            m_Frame = FrameAt(m_Time);
            if (m_Frame != previous) ReportFrame();
            if (ended && loopPointReached != null) loopPointReached(this);
        }
    }
}
