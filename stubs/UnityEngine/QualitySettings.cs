// Stand-in for UnityEngine.QualitySettings and ShadowQuality (the Unity engine is not part of this project):
// nothing is rendered; the settings are held.
namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }

    public static class QualitySettings
    {
        static int s_QualityLevel;

        static QualitySettings() { EngineHost.Resetting += Reset; }

        public static int masterTextureLimit { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;

        public static void SetQualityLevel(int index) { s_QualityLevel = index; }

        static void Reset()
        {
            s_QualityLevel = 0;
            masterTextureLimit = 0;
            shadows = ShadowQuality.All;
        }
    }
}
