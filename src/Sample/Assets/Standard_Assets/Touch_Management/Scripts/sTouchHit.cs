using System;
using UnityEngine;

/// A collider hit by a touch, with the priority of its handler. Sorting puts the highest
/// priority first, then the nearest hit.
public struct sTouchHit : IComparable<sTouchHit>
{
    public int fingerId;
    public int priority;
    public float distance;
    private Transform m_ColliderTransform;

    public sTouchHit(int touchFingerId, int handlerPriority, RaycastHit hit)
    {
        fingerId = touchFingerId;
        priority = handlerPriority;
        distance = hit.distance;
        m_ColliderTransform = hit.collider.transform;
    }

    public sTouchHit(int touchFingerId, int handlerPriority, Collider2D collider, Camera camera)
    {
        fingerId = touchFingerId;
        priority = handlerPriority;
        distance = camera.WorldToViewportPoint(collider.transform.position).z;
        m_ColliderTransform = collider.transform;
    }

    public Transform ColliderTransform
    {
        get { return m_ColliderTransform; }
    }

    public int CompareTo(sTouchHit other)
    {
        if (priority != other.priority)
        {
            return other.priority.CompareTo(priority);
        }

        return distance.CompareTo(other.distance);
    }
}
