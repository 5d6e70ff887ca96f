// Stand-in for Cinemachine's Cinemachine.CinemachineTrackedDolly (Cinemachine, a Unity package, is not part of this project).
// A body that puts its virtual camera on a path, at m_PathPosition in the path's m_PositionUnits (no auto-dolly).
namespace Cinemachine
{
    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public CinemachinePathBase m_Path;
        public CinemachinePathBase.PositionUnits m_PositionUnits = CinemachinePathBase.PositionUnits.PathUnits;
        public float m_PathPosition;

        internal override void MutateCameraState(CinemachineVirtualCamera vcam, ref CameraState state)
        {
            if (m_Path != null)
            {
                state.Position = m_Path.EvaluatePositionAtUnit(m_PathPosition, m_PositionUnits);
            }
        }
    }
}
