// Stand-in for UnityEngine.Mesh and CombineInstance (the Unity engine is not part of this project).
// Nothing is drawn: a mesh holds its vertices, triangles, uvs and vertex colours; a blank mesh has none.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        Vector2[] m_UV = new Vector2[0];
        Vector2[] m_UV2 = new Vector2[0];
        Vector3[] m_Normals = new Vector3[0];

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            m_Vertices = source.vertices;
            m_Colors = source.colors;
            m_Triangles = source.triangles;
            m_UV = source.uv;
            m_UV2 = source.uv2;
            m_Normals = source.normals;
        }

        // As in Unity, the arrays are copies: changing one changes the mesh only when it is set back.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; private set; }

        // Each vertex's normal is the normalized sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] += n;
                normals[b] += n;
                normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            m_Normals = normals;
        }

        public void RecalculateBounds()
        {
            var b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }

        // Puts the meshes' vertices, each moved by its instance's transform, into this mesh.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var vertices = new List<Vector3>();
            foreach (var instance in combine)
            {
                if (instance.mesh == null) continue;
                foreach (var v in instance.mesh.m_Vertices) vertices.Add(instance.transform.MultiplyPoint3x4(v));
            }
            m_Vertices = vertices.ToArray();
            m_Colors = new Color[0];
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
