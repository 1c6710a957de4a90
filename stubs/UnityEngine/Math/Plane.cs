// Stand-in for UnityEngine (the Unity engine, not rebuilt): Plane (normal·p + distance = 0).
namespace UnityEngine
{
    public struct Plane
    {
        Vector3 n; float d;
        public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; d = -Vector3.Dot(n, inPoint); }
        public Plane(Vector3 inNormal, float distance) { n = inNormal.normalized; d = distance; }
        public Plane(Vector3 a, Vector3 b, Vector3 c) { n = Vector3.Cross(b - a, c - a).normalized; d = -Vector3.Dot(n, a); }
        public Vector3 normal { get => n; set => n = value; }
        public float distance { get => d; set => d = value; }
        public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(n, p) + d;
        public bool GetSide(Vector3 p) => GetDistanceToPoint(p) > 0f;
        public bool SameSide(Vector3 a, Vector3 b) => GetSide(a) == GetSide(b);
        public Vector3 ClosestPointOnPlane(Vector3 p) => p - n * GetDistanceToPoint(p);
        public bool Raycast(Ray ray, out float enter)
        {
            float vd = Vector3.Dot(ray.direction, n), nd = -Vector3.Dot(ray.origin, n) - d;
            if (Mathf.Approximately(vd, 0f)) { enter = 0f; return false; }
            enter = nd / vd;
            return enter > 0f;
        }
    }
}
