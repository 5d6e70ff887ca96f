// Stand-in for UnityEngine.TrailRenderer (the Unity engine is not part of this project): nothing is drawn; it holds its settings.
namespace UnityEngine
{
    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public Gradient colorGradient { get; set; } = new Gradient();
    }
}
