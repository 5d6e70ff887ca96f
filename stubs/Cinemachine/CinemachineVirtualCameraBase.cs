// Stand-in for Cinemachine's Cinemachine.CinemachineVirtualCameraBase (Cinemachine, a Unity package, is not part of this project).
// A virtual camera: a priority, the Follow and LookAt targets, and the camera state it works out once a frame for a
// CinemachineBrain. A camera under a state-driven camera is one of its children: the brain does not pick it
// on its own, and it uses its parent's Follow and LookAt when it has none of its own.
using UnityEngine;

namespace Cinemachine
{
    // What a virtual camera gives the Unity camera: where it is, where it faces and its field of view.
    internal struct CameraState
    {
        public Vector3 Position;
        public Quaternion Orientation;
        public float FieldOfView;

        public static CameraState Lerp(CameraState from, CameraState to, float t)
        {
            return new CameraState
            {
                Position = Vector3.Lerp(from.Position, to.Position, t),
                Orientation = Quaternion.Slerp(from.Orientation, to.Orientation, t),
                FieldOfView = Mathf.Lerp(from.FieldOfView, to.FieldOfView, t)
            };
        }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;
        public Transform m_LookAt;
        public Transform m_Follow;

        int m_StateFrame = -1;
        CameraState m_State;

        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public Transform LookAt
        {
            get { return m_LookAt != null ? m_LookAt : (ParentCamera != null ? ParentCamera.LookAt : null); }
            set { m_LookAt = value; }
        }

        public Transform Follow
        {
            get { return m_Follow != null ? m_Follow : (ParentCamera != null ? ParentCamera.Follow : null); }
            set { m_Follow = value; }
        }

        // The state-driven camera this one is a child of, if any.
        internal CinemachineVirtualCameraBase ParentCamera
        {
            get { return transform.parent != null ? transform.parent.GetComponent<CinemachineVirtualCameraBase>() : null; }
        }

        // The camera's state this frame, worked out on the first call of the frame.
        internal CameraState State
        {
            get
            {
                if (m_StateFrame != Time.frameCount)
                {
                    m_StateFrame = Time.frameCount;
                    m_State = ComputeState(Time.deltaTime);
                }
                return m_State;
            }
        }

        internal abstract CameraState ComputeState(float deltaTime);
    }
}
