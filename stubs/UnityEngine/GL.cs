// Stand-in for UnityEngine.GL (the Unity engine is not part of this project): there is no render target to clear.
namespace UnityEngine
{
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
