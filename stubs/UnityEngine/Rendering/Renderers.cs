// Stand-in for UnityEngine (the Unity engine, not rebuilt): renderers; they keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);
        int instancedBy;
        // like Unity, the first use of .material gives this renderer its own copy of the shared material
        public Material material
        {
            get { if (instancedBy != GetInstanceID() || sharedMaterial == null) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); instancedBy = GetInstanceID(); } return sharedMaterial; }
            set { sharedMaterial = value; instancedBy = 0; }
        }
        public Material[] materials { get => sharedMaterials.Length > 0 ? sharedMaterials : new[] { material }; set { sharedMaterials = value; if (value.Length > 0) sharedMaterial = value[0]; } }
        /// <summary>
        /// The bounds here are the transform's position and lossy scale, not the mesh's world
        /// bounds that Unity gives.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (var c in Camera.allCameras)
                {
                    Vector3 v = c.WorldToViewportPoint(bounds.center);
                    // Visible here only when the bounds' center lies in some camera's viewport and
                    // clip range; Unity tests the whole bounds against each camera.
                    if (v.z > c.nearClipPlane && v.z < c.farClipPlane && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1) return true;
                }
                return false;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero };
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get => points.Count; set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); } }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }
}
