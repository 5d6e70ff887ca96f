// Stand-in for UnityEngine.RenderSettings (the Unity engine is not part of this project): the scene's lighting settings, held.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
    }
}
