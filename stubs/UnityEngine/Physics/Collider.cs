// Stand-in for UnityEngine (the Unity engine, not rebuilt): colliders and their shapes, in world space, for the physics queries; wheel colliders holding up and driving their bodies.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool on = true;
        public bool enabled { get => on; set => on = value; }
        internal override bool IsEnabled => on;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get => material; set => material = value; }
        public Rigidbody attachedRigidbody => go?.GetComponentInParent<Rigidbody>(true);

        // the local box used by box-like shapes; shapes override the tests below
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.zero; return false; }

        /// <summary>
        /// Unity gives an empty box for a disabled collider or an inactive object; this stub
        /// ignores both and builds the box from the eight transformed corners of the local box
        /// whenever the shape has one.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                if (!LocalBox(out var c, out var s)) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!on || go == null || !go.activeInHierarchy || !Cast(ray, 0f, out float d, out Vector3 n) || d > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(d), n, d);
            return true;
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPoint(Vector3 position) => Closest(position);

        // ray (direction normalized) against this shape inflated by r; a ray starting inside does not hit
        internal virtual bool Cast(Ray ray, float r, out float dist, out Vector3 normal)
        {
            dist = 0f; normal = Vector3.zero;
            if (!LocalBox(out var c, out var s)) return false;
            Vector3 sc = transform.lossyScale;
            Vector3 half = Vector3.Scale(s * 0.5f, Abs(sc)) + new Vector3(r, r, r);
            Quaternion rot = transform.rotation, inv = Quaternion.Inverse(rot);
            Vector3 o = inv * (ray.origin - transform.TransformPoint(c)), d = inv * ray.direction;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = 0; float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-9f) { if (o[i] < -half[i] || o[i] > half[i]) return false; continue; }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                float sg = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sg = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                tmax = MathF.Min(tmax, t2);
            }
            if (tmin > tmax || tmin < 0f) return false;
            Vector3 ln = Vector3.zero; ln[axis] = sign;
            dist = tmin; normal = rot * ln;
            return true;
        }
        internal virtual Vector3 Closest(Vector3 p)
        {
            if (!LocalBox(out var c, out var s)) return transform.position;
            Vector3 l = transform.InverseTransformPoint(p) - c, h = s * 0.5f;
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return transform.TransformPoint(l + c);
        }
        internal static Vector3 Abs(Vector3 v) => new Vector3(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));

        // ray against a sphere (center c, radius r), entering from outside
        internal static bool SphereCast(Ray ray, Vector3 c, float r, out float dist, out Vector3 normal)
        {
            dist = 0f; normal = Vector3.zero;
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), cc = m.sqrMagnitude - r * r;
            if (cc < 0f) return false;
            float disc = b * b - cc;
            if (b > 0f || disc < 0f) return false;
            dist = -b - MathF.Sqrt(disc);
            normal = (ray.GetPoint(dist) - c).normalized;
            return true;
        }
        // ray against a capsule (segment a-b, radius r)
        internal static bool CapsuleCast(Ray ray, Vector3 a, Vector3 b, float r, out float dist, out Vector3 normal)
        {
            dist = float.MaxValue; normal = Vector3.zero; bool hit = false;
            if ((ray.origin - ClosestOnSegment(a, b, ray.origin, out _)).sqrMagnitude < r * r) return false;
            if (SphereCast(ray, a, r, out float d1, out Vector3 n1)) { dist = d1; normal = n1; hit = true; }
            if (SphereCast(ray, b, r, out float d2, out Vector3 n2) && d2 < dist) { dist = d2; normal = n2; hit = true; }
            Vector3 ax = b - a; float len = ax.magnitude;
            if (len > 1e-6f)
            {
                ax /= len;
                Vector3 o = ray.origin - a, dp = ray.direction - ax * Vector3.Dot(ray.direction, ax), op = o - ax * Vector3.Dot(o, ax);
                float qa = dp.sqrMagnitude, qb = 2f * Vector3.Dot(dp, op), qc = op.sqrMagnitude - r * r, disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float t = (-qb - MathF.Sqrt(disc)) / (2f * qa);
                    Vector3 p = ray.GetPoint(t); float along = Vector3.Dot(p - a, ax);
                    if (t >= 0f && along >= 0f && along <= len && t < dist) { dist = t; normal = (p - (a + ax * along)).normalized; hit = true; }
                }
            }
            return hit;
        }
        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p, out float t)
        {
            Vector3 ab = b - a; float l = ab.sqrMagnitude;
            t = l < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
            return a + ab * t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        /// <summary>
        /// Every query in this stub treats the mesh as the local axis-aligned box around its
        /// vertices; Unity tests the mesh's triangles, or its convex hull when convex is set, so
        /// hits and closest points differ from Unity's.
        /// </summary>
        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = s = Vector3.zero;
            var v = sharedMesh != null ? sharedMesh.vertices : null;
            if (v == null || v.Length == 0) return false;
            Vector3 mn = v[0], mx = v[0];
            foreach (var p in v) { mn = Vector3.Min(mn, p); mx = Vector3.Max(mx, p); }
            c = (mn + mx) * 0.5f; s = mx - mn;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { var s = Abs(transform.lossyScale); return radius * MathF.Max(s.x, MathF.Max(s.y, s.z)); } }
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); return true; }
        internal override bool Cast(Ray ray, float r, out float dist, out Vector3 normal) => SphereCast(ray, transform.TransformPoint(center), WorldRadius + r, out dist, out normal);
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = transform.TransformPoint(center), d = p - c; float wr = WorldRadius;
            return d.sqrMagnitude <= wr * wr ? p : c + d.normalized * wr;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center; s = Vector3.one * (2f * radius); s[direction] = MathF.Max(height, 2f * radius);
            return true;
        }
        internal void Segment(out Vector3 a, out Vector3 b, out float wr)
        {
            Vector3 sc = Abs(transform.lossyScale);
            float other = MathF.Max(sc[(direction + 1) % 3], sc[(direction + 2) % 3]);
            wr = radius * other;
            float half = MathF.Max(0f, height * sc[direction] * 0.5f - wr);
            Vector3 ax = Vector3.zero; ax[direction] = 1f;
            Vector3 wc = transform.TransformPoint(center), wa = transform.TransformDirection(ax);
            a = wc - wa * half; b = wc + wa * half;
        }
        internal override bool Cast(Ray ray, float r, out float dist, out Vector3 normal) { Segment(out var a, out var b, out var wr); return CapsuleCast(ray, a, b, wr + r, out dist, out normal); }
        internal override Vector3 Closest(Vector3 p)
        {
            Segment(out var a, out var b, out var wr);
            Vector3 c = ClosestOnSegment(a, b, p, out _), d = p - c;
            return d.sqrMagnitude <= wr * wr ? p : c + d.normalized * wr;
        }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2f * radius); return true; }
        internal override bool Cast(Ray ray, float r, out float dist, out Vector3 normal) => SphereCast(ray, transform.TransformPoint(center), radius + r, out dist, out normal);

        // the engine's wheel step: a wheel on the ground holds its body up and rolls it along the body's heading (no side slip); its
        // brake slows the body, its motor pushes it, and a steered wheel turns it (each wheel of a steered pair half the turn rate);
        // a body come to rest on its wheels sleeps until its motor or a push wakes it
        void FixedUpdate()
        {
            // Unity's WheelCollider models suspension springs, tyre friction and wheel speed; this
            // stub has none of them, looks for ground with a plain ray reaching radius + 0.3 below
            // the wheel centre, and sets the body's velocity directly.
            var rb = attachedRigidbody;
            if (rb == null || rb.isKinematic || (rb.IsSleeping() && motorTorque == 0f) || !Physics.Raycast(transform.TransformPoint(center), -rb.transform.up, out var hit, radius + 0.3f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)) return;
            Transform body = rb.transform;
            float dt = Time.fixedDeltaTime, up = Vector3.Dot(rb.velocity, body.up), fwd = Vector3.Dot(rb.velocity, body.forward);
            if (hit.distance < radius) body.position += body.up * (radius - hit.distance);
            Vector3 v = body.forward * fwd + body.up * Mathf.Max(up, 0f);
            if (brakeTorque > 0f) v = Vector3.MoveTowards(v, Vector3.zero, brakeTorque / (radius * rb.mass) * dt);
            else v += Quaternion.AngleAxis(steerAngle, body.up) * body.forward * (motorTorque / (radius * rb.mass) * dt);
            float wheelBase = 2f * Mathf.Abs(body.InverseTransformPoint(transform.position).z);
            if (steerAngle != 0f && wheelBase > 0.1f)
                body.rotation = Quaternion.AngleAxis(0.5f * fwd * Mathf.Tan(steerAngle * Mathf.Deg2Rad) / wheelBase * Mathf.Rad2Deg * dt, body.up) * body.rotation;
            rb.velocity = v;
            if (motorTorque == 0f && v.sqrMagnitude < 1e-4f) rb.Sleep();
        }
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }
}
