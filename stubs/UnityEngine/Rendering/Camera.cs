// Stand-in for UnityEngine (the Unity engine, not rebuilt): cameras; nothing is drawn, the projection maths is real.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, orthographicSize = 5f;
        public bool orthographic;
        public DepthTextureMode depthTextureMode;
        public Rect rect = new Rect(0, 0, 1, 1);
        float aspectSet = -1f;
        Matrix4x4? projectionSet;
        static Camera mainCached;

        static Camera[] found = new Camera[0];
        static int foundFrame = -1;
        // the scene's enabled cameras on active objects, looked up once a frame (again when asked to)
        static IEnumerable<Camera> Live(bool rescan = false)
        {
            if (rescan || foundFrame != Time.frameCount) { found = EngineHost.SceneObjects.SelectMany(g => g.GetComponents<Camera>()).ToArray(); foundFrame = Time.frameCount; }
            return found.Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy);
        }
        static Camera FindMain(bool rescan) => Live(rescan).Where(c => c.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault();

        public static Camera main
        {
            get
            {
                if (mainCached != null && mainCached.enabled && mainCached.gameObject.activeInHierarchy && mainCached.CompareTag("MainCamera")) return mainCached;
                return mainCached = FindMain(false) ?? FindMain(true);
            }
        }
        public static Camera[] allCameras => Live().ToArray();

        public float aspect { get => aspectSet > 0 ? aspectSet : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => aspectSet = value; }
        Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => (int)(rect.width * Screen.width);
        public int pixelHeight => (int)(rect.height * Screen.height);
        float orthographicSizeOrTan(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>
        /// A camera set to orthographic still gets a perspective matrix here unless one was
        /// assigned, whereas Unity builds an orthographic projection for it.
        /// </summary>
        public Matrix4x4 projectionMatrix { get => projectionSet ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); set => projectionSet = value; }

        /// <summary>
        /// Works from fieldOfView or orthographicSize and ignores any projectionMatrix that was
        /// assigned, whereas Unity's point conversions and frustum planes follow the camera's
        /// actual projection.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSizeOrTan(v.z), w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = orthographicSizeOrTan(l.z), w = h * aspect;
            if (Mathf.Abs(h) < 1e-6f) h = w = 1e-6f;
            return new Vector3(l.x / w * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3(r.width > 0 ? (s.x - r.x) / r.width : 0, r.height > 0 ? (s.y - r.y) / r.height : 0, s.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 d = orthographic ? transform.forward : ViewportToWorldPoint(new Vector3(v.x, v.y, 1f)) - transform.position;
            return new Ray(o, d);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }

    public static class GeometryUtility
    {
        // left, right, bottom, top, near, far; normals point into the frustum
        public static Plane[] CalculateFrustumPlanes(Camera c)
        {
            Vector3 P(float x, float y, float z) => c.ViewportToWorldPoint(new Vector3(x, y, z));
            float n = c.nearClipPlane, f = c.farClipPlane;
            Vector3 mid = P(0.5f, 0.5f, (n + f) * 0.5f);
            Plane Mk(Vector3 a, Vector3 b, Vector3 d) { Vector3 nr = Vector3.Cross(b - a, d - a).normalized; return new Plane(Vector3.Dot(nr, mid - a) < 0 ? -nr : nr, a); }
            Vector3 nbl = P(0, 0, n), ntl = P(0, 1, n), ntr = P(1, 1, n), nbr = P(1, 0, n), fbl = P(0, 0, f), ftl = P(0, 1, f), ftr = P(1, 1, f), fbr = P(1, 0, f);
            return new[] { Mk(nbl, fbl, ftl), Mk(nbr, ftr, fbr), Mk(nbl, nbr, fbr), Mk(ntl, ftl, ftr), Mk(nbl, nbr, ntr), Mk(fbl, fbr, ftr) };
        }
    }
}
