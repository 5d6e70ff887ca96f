using UnityEngine;
using System;

// The up direction of a path at a distance along it; a path keeps them sorted by distance.
[Serializable]
public class NormalData : IComparable<NormalData>
{
    // Public
    public void SetAngle(Vector3 up)
    {
        m_Normal = Quaternion.FromToRotation(Vector3.up, up).eulerAngles;
    }

    public int CompareTo(NormalData other)
    {
        return m_Distance.CompareTo(other.m_Distance);
    }

    // Members
    public float m_Distance;
    public float m_Ratio;
    public Vector3 m_Normal;        // Euler angles turning Vector3.up into the normal
    public bool m_IsLocked;
}
