// Stand-in for UnityEngine (the Unity engine, not rebuilt): LayerMask and the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>
        /// Fixed names here; Unity reads layers from project settings.
        /// </summary>
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            string[] used = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Terrain", "Vehicles", "Weakspot", "Drone", "DroneWeakspot", "Player", "Enemy", "DangerObject" };
            Array.Copy(used, names, used.Length);
        }

        int m;
        public int value { get => m; set => m = value; }
        public static implicit operator int(LayerMask mask) => mask.m;
        public static implicit operator LayerMask(int v) => new LayerMask { m = v };

        public static int NameToLayer(string name) { for (int i = 0; i < 32; i++) if (!string.IsNullOrEmpty(names[i]) && names[i] == name) return i; return -1; }
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }
    }
}
