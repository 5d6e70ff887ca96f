/*
 * Deforms a grid mesh each frame by writing control-point positions into its vertices. Initialize
 * caches the mesh vertices, gives each row's control point its range of vertex indices and fades
 * the edge vertices through vertex colors. Only after that does LateUpdate apply the control
 * points. Reset returns every control point to its starting pose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkewPlane : MonoBehaviour
{
    #region Parameters
    [SerializeField]
    protected Vector2 m_PlaneDimensions = new Vector2(10, 10);

    [Header("Components")]
    [SerializeField]
    protected MeshFilter m_MeshFilter;
    [SerializeField]
    protected List<SkewPlaneControlPoint> m_ControlPoints;

    [Header("Behavior")]
    [SerializeField]
    protected bool m_InitializeOnAwake;

    private bool m_IsInitialized;
    private int m_VertexCount;
    private Vector3[] m_InitialVertices;
    private Vector3[] m_WorkVertices;
    #endregion

    #region External Methods
    public Mesh SharedMesh { get { return m_MeshFilter.sharedMesh; } }
    public List<SkewPlaneControlPoint> ControlPoints { get { return m_ControlPoints; } }
    #endregion

    #region Setup Functions
    protected void Awake()
    {
        if (m_InitializeOnAwake)
        {
            Initialize();
        }
    }

    protected void LateUpdate()
    {
        if (m_IsInitialized)
        {
            ApplyControlPoints();
        }
    }


    public void Initialize()
    {
        // Reading mesh gives this filter its own mesh instance, so these edits leave SharedMesh
        // untouched.
        m_InitialVertices = m_MeshFilter.mesh.vertices;
        m_VertexCount = m_InitialVertices.Length;
        m_WorkVertices = new Vector3[m_VertexCount];
        Array.Copy(m_InitialVertices, m_WorkVertices, m_VertexCount);        

        int startIndex = 0;
        // Rows run from 0 to y inclusive, and each row is x+1 vertices long. With the default 10
        // by 10, row 2 covers indices 22 to 32. m_ControlPoints needs at least y+1 entries.
        for (int i = 0; i <= (int)m_PlaneDimensions.y; i++)
        {
            startIndex = i * ((int)m_PlaneDimensions.x + 1);
            m_ControlPoints[i].Initialize(this, startIndex, startIndex + (int)m_PlaneDimensions.x);
        }

        SetColors();

        m_IsInitialized = true;
    }

    public void Reset()
    {
        for (int i = 0; i < m_ControlPoints.Count; i++)
        {
            m_ControlPoints[i].Reset();
        }
    }

    protected void SetColors()
    {
        Color[] colors = new Color[m_MeshFilter.mesh.vertices.Length];

        for (int i = 0; i < colors.Length; i++)
        {
            // Indices 0 to 10 and the last ten vertices get alpha 0, and all other vertices get
            // alpha 1.
            float alpha = (i > colors.Length - 11 || i < 11) ? 0 : 1;
            colors[i] = new Color(1, 1, 1, alpha);
        }

        m_MeshFilter.mesh.colors = colors;
    }

    protected void ApplyControlPoints()
    {
        // This is the same array as m_InitialVertices, not a copy, so the control-point writes
        // stay in it from frame to frame.
        Vector3[] tempVertices = m_InitialVertices;

        for (int i = 0; i < m_ControlPoints.Count; i++)
        {
            tempVertices = m_ControlPoints[i].UpdateVertices(tempVertices);
        }

        m_MeshFilter.mesh.vertices = tempVertices;
    }
    #endregion
    #region Events And Callbacks
    #endregion
}
