// Stand-in for UnityEngine.Renderer and MeshRenderer (the Unity engine is not part of this project).
// Nothing is drawn: a renderer holds its material, and its bounds are the world box of what it shows
// (the laid-out text of a TextMesh on its object, or the mesh of its MeshFilter; otherwise an empty box at its position).
// Scene data would give every renderer a material: here a renderer starts with a blank one.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_SharedMaterial = new Material { name = "Default-Material" };
        bool m_IsInstance;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; m_IsInstance = false; }
        }

        // As in Unity, the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_SharedMaterial != null && !m_IsInstance)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
                    m_IsInstance = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_IsInstance = true; }
        }

        public Bounds bounds
        {
            get
            {
                var text = GetComponent<TextMesh>();
                var filter = GetComponent<MeshFilter>();
                var local = text != null ? text.LocalBounds() : filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                var toWorld = transform.localToWorldMatrix;
                var world = new Bounds(toWorld.MultiplyPoint3x4(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) != 0 ? local.max.x : local.min.x, (i & 2) != 0 ? local.max.y : local.min.y, (i & 4) != 0 ? local.max.z : local.min.z);
                    world.Encapsulate(toWorld.MultiplyPoint3x4(corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
