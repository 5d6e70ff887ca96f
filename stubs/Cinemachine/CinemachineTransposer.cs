// Stand-in for Cinemachine's Cinemachine.CinemachineTransposer (Cinemachine, a Unity package, is not part of this project).
// A body that keeps its virtual camera at m_FollowOffset from the Follow target, in the target's frame
// (no damping): the camera follows its target.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);

        internal override void MutateCameraState(CinemachineVirtualCamera vcam, ref CameraState state)
        {
            Transform follow = vcam.Follow;
            if (follow != null)
            {
                state.Position = follow.position + follow.rotation * m_FollowOffset;
            }
        }
    }
}
