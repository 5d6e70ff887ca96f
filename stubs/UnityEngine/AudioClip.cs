// Stand-in for UnityEngine.AudioClip (the Unity engine is not part of this project).
// No samples are held: a clip has a length only. A blank clip (a placeholder asset) lasts one second.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal const int BlankFrequency = 44100;

        readonly int m_Samples;
        readonly int m_Frequency;

        // A blank one-second clip, as a placeholder asset.
        AudioClip() : this(BlankFrequency, BlankFrequency) { }

        internal AudioClip(int samples, int frequency)
        {
            m_Samples = samples;
            m_Frequency = frequency;
        }

        public int samples { get { return m_Samples; } }
        public int frequency { get { return m_Frequency; } }
        public float length { get { return (float)m_Samples / m_Frequency; } }
    }
}
