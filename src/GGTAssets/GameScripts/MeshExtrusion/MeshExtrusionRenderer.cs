using System.Collections.Generic;
using UnityEngine;

// Extrudes a silhouette (a flat mesh drawn in the X/Y plane) along the path: one section of the
// silhouette's outline every 1 / definition units, joined by quads.
[ExecuteInEditMode]
public class MeshExtrusionRenderer : TrackPathRenderer
{
    // Public
    public override void UpdateMesh()
    {
        base.UpdateMesh();
        if (m_Path == null) { return; }

        m_CurrentQuadCount = Mathf.Max(1, GetQuadCount(m_TrackDefinition));
        m_Mesh = CreateMesh(m_CurrentQuadCount);

        if (m_Filter != null)
        {
            m_Filter.sharedMesh = m_Mesh;
        }
    }

    public virtual void SaveMesh(string definitionName)
    {
        // Saving the mesh as an asset is the editor's work: the player has no asset database.
    }

    // The vertices of the first or last section, by their index in the mesh.
    public Dictionary<int, Vector3> GetBorderVertices(bool inWorldSpace, bool isStart)
    {
        Dictionary<int, Vector3> borderVertices = new Dictionary<int, Vector3>();
        if (m_Mesh == null || m_SilhouettePoints.Count == 0)
        {
            return borderVertices;
        }

        Vector3[] vertices = m_Mesh.vertices;
        int sectionCount = vertices.Length / m_SilhouettePoints.Count;
        int firstIndex = isStart ? 0 : (sectionCount - 1) * m_SilhouettePoints.Count;
        for (int i = 0; i < m_SilhouettePoints.Count && firstIndex + i < vertices.Length; i++)
        {
            Vector3 vertex = vertices[firstIndex + i];
            borderVertices.Add(firstIndex + i, inWorldSpace ? transform.TransformPoint(vertex) : vertex);
        }

        return borderVertices;
    }

    public Vector3 GetVertexAverage(List<Vector3> vertices)
    {
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < vertices.Count; i++)
        {
            sum += vertices[i];
        }
        return vertices.Count > 0 ? sum / vertices.Count : sum;
    }

    public Vector3 GetMeshLocalPoint(Vector3 worldPoint)
    {
        return transform.InverseTransformPoint(worldPoint);
    }

    // Protected
    // Reads the silhouette's points and its outline: the edges only one of its triangles uses, in that
    // triangle's winding order, so that the extruded faces all face outward.
    protected void ProcessSilhouetteShape()
    {
        m_SilhouettePoints.Clear();
        m_SilhouetteUs.Clear();
        m_SilhouetteSecondaryUs.Clear();
        m_SilhouetteEdges.Clear();

        if (m_SilhouetteShape == null) { return; }

        Vector3[] vertices = m_SilhouetteShape.vertices;
        Vector2[] uvs = m_SilhouetteShape.uv;
        Vector2[] secondaryUvs = m_SilhouetteShape.uv2;
        for (int i = 0; i < vertices.Length; i++)
        {
            m_SilhouettePoints.Add(new Vector2(vertices[i].x, vertices[i].y));
            m_SilhouetteUs.Add(i < uvs.Length ? uvs[i].x : 0f);
            m_SilhouetteSecondaryUs.Add(i < secondaryUvs.Length ? secondaryUvs[i].x : 0f);
        }

        int[] triangles = m_SilhouetteShape.triangles;
        Dictionary<long, int> edgeUses = new Dictionary<long, int>();
        for (int i = 0; i + 2 < triangles.Length; i += 3)
        {
            for (int j = 0; j < 3; j++)
            {
                long key = GetEdgeKey(triangles[i + j], triangles[i + (j + 1) % 3]);
                int uses;
                edgeUses.TryGetValue(key, out uses);
                edgeUses[key] = uses + 1;
            }
        }

        for (int i = 0; i + 2 < triangles.Length; i += 3)
        {
            for (int j = 0; j < 3; j++)
            {
                int from = triangles[i + j];
                int to = triangles[i + (j + 1) % 3];
                if (edgeUses[GetEdgeKey(from, to)] == 1)
                {
                    m_SilhouetteEdges.Add(from);
                    m_SilhouetteEdges.Add(to);
                }
            }
        }
    }

    protected override Mesh CreateMesh(int quadCount)
    {
        Mesh mesh = new Mesh();
        mesh.name = GetMeshName();

        if (m_Path == null || m_SilhouettePoints.Count == 0) { return mesh; }

        List<float> silhouetteUs = m_UseSecondaryUVsAsFirstUVSet ? m_SilhouetteSecondaryUs : m_SilhouetteUs;
        int shapeCount = m_SilhouettePoints.Count;
        List<Vector3> vertices = new List<Vector3>((quadCount + 1) * shapeCount);
        List<Vector2> uvs = new List<Vector2>((quadCount + 1) * shapeCount);
        List<int> triangles = new List<int>();

        for (int i = 0; i <= quadCount; i++)
        {
            float ratio = (float)i / quadCount;
            Vector3 position = m_Path.GetPointOnPath(ratio, Space.World);
            Vector3 forward = m_Path.transform.TransformDirection(m_Path.GetLocalForward(ratio)).normalized;
            Vector3 up = m_Path.transform.TransformDirection(m_Path.GetUp(ratio));
            Vector3 right = Vector3.Cross(up, forward).normalized;
            up = Vector3.Cross(forward, right);

            for (int j = 0; j < shapeCount; j++)
            {
                Vector2 shapePoint = m_SilhouettePoints[j];
                Vector3 point = position
                    + right * (shapePoint.x + m_VertexOffset.x)
                    + up * (shapePoint.y + m_VertexOffset.y)
                    + forward * m_VertexOffset.z;

                vertices.Add(GetMeshLocalPoint(point));
                uvs.Add(new Vector2(silhouetteUs[j], ratio * m_Path.Length / DEFAULT_UNIT_SIZE));
            }

            if (i > 0)
            {
                int previousSection = (i - 1) * shapeCount;
                int currentSection = i * shapeCount;
                for (int j = 0; j + 1 < m_SilhouetteEdges.Count; j += 2)
                {
                    int from = m_SilhouetteEdges[j];
                    int to = m_SilhouetteEdges[j + 1];

                    triangles.Add(previousSection + from);
                    triangles.Add(currentSection + from);
                    triangles.Add(currentSection + to);

                    triangles.Add(previousSection + from);
                    triangles.Add(currentSection + to);
                    triangles.Add(previousSection + to);
                }
            }
        }

        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    // Private
    private static long GetEdgeKey(int a, int b)
    {
        return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
    }

    // Members
    public Mesh m_SilhouetteShape;

    protected List<Vector2> m_SilhouettePoints = new List<Vector2>();
    protected List<float> m_SilhouetteUs = new List<float>();
    protected List<float> m_SilhouetteSecondaryUs = new List<float>();
    protected List<int> m_SilhouetteEdges = new List<int>();
}
