// Stand-in for UnityEngine (the Unity engine, not rebuilt): physics queries against the enabled colliders of active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        Collider c;
        public RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance) { c = collider; this.point = point; this.normal = normal; this.distance = distance; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => c;
        public Transform transform => c != null ? c.transform : null;
        public Rigidbody rigidbody => c != null ? c.attachedRigidbody : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        internal static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var g in Runtime.SceneObjects().ToArray())
            {
                if (!g || !g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
                foreach (var c in g.components)
                    if (c is Collider col && col && col.enabled && (triggers || !col.isTrigger)) yield return col;
            }
        }

        // all hits of a sphere of radius r swept along the ray, nearest first; r = 0 is a plain ray
        static List<RaycastHit> Sweep(Ray ray, float r, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits;
            foreach (var c in Colliders(layerMask, q))
                if (c.Cast(ray, r, out float d, out Vector3 n) && d <= maxDistance)
                    hits.Add(new RaycastHit(c, ray.GetPoint(d) - n * r, n, d));
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
        static bool First(List<RaycastHit> hits, out RaycastHit hit) { hit = hits.Count > 0 ? hits[0] : default; return hits.Count > 0; }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(Sweep(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(Sweep(ray, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        /// <summary>
        /// Unity leaves the order of RaycastAll results undefined; this stub sorts them nearest
        /// first, so code relying on that order works here but not reliably in Unity.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(Sweep(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(ray, radius, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(Sweep(ray, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(ray, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        // a box sweep: its centre swept as a sphere of the smallest half extent, and its eight corners as rays
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Unity sweeps the exact oriented box; this approximation misses obstacles that pass
            // between the corner rays outside the inner sphere, and the sphere part ignores the
            // orientation.
            var hits = Sweep(new Ray(center, direction), Mathf.Min(halfExtents.x, Mathf.Min(halfExtents.y, halfExtents.z)), maxDistance, layerMask, queryTriggerInteraction);
            for (int i = 0; i < 8; i++)
            {
                var corner = center + orientation * Vector3.Scale(halfExtents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                hits.AddRange(Sweep(new Ray(corner, direction), 0f, maxDistance, layerMask, queryTriggerInteraction));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return First(hits, out hitInfo);
        }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => BoxCast(center, halfExtents, direction, out _, orientation, maxDistance, layerMask, queryTriggerInteraction);
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction)
            => BoxCast(center, halfExtents, direction, out _, Quaternion.identity);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Colliders(layerMask, queryTriggerInteraction).Where(c => (c.Closest(position) - position).sqrMagnitude <= radius * radius).ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f) orientation = Quaternion.identity;
            Quaternion inv = Quaternion.Inverse(orientation);
            // Unity tests the exact shapes; these two point tests can miss some colliders that
            // overlap the box, which Unity would report.
            return Colliders(layerMask, queryTriggerInteraction).Where(c =>
            {
                // nearest point of the collider to the box centre, tested inside the oriented box; then the box's nearest point against the collider
                Vector3 l = inv * (c.Closest(center) - center);
                if (Mathf.Abs(l.x) <= halfExtents.x && Mathf.Abs(l.y) <= halfExtents.y && Mathf.Abs(l.z) <= halfExtents.z) return true;
                Vector3 cc = inv * (c.bounds.center - center);
                Vector3 p = center + orientation * new Vector3(Mathf.Clamp(cc.x, -halfExtents.x, halfExtents.x), Mathf.Clamp(cc.y, -halfExtents.y, halfExtents.y), Mathf.Clamp(cc.z, -halfExtents.z, halfExtents.z));
                return (c.Closest(p) - p).sqrMagnitude < 1e-8f;
            }).ToArray();
        }
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction).Length > 0;

        // the engine's trigger messages, each physics step once the bodies have moved: a trigger collider and another collider (wheels
        // aside) whose bounds start or stop overlapping, one of them with a Rigidbody on it or a parent (not both the same one);
        // OnTriggerEnter/OnTriggerExit go to both objects and to each one's body's object
        static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();
        /// <summary>
        /// Unlike Unity, which tests the real shapes and also sends OnTriggerStay every step an
        /// overlap lasts, this stub compares world bounds boxes and sends only enter and exit
        /// messages.
        /// </summary>
        internal static void SimulateTriggers()
        {
            var live = new HashSet<Collider>(Colliders(AllLayers, QueryTriggerInteraction.Collide).Where(c => !(c is WheelCollider)));
            var now = new HashSet<(Collider, Collider)>();
            if (live.Any(c => c.isTrigger))
            {
                var body = live.ToDictionary(c => c, c => c.attachedRigidbody);
                var triggers = live.Where(c => c.isTrigger).Select(c => (c, c.bounds)).ToList();
                bool movingTrigger = triggers.Any(t => body[t.c] != null);
                var others = live.Where(c => movingTrigger || body[c] != null).Select(c => (c, c.bounds)).ToList();
                foreach (var (t, tb) in triggers)
                    foreach (var (o, ob) in others)
                        if ((object)o != t && (object)body[t] != body[o] && tb.Intersects(ob) && !now.Contains((o, t))) now.Add((t, o));
            }
            foreach (var (a, b) in now) if (!overlapping.Contains((a, b)) && !overlapping.Contains((b, a))) TriggerMessage("OnTriggerEnter", a, b);
            foreach (var (a, b) in overlapping) if (!now.Contains((a, b)) && !now.Contains((b, a)) && live.Contains(a) && live.Contains(b)) TriggerMessage("OnTriggerExit", a, b);
            overlapping = now;
        }
        static void TriggerMessage(string message, Collider a, Collider b)
        {
            foreach (var (c, other) in new[] { (a, b), (b, a) })
            {
                var rb = c.attachedRigidbody;
                c.go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                if (rb != null && rb.go != c.go) rb.go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
