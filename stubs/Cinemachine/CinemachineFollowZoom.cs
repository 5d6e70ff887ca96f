// Stand-in for Cinemachine's Cinemachine.CinemachineFollowZoom (Cinemachine, a Unity package, is not part of this project).
// An extension that sets the field of view to keep a shot m_Width units wide at the LookAt target's distance,
// within [m_MinFOV, m_MaxFOV] (no damping); without a LookAt target it leaves the lens alone.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineFollowZoom : CinemachineExtension
    {
        public float m_Width = 2f;
        public float m_MinFOV = 3f;
        public float m_MaxFOV = 60f;

        internal override void PostPipeline(CinemachineVirtualCamera vcam, ref CameraState state)
        {
            Transform lookAt = vcam.LookAt;
            if (lookAt == null)
            {
                return;
            }

            float distance = Vector3.Distance(state.Position, lookAt.position);
            if (distance > 0.0001f)
            {
                float fov = 2f * Mathf.Atan(m_Width / (2f * distance)) * Mathf.Rad2Deg;
                state.FieldOfView = Mathf.Clamp(fov, m_MinFOV, m_MaxFOV);
            }
        }
    }
}
