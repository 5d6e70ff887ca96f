// Stand-in for UnityEngine.AudioListener (the Unity engine is not part of this project): nothing is heard,
// the listener is only placed in the scene.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
    }
}
