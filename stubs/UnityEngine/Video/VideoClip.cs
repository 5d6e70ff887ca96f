// Stand-in for UnityEngine.Video.VideoClip (the Unity engine is not part of this project).
// No pictures or sound are held: a clip has a picture size, a frame count and a frame rate. A blank clip
// (a placeholder asset) is 1920 × 1080, two seconds at 30 frames a second, with no audio track.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        internal const uint BlankWidth = 1920;
        internal const uint BlankHeight = 1080;
        internal const ulong BlankFrameCount = 60;
        internal const double BlankFrameRate = 30.0;

        internal readonly uint m_Width;
        internal readonly uint m_Height;
        internal readonly ulong m_FrameCount;
        internal readonly double m_FrameRate;

        // A blank clip, as a placeholder asset.
        internal VideoClip()
        {
            m_Width = BlankWidth;
            m_Height = BlankHeight;
            m_FrameCount = BlankFrameCount;
            m_FrameRate = BlankFrameRate;
        }

        internal double length { get { return m_FrameRate > 0.0 ? m_FrameCount / m_FrameRate : 0.0; } }

        // A blank clip has no audio track, so there is no track to describe.
        public ushort audioTrackCount { get { return 0; } }
        public string GetAudioLanguage(ushort audioTrackIdx) { return ""; }
        public ushort GetAudioChannelCount(ushort audioTrackIdx) { return 0; }
        public uint GetAudioSampleRate(ushort audioTrackIdx) { return 0; }
    }
}
