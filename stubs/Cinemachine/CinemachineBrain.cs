// Stand-in for Cinemachine's Cinemachine.CinemachineBrain (Cinemachine, a Unity package, is not part of this project).
// Each LateUpdate it puts its Unity camera where the live virtual camera of highest priority is (a camera is
// live when it is active, not a child of another virtual camera, and on a layer its camera renders; the later
// one wins a tie), facing its way, with its field of view. It cuts from one virtual camera to the next.
using UnityEngine;

namespace Cinemachine
{
    [RequireComponent(typeof(Camera))]
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            Camera outputCamera = GetComponent<Camera>();
            CinemachineVirtualCameraBase live = null;
            foreach (CinemachineVirtualCameraBase vcam in FindObjectsOfType<CinemachineVirtualCameraBase>())
            {
                if (vcam.isActiveAndEnabled && vcam.ParentCamera == null
                    && (outputCamera.cullingMask & (1 << vcam.gameObject.layer)) != 0
                    && (live == null || vcam.Priority >= live.Priority))
                {
                    live = vcam;
                }
            }

            if (live == null)
            {
                return;
            }

            CameraState state = live.State;
            transform.position = state.Position;
            transform.rotation = state.Orientation;
            outputCamera.fieldOfView = state.FieldOfView;
        }
    }
}
