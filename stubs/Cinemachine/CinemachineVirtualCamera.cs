// Stand-in for Cinemachine's Cinemachine.CinemachineVirtualCamera and LensSettings (Cinemachine, a Unity package, is not part of this project).
// Its pipeline: a body component on its GameObject (CinemachineTrackedDolly, CinemachineTransposer) places it,
// or it stays where its transform is; with a LookAt target it turns to face it (as a hard look-at aim);
// then its extensions (CinemachineFollowZoom) adjust the lens. Its transform shows the result.
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct LensSettings
    {
        public float FieldOfView;

        public static LensSettings Default { get { return new LensSettings { FieldOfView = 40f }; } }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponent<T>();
        }

        internal override CameraState ComputeState(float deltaTime)
        {
            var state = new CameraState { Position = transform.position, Orientation = transform.rotation, FieldOfView = m_Lens.FieldOfView };
            foreach (var body in GetComponents<CinemachineComponentBase>())
            {
                if (body.enabled) body.MutateCameraState(this, ref state);
            }

            Transform lookAt = LookAt;
            if (lookAt != null && lookAt.position != state.Position)
            {
                state.Orientation = Quaternion.LookRotation(lookAt.position - state.Position);
            }

            foreach (var extension in GetComponents<CinemachineExtension>())
            {
                if (extension.enabled) extension.PostPipeline(this, ref state);
            }

            transform.position = state.Position;
            transform.rotation = state.Orientation;
            return state;
        }
    }
}
