// Stand-in for UnityEngine.UI.ColorBlock (the Unity engine is not part of this project): the colours a UI control
// takes by state.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }
}
