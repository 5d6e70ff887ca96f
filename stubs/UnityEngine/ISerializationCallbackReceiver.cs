// Stand-in for UnityEngine.ISerializationCallbackReceiver (the Unity engine is not part of this project):
// an object's OnAfterDeserialize runs once the stand-in has filled or copied its serialized fields.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
