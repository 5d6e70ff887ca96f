// Stand-in for UnityEngine.AudioLowPassFilter (the Unity engine is not part of this project): the filter
// holds its cut-off frequency; nothing is filtered.
namespace UnityEngine
{
    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}
