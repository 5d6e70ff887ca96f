// Stand-in for UnityEngine.Audio (the Unity engine is not part of this project): the game's audio handlers
// import the namespace but use nothing from it, so it holds only the mixer group type, without members.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
