// Stand-in for Unity's physics (written for this project, not Unity's code): sphere and box colliders,
// Physics.Raycast against enabled colliders with layers, and OnTriggerEnter when a collider starts to
// overlap a trigger collider. No rigid body dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal override bool IsEnabledForMessages { get { return enabled; } }
        internal bool Live { get { return enabled && !m_destroyed && gameObject.activeInHierarchy && !gameObject.IsAsset; } }
        internal virtual float Radius { get { return 0f; } }
        internal virtual Vector3 Centre { get { return transform.position; } }
        internal virtual bool Contains(Vector3 p) { return false; }
        internal virtual float? Hit(Ray ray) { return null; }
        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override float Radius { get { return radius * MaxAbs(transform.lossyScale); } }
        internal override bool Contains(Vector3 p) { return Vector3.Distance(p, Centre) <= Radius; }
        internal override float? Hit(Ray ray)
        {
            Vector3 oc = ray.origin - Centre;
            float b = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - Radius * Radius;
            float disc = b * b - c;
            if (disc < 0f) return null;
            float t = -b - Mathf.Sqrt(disc);
            // When the ray starts inside the sphere, this returns the far crossing as a hit; Unity
            // does not detect a collider that contains the ray's origin.
            if (t < 0f) t = -b + Mathf.Sqrt(disc);
            return t < 0f ? (float?)null : t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override float Radius { get { return Vector3.Scale(size, transform.lossyScale).magnitude * 0.5f; } }
        internal override bool Contains(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            return Mathf.Abs(local.x) <= size.x / 2f && Mathf.Abs(local.y) <= size.y / 2f && Mathf.Abs(local.z) <= size.z / 2f;
        }
        internal override float? Hit(Ray ray)
        {
            // Slab test in the box's own space.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2f;
                if (Mathf.Abs(d[i]) < 1e-8f) { if (Mathf.Abs(o[i]) > half) return null; continue; }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            if (tMax < Mathf.Max(tMin, 0f)) return null;
            return tMin >= 0f ? tMin : tMax;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        private static IEnumerable<Collider> Colliders()
        {
            return EngineHost.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.Live);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                // Triggers are always skipped, whereas Unity's raycasts hit triggers under its
                // default query settings.
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float? t = c.Hit(ray);
                if (t.HasValue && t.Value <= best)
                {
                    best = t.Value;
                    found = true;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * t.Value, distance = t.Value };
                }
            }
            return found;
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider && b is SphereCollider) return Vector3.Distance(a.Centre, b.Centre) <= a.Radius + b.Radius;
            Collider box = a is BoxCollider ? a : b, other = box == a ? b : a;
            // A box against a sphere: the sphere's point nearest the box is inside it; two boxes: their bounding spheres.
            if (other is SphereCollider)
            {
                Vector3 toBox = box.Centre - other.Centre;
                Vector3 nearest = toBox.magnitude <= other.Radius ? box.Centre : other.Centre + toBox.normalized * other.Radius;
                return box.Contains(nearest) || box.Contains(other.Centre);
            }
            // Two boxes are tested only by their bounding spheres, which is coarser than Unity's
            // exact overlap.
            return Vector3.Distance(a.Centre, b.Centre) <= a.Radius + b.Radius;
        }

        // Each frame: OnTriggerEnter when a collider starts to overlap a trigger collider.
        internal static void UpdateTriggers()
        {
            List<Collider> all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in all.Where(c => c.isTrigger))
                foreach (Collider other in all)
                    if (other != trigger && other.gameObject != trigger.gameObject && Overlap(trigger, other)) now.Add((trigger, other));
            // Only OnTriggerEnter is sent, with no Stay or Exit messages, and no Rigidbody is
            // needed; Unity requires one on either object before it sends trigger events.
            foreach (var pair in now.Where(p => !s_touching.Contains(p)).ToList()) Notify(pair, "OnTriggerEnter");
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        private static void Notify((Collider trigger, Collider other) pair, string message)
        {
            foreach (Component c in pair.trigger.gameObject.GetComponents<MonoBehaviour>())
                if (pair.trigger.Live && c.IsEnabledForMessages && pair.other.Live) EngineHost.Send(c, message, pair.other);
            foreach (Component c in pair.other.gameObject.GetComponents<MonoBehaviour>())
                if (pair.other.Live && c.IsEnabledForMessages && pair.trigger.Live) EngineHost.Send(c, message, pair.trigger);
        }
    }
}
