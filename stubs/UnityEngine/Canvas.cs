// Stand-in for UnityEngine.Canvas and RenderMode (the Unity engine is not part of this project): nothing is drawn;
// a canvas holds how it renders and with which camera.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }
}
