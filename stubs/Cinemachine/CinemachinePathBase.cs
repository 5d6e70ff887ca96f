// Stand-in for Cinemachine's Cinemachine.CinemachinePathBase (Cinemachine, a Unity package, is not part of this project).
// A path in its own units (0 at the first waypoint, MaxPos at the last), measured in world distance by sampling
// it m_Resolution times per unit. Positions can be given in path units, distance or a 0..1 ratio.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachinePathBase : MonoBehaviour
    {
        public enum PositionUnits
        {
            PathUnits,
            Distance,
            Normalized
        }

        public int m_Resolution = 20;

        public abstract float MaxPos { get; }

        public abstract bool Looped { get; }

        // The path's length in world units.
        public float PathLength
        {
            get
            {
                float[] distances = SampleDistances();
                return distances[distances.Length - 1];
            }
        }

        // The world position at a place on the path, in path units.
        public Vector3 EvaluatePosition(float pos)
        {
            return transform.TransformPoint(EvaluateLocalPosition(pos));
        }

        public Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units)
        {
            return EvaluatePosition(ToNativePathUnits(pos, units));
        }

        public float ToNativePathUnits(float pos, PositionUnits units)
        {
            if (units == PositionUnits.PathUnits)
            {
                return pos;
            }

            float[] distances = SampleDistances();
            float length = distances[distances.Length - 1];
            float distance = units == PositionUnits.Normalized ? pos * length : pos;
            if (length <= 0f)
            {
                return 0f;
            }

            distance = Looped ? Mathf.Repeat(distance, length) : Mathf.Clamp(distance, 0f, length);
            float step = MaxPos / (distances.Length - 1);
            for (int i = 1; i < distances.Length; i++)
            {
                if (distance <= distances[i])
                {
                    float span = distances[i] - distances[i - 1];
                    float t = span > 0f ? (distance - distances[i - 1]) / span : 0f;
                    return (i - 1 + t) * step;
                }
            }
            return MaxPos;
        }

        protected abstract Vector3 EvaluateLocalPosition(float pos);

        // The world distance from the start to each sample, m_Resolution samples per path unit.
        float[] SampleDistances()
        {
            int samples = Mathf.Max(1, Mathf.CeilToInt(MaxPos * Mathf.Max(1, m_Resolution)));
            float[] distances = new float[samples + 1];
            Vector3 previous = EvaluatePosition(0f);
            for (int i = 1; i <= samples; i++)
            {
                Vector3 point = EvaluatePosition(MaxPos * i / samples);
                distances[i] = distances[i - 1] + Vector3.Distance(previous, point);
                previous = point;
            }
            return distances;
        }
    }
}
