// Stand-in for UnityEngine's colliders and Physics / Physics2D queries (the Unity engine is not part of this project).
// Rays are tested against box and sphere collider bounds; triggers get OnTriggerEnter/Exit when
// another collider's bounds start or stop overlapping theirs during a fixed step.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool IsLive { get { return enabled && gameObject.activeInHierarchy && !m_Destroyed; } }

        internal virtual bool Raycast(Ray ray, float maxDistance, out float distance)
        {
            return bounds.IntersectRay(ray, out distance) && distance <= maxDistance;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var world = transform.localToWorldMatrix;
                var half = size * 0.5f;
                var b = new Bounds(world.MultiplyPoint3x4(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    b.Encapsulate(world.MultiplyPoint3x4(corner));
                }
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); }
        }

        internal override bool Raycast(Ray ray, float maxDistance, out float distance)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float disc = b * b - (oc.sqrMagnitude - r * r);
            distance = 0f;
            if (disc < 0f) return false;
            float sq = Mathf.Sqrt(disc);
            float t = -b - sq;
            if (t < 0f) t = -b + sq;
            if (t < 0f) return false;
            distance = oc.sqrMagnitude <= r * r ? 0f : t;
            return distance <= maxDistance;
        }
    }

    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset { get; set; }
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        static readonly HashSet<(Collider, Collider)> s_Overlaps = new HashSet<(Collider, Collider)>();

        internal static void Reset() { s_Overlaps.Clear(); }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            return EngineHost.AllGameObjects().Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.GetComponents<Collider>()).Where(c => c.IsLive);
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in Colliders(layerMask))
            {
                float distance;
                if (collider.Raycast(ray, maxDistance, out distance))
                {
                    hits.Add(new RaycastHit { m_Collider = collider, m_Distance = distance, m_Point = ray.GetPoint(distance) });
                }
            }
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(new Ray(origin, direction)); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return RaycastAll(new Ray(origin, direction), maxDistance); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        // One fixed step of trigger checks: enter when bounds start overlapping a trigger's bounds, exit when they stop.
        internal static void Simulate()
        {
            var colliders = Colliders(-1).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
            {
                var triggerBounds = trigger.bounds;
                foreach (var other in colliders)
                {
                    if (other == trigger || other.gameObject == trigger.gameObject) continue;
                    if (other.isTrigger && other.GetInstanceID() < trigger.GetInstanceID()) continue;
                    if (triggerBounds.Intersects(other.bounds)) now.Add((trigger, other));
                }
            }
            foreach (var pair in now.Where(p => !s_Overlaps.Contains(p)).ToArray()) Notify(pair, "OnTriggerEnter");
            foreach (var pair in s_Overlaps.Where(p => !now.Contains(p)).ToArray()) Notify(pair, "OnTriggerExit");
            s_Overlaps.Clear();
            s_Overlaps.UnionWith(now);
        }

        static void Notify((Collider, Collider) pair, string message)
        {
            foreach (var b in pair.Item1.GetComponents<MonoBehaviour>()) if (pair.Item2) Messages.Send(b, message, pair.Item2);
            foreach (var b in pair.Item2.GetComponents<MonoBehaviour>()) if (pair.Item1) Messages.Send(b, message, pair.Item1);
        }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, Physics.DefaultRaycastLayers); }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            return EngineHost.AllGameObjects().Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.GetComponents<Collider2D>())
                .Where(c => c.enabled && !c.m_Destroyed && Contains2D(c.bounds, point)).ToArray();
        }

        static bool Contains2D(Bounds b, Vector2 p)
        {
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }
    }
}
