// Stand-in for Cinemachine's Cinemachine.CinemachinePath (Cinemachine, a Unity package, is not part of this project).
// A path through waypoints in the path's local space, each with a tangent: between two waypoints it is the
// cubic Bezier curve from one to the next, leaving along the first tangent and arriving along the second.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachinePath : CinemachinePathBase
    {
        [System.Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public Vector3 tangent;
        }

        public bool m_Looped;
        public Waypoint[] m_Waypoints = new Waypoint[0];

        public override float MaxPos
        {
            get
            {
                int count = m_Waypoints.Length - 1;
                if (count < 1)
                {
                    return 0f;
                }
                return m_Looped ? count + 1 : count;
            }
        }

        public override bool Looped { get { return m_Looped; } }

        protected override Vector3 EvaluateLocalPosition(float pos)
        {
            if (m_Waypoints.Length == 0)
            {
                return Vector3.zero;
            }

            float max = MaxPos;
            pos = m_Looped && max > 0f ? Mathf.Repeat(pos, max) : Mathf.Clamp(pos, 0f, max);
            int from = Mathf.Min(Mathf.FloorToInt(pos), Mathf.Max(0, Mathf.CeilToInt(max) - 1));
            int to = (from + 1) % m_Waypoints.Length;
            float t = Mathf.Clamp01(pos - from);

            Vector3 p0 = m_Waypoints[from].position;
            Vector3 p1 = p0 + m_Waypoints[from].tangent;
            Vector3 p3 = m_Waypoints[to].position;
            Vector3 p2 = p3 - m_Waypoints[to].tangent;
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }
    }
}
