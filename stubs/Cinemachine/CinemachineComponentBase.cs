// Stand-in for Cinemachine's Cinemachine.CinemachineComponentBase and CinemachineExtension (Cinemachine, a Unity package, is not part of this project).
// The pieces of a virtual camera's pipeline, kept on the virtual camera's GameObject: a component places the
// camera, an extension adjusts the result.
namespace Cinemachine
{
    public abstract class CinemachineComponentBase : UnityEngine.MonoBehaviour
    {
        internal abstract void MutateCameraState(CinemachineVirtualCamera vcam, ref CameraState state);
    }

    public abstract class CinemachineExtension : UnityEngine.MonoBehaviour
    {
        internal abstract void PostPipeline(CinemachineVirtualCamera vcam, ref CameraState state);
    }
}
