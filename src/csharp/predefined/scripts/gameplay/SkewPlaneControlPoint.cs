/*
 * Maps one row of grid vertices to child transforms and writes their positions into a vertex
 * array. SkewPlane calls Initialize once with the row's index range, then calls UpdateVertices
 * every frame. Reset restores the pose captured during initialization.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkewPlaneControlPoint : MonoBehaviour
{
    #region Parameters
    [SerializeField]
    protected Transform m_MainControlPoint;
    [SerializeField]
    protected List<Transform> m_SubControlPoints;

    protected SkewPlane m_SkewPlane;

    protected Vector3 m_InitialLocalPosition;
    protected Vector3 m_InitialLocalEulerAngle;

    [SerializeField]
    protected Dictionary<Transform,int> m_TransformToIndex = new Dictionary<Transform,int>();
    #endregion

    #region Setup Functions
    public void Initialize(SkewPlane skewPlane, int startIndex, int endIndex)
    {
        m_SkewPlane = skewPlane;

        int length = endIndex - startIndex;

        // The range is inclusive, so m_SubControlPoints needs endIndex - startIndex + 1 entries.
        // Dictionary.Add throws on a repeated transform, which includes a second Initialize on the
        // same object, because the map is never cleared.
        for (int i = 0; i <= length; i++)
        {
            int index = startIndex + i;
            m_TransformToIndex.Add(m_SubControlPoints[i], index);
        }

        m_InitialLocalPosition = transform.localPosition;
        m_InitialLocalEulerAngle = transform.localEulerAngles;
    }

    public void Reset()
    {
        transform.localEulerAngles = m_InitialLocalEulerAngle;
        transform.localPosition = m_InitialLocalPosition;
    }

    public Vector3[] UpdateVertices(Vector3[] vertices)
    {
        for (int i = 0; i < m_SubControlPoints.Count; i++)
        {
            Transform controlPoint = m_SubControlPoints[i];
            if (m_TransformToIndex.ContainsKey(controlPoint))
            {
                int index = m_TransformToIndex[controlPoint];

                // The world position is converted into the plane's local space, which is the space
                // mesh vertices use. The passed array is changed in place and then returned.
                Vector3 position = m_SkewPlane.transform.InverseTransformPoint(controlPoint.position);

                vertices[index] = position;
            }
            else
            {
                Debug.Log(gameObject.name + " key not found for index " + i);
            }
        }

        return vertices;
    }
    #endregion
}
