/*
 * DynamicLightmapOwner reports its renderer's lightmap index and scale-offset to the scene's
 * LightmapManager under its LightmapTag. DynamicLightmapUser holds a tag plus a settable lightmap
 * index and scale-offset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace tactical.effects
{
    public class DynamicLightmapOwner : MonoBehaviour
    {
        [SerializeField]
        LightmapTag type;

        LightmapManager lightmapManager;

        void Start()
        {
            lightmapManager = FindObjectOfType<LightmapManager>();
            Renderer rend = GetComponent<Renderer>();

            // When the scene has no LightmapManager, nothing is reported.
            if (lightmapManager !=null)
            {
                lightmapManager.SetLightmapInfo(type, rend.lightmapIndex, rend.lightmapScaleOffset);
            }
        }
    }

    public class DynamicLightmapUser : MonoBehaviour
    {
        public LightmapTag type;

        Renderer myRenderer;
        SkinnedMeshRenderer mySkinnedMeshRenderer;
        LightmapManager lightmapManager;

        public int lightMapIndex { get; set; }
        public Vector4 lightmapScaleOffset { get; set; }

        void Start()
        {
        }
    }
}
