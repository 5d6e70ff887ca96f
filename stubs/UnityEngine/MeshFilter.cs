// Stand-in for UnityEngine.MeshFilter (the Unity engine is not part of this project).
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh m_SharedMesh;
        bool m_IsInstance;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; m_IsInstance = false; }
        }

        // As in Unity, the first read makes this filter its own copy of the shared mesh (a new mesh if it has none).
        public Mesh mesh
        {
            get
            {
                if (!m_IsInstance)
                {
                    m_SharedMesh = m_SharedMesh != null ? new Mesh(m_SharedMesh) { name = m_SharedMesh.name + " Instance" } : new Mesh();
                    m_IsInstance = true;
                }
                return m_SharedMesh;
            }
            set { m_SharedMesh = value; m_IsInstance = true; }
        }
    }
}
