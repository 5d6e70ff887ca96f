// Stand-in for UnityEngine.Mesh and CombineInstance (the Unity engine is not part of this project).
// Nothing is drawn: a mesh holds its vertices and vertex colours; a blank mesh has none.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Color[] m_Colors = new Color[0];

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            m_Vertices = source.vertices;
            m_Colors = source.colors;
        }

        // As in Unity, the arrays are copies: changing one changes the mesh only when it is set back.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; } }
        public int vertexCount { get { return m_Vertices.Length; } }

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
