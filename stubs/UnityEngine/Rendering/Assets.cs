// Stand-in for UnityEngine (the Unity engine, not rebuilt): art assets (materials, textures, sprites, meshes, fonts) as plain value holders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source) { name = source.name; colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object { }

    public class Font : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// mergeSubMeshes is ignored and only positions and triangles are combined; Unity also
        /// carries normals, UVs and submeshes.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            var v = new List<Vector3>(); var t = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int b = v.Count;
                foreach (var p in ci.mesh.vertices) v.Add(ci.transform.MultiplyPoint3x4(p));
                foreach (var i in ci.mesh.triangles) t.Add(b + i);
            }
            vertices = v.ToArray(); triangles = t.ToArray();
        }
    }
    public struct CombineInstance { public Mesh mesh; public Matrix4x4 transform; }
}
