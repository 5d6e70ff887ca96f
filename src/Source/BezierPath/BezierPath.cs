using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BezierPath : MonoBehaviour
{
    // Constants
    protected const float CURVE_SAMPLE_DISTANCE = 0.05f;                // Longest step between two samples of the curve
    protected const float PATH_POINT_DISTANCE = 0.25f;                  // Distance between two precalculated points
    protected const float DEFAULT_NEAREST_POINT_RATIO_INCREMENT = 0.01f;
    protected const float NEAREST_POINT_RATIO_PRECISION = 0.00001f;
    // End of constants

    // "Get" members
    public float Length
    {
        get { return m_Length; }
    }

    // Main
    protected virtual void Awake()
    {
        CreateDefaultControlPoints();
        OnPathUpdated();
    }

    protected virtual void OnDestroy()
    {
    }

    // Public
    public virtual void OnPathUpdated()
    {
        PreCalculatePoints();

        if (m_OnBezierUpdated != null)
        {
            m_OnBezierUpdated();
        }
    }

    // The control points are cubic segments end to end: a tip, two handles, a tip, two handles, ...
    // The length is measured in world units along the curve, as vehicles travel it.
    public virtual void UpdateLength()
    {
        List<Vector3> curvePoints = GetCurvePoints();
        Matrix4x4 localToWorld = transform.localToWorldMatrix;

        m_Length = 0f;
        for (int i = 1; i < curvePoints.Count; i++)
        {
            m_Length += localToWorld.MultiplyVector(curvePoints[i] - curvePoints[i - 1]).magnitude;
        }
    }

    // Lays points at even distances along the curve, so that a ratio of the path is the same ratio of its length.
    public void PreCalculatePoints()
    {
        UpdateLength();

        m_PathPoints.Clear();
        List<Vector3> curvePoints = GetCurvePoints();
        if (curvePoints.Count == 0)
        {
            return;
        }

        Matrix4x4 localToWorld = transform.localToWorldMatrix;
        int pointCount = Mathf.Max(2, Mathf.CeilToInt(m_Length / PATH_POINT_DISTANCE) + 1);
        float pointDistance = m_Length / (pointCount - 1);

        m_PathPoints.Add(curvePoints[0]);

        int curveIndex = 0;
        float curveDistance = 0f;
        float segmentLength = curvePoints.Count > 1 ? localToWorld.MultiplyVector(curvePoints[1] - curvePoints[0]).magnitude : 0f;
        for (int i = 1; i < pointCount - 1; i++)
        {
            float distance = i * pointDistance;
            while (curveIndex < curvePoints.Count - 2 && curveDistance + segmentLength < distance)
            {
                curveDistance += segmentLength;
                curveIndex++;
                segmentLength = localToWorld.MultiplyVector(curvePoints[curveIndex + 1] - curvePoints[curveIndex]).magnitude;
            }

            float segmentRatio = segmentLength > 0f ? (distance - curveDistance) / segmentLength : 0f;
            m_PathPoints.Add(Vector3.Lerp(curvePoints[curveIndex], curvePoints[Mathf.Min(curveIndex + 1, curvePoints.Count - 1)], segmentRatio));
        }

        m_PathPoints.Add(curvePoints[curvePoints.Count - 1]);
    }

    public Vector3 GetPointOnPath(float ratio, Space space = Space.World)
    {
        float position = Mathf.Clamp01(ratio) * (m_PathPoints.Count - 1);
        int index = Mathf.Min(Mathf.FloorToInt(position), m_PathPoints.Count - 2);
        Vector3 point = Vector3.Lerp(m_PathPoints[index], m_PathPoints[index + 1], position - index);

        if (space == Space.World)
        {
            return transform.TransformPoint(point);
        }
        return point;
    }

    // Returns the ratio of the point of the path nearest to the given point: the best of the ratios a step of
    // ratioIncrement apart, then narrowed down around it.
    public float GetNearestPoint(Vector3 point, float ratioIncrement = DEFAULT_NEAREST_POINT_RATIO_INCREMENT, Space space = Space.World)
    {
        float nearestRatio = 0f;
        float nearestDistance = float.MaxValue;

        int stepCount = Mathf.CeilToInt(1f / ratioIncrement);
        for (int i = 0; i <= stepCount; i++)
        {
            float ratio = Mathf.Min(1f, i * ratioIncrement);
            float distance = Vector3.Distance(GetPointOnPath(ratio, space), point);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestRatio = ratio;
            }
        }

        float step = ratioIncrement;
        while (step > NEAREST_POINT_RATIO_PRECISION)
        {
            step *= 0.5f;
            float lowerRatio = Mathf.Max(0f, nearestRatio - step);
            float upperRatio = Mathf.Min(1f, nearestRatio + step);
            float lowerDistance = Vector3.Distance(GetPointOnPath(lowerRatio, space), point);
            float upperDistance = Vector3.Distance(GetPointOnPath(upperRatio, space), point);

            if (lowerDistance < nearestDistance && lowerDistance <= upperDistance)
            {
                nearestDistance = lowerDistance;
                nearestRatio = lowerRatio;
            }
            else if (upperDistance < nearestDistance)
            {
                nearestDistance = upperDistance;
                nearestRatio = upperRatio;
            }
        }

        return nearestRatio;
    }

    // Protected
    protected virtual void CreateDefaultControlPoints()
    {
    }

    // Points along the curve, close enough for their chords to follow it.
    protected List<Vector3> GetCurvePoints()
    {
        List<Vector3> curvePoints = new List<Vector3>();
        if (m_Points.Count > 0)
        {
            curvePoints.Add(m_Points[0]);
        }

        for (int i = 0; i + 3 < m_Points.Count; i += 3)
        {
            Vector3 p0 = m_Points[i];
            Vector3 p1 = m_Points[i + 1];
            Vector3 p2 = m_Points[i + 2];
            Vector3 p3 = m_Points[i + 3];

            // The curve is never longer than its control polygon
            float hullLength = Vector3.Distance(p0, p1) + Vector3.Distance(p1, p2) + Vector3.Distance(p2, p3);
            int sampleCount = Mathf.Max(1, Mathf.CeilToInt(hullLength / CURVE_SAMPLE_DISTANCE));
            for (int j = 1; j <= sampleCount; j++)
            {
                curvePoints.Add(GetBezierPoint(p0, p1, p2, p3, (float)j / sampleCount));
            }
        }

        return curvePoints;
    }

    protected static Vector3 GetBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return (u * u * u) * p0 + (3f * u * u * t) * p1 + (3f * u * t * t) * p2 + (t * t * t) * p3;
    }

    // Members
    public Action m_OnBezierUpdated;

    [HideInInspector]
    [SerializeField]
    protected List<Vector3> m_Points = new List<Vector3>();
    [HideInInspector]
    [SerializeField]
    protected float m_Length;

    protected List<Vector3> m_PathPoints = new List<Vector3>();
}
