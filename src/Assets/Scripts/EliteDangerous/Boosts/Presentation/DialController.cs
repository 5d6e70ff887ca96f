/*
 * Turns a needle about its Z axis in proportion to a ratio, clamped by a cap that can be measured
 * from a marker's angle around the needle.
 */
using UnityEngine;

public class DialController : MonoBehaviour
{
    [SerializeField] protected Transform m_NeedleAnchor;

    protected Vector3 m_StartingAnchorPosition;

    protected float m_StartRatioRotation;
    protected float m_EndRatioRotation;
    protected float m_RatioCap;

    /// <summary>
    /// This defaults to 0, so until it is set UpdateNeedleRatio keeps the needle at zero rotation.
    /// </summary>
    public float RatioCap
    {
        get { return m_RatioCap; }
        set { m_RatioCap = value; }
    }

    public void Init(Vector3 startPosition, float startRatioRotation, float endRationRotation)
    {
        m_NeedleAnchor.localEulerAngles = Vector3.zero;
        m_StartingAnchorPosition = startPosition;
        m_StartRatioRotation = startRatioRotation;
        m_EndRatioRotation = endRationRotation;
    }

    /// <summary>
    /// Returns the XY-plane angle in degrees from the start point to capAnchor, seen from the
    /// needle, divided by the end rotation. For example, 45° with an end rotation of 90 gives 0.5.
    /// </summary>
    public float CalculateRatioCap(Transform capAnchor)
    {
        Vector2 direction = (m_StartingAnchorPosition - m_NeedleAnchor.position).normalized;
        Vector2 otherDirection = (capAnchor.position - m_NeedleAnchor.position).normalized;
        return Vector2.Angle(direction, otherDirection) / m_EndRatioRotation;
    }

    public void UpdateNeedleRatio(float ratio)
    {
        // The Z angle is (start − end) × min(ratio, cap). With start 0, end 90, ratio 0.8 and cap
        // 0.5, this gives −45°.
        m_NeedleAnchor.localEulerAngles = Vector3.forward *
                                          (m_StartRatioRotation - m_EndRatioRotation) * Mathf.Min(ratio, m_RatioCap);
    }
}
