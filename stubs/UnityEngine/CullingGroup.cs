// Stand-in for UnityEngine.CullingGroup, CullingGroupEvent and BoundingSphere (the Unity engine is not part of this project).
// Nothing is rendered, so nothing is culled: every sphere counts as visible and no visibility ever changes.
using System;

namespace UnityEngine
{
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        BoundingSphere[] m_Spheres = new BoundingSphere[0];
        int m_Count;

        public Camera targetCamera { get; set; }
        public StateChanged onStateChanged { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array) { m_Spheres = array; }
        public void SetBoundingSphereCount(int count) { m_Count = count; }
        public bool IsVisible(int index) { return true; }
        public void Dispose() { onStateChanged = null; }
    }

    public struct CullingGroupEvent
    {
        public bool hasBecomeVisible { get { return false; } }
        public bool hasBecomeInvisible { get { return false; } }
    }

    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
    }
}
