// Stand-in for UnityEngine.CullingGroup, CullingGroupEvent and BoundingSphere (the Unity engine is not part of this project).
// Nothing is rendered, but culling is real: a sphere is visible while it is in its target camera's view, and at the
// end of each frame the group reports the spheres whose visibility changed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        static readonly List<CullingGroup> s_Groups = new List<CullingGroup>();

        static CullingGroup()
        {
            EngineHost.LateFrame += CullAll;
            EngineHost.Resetting += s_Groups.Clear;
        }

        BoundingSphere[] m_Spheres = new BoundingSphere[0];
        bool[] m_Visible = new bool[0];
        int m_Count;

        public CullingGroup() { s_Groups.Add(this); }

        public Camera targetCamera { get; set; }
        public StateChanged onStateChanged { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array) { m_Spheres = array; Remember(); }
        public void SetBoundingSphereCount(int count) { m_Count = count; Remember(); }
        public bool IsVisible(int index) { return InView(m_Spheres[index]); }
        public void Dispose() { onStateChanged = null; s_Groups.Remove(this); }

        void Remember()
        {
            m_Visible = new bool[Math.Min(m_Count, m_Spheres.Length)];
            for (int i = 0; i < m_Visible.Length; i++) m_Visible[i] = InView(m_Spheres[i]);
        }

        // The sphere touches the camera's view frustum (its centre in view, widened by its radius).
        bool InView(BoundingSphere sphere)
        {
            Camera camera = targetCamera;
            if (camera == null) return false;
            Vector3 viewport = camera.WorldToViewportPoint(sphere.position);
            if (viewport.z + sphere.radius < camera.nearClipPlane || viewport.z - sphere.radius > camera.farClipPlane) return false;
            float halfHeight = camera.orthographic ? camera.orthographicSize : Mathf.Max(viewport.z, camera.nearClipPlane) * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float marginY = sphere.radius / (2f * halfHeight), marginX = marginY / camera.aspect;
            return viewport.x >= -marginX && viewport.x <= 1f + marginX && viewport.y >= -marginY && viewport.y <= 1f + marginY;
        }

        static void CullAll()
        {
            foreach (CullingGroup group in s_Groups.ToArray())
            {
                for (int i = 0; i < group.m_Visible.Length; i++)
                {
                    bool visible = group.InView(group.m_Spheres[i]);
                    if (visible == group.m_Visible[i]) continue;
                    group.m_Visible[i] = visible;
                    if (group.onStateChanged != null) group.onStateChanged(new CullingGroupEvent(!visible, visible));
                }
            }
        }
    }

    public struct CullingGroupEvent
    {
        readonly bool m_WasVisible, m_IsVisible;

        internal CullingGroupEvent(bool wasVisible, bool isVisible)
        {
            m_WasVisible = wasVisible;
            m_IsVisible = isVisible;
        }

        public bool hasBecomeVisible { get { return m_IsVisible && !m_WasVisible; } }
        public bool hasBecomeInvisible { get { return !m_IsVisible && m_WasVisible; } }
    }

    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
    }
}
