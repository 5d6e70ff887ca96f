// Stand-in for UnityEngine.Light (the Unity engine is not part of this project): nothing is lit; it holds its colour.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
