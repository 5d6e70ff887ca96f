// Stand-in for Cinemachine's Cinemachine.CinemachineBlendDefinition (Cinemachine, a Unity package, is not part of this project).
// How one camera hands over to the next: a cut, or a blend of m_Time seconds along the style's curve.
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut,
            EaseInOut,
            EaseIn,
            EaseOut,
            HardIn,
            HardOut,
            Linear
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }

        // The weight of the incoming camera a ratio of the way through the blend.
        internal float Evaluate(float ratio)
        {
            float t = Mathf.Clamp01(ratio);
            switch (m_Style)
            {
                case Style.Cut: return 1f;
                case Style.EaseInOut: return t * t * (3f - 2f * t);
                case Style.EaseIn: return t * t;
                case Style.EaseOut: return 1f - (1f - t) * (1f - t);
                case Style.HardIn: return t * t * t;
                case Style.HardOut: return 1f - (1f - t) * (1f - t) * (1f - t);
                default: return t;
            }
        }
    }
}
