// Stand-in for UnityEngine.ISerializationCallbackReceiver (the Unity engine is not part of this project):
// what a script implements to hear that Unity is about to write or has just read its serialized fields.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
