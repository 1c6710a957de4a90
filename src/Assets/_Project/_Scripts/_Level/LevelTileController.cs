/*
 * Spawns level tiles layer by layer from each layer's prefab list, and attaches every new tile at
 * the anchor of the previous one. Tiles live under a "_levelTileParent" child, with one "_<layer
 * name>" object per layer, and both are created on demand by AddTilesManually. Each LevelTileLayer
 * holds its current tile, the next prefab index and a spawn count, which AddTile advances. Clear
 * and ClearLayer reset the layer state through LevelTileLayer.Clear and destroy the matching
 * objects.
 */
using UnityEngine;

namespace tactical
{
    public class LevelTileController : MonoBehaviour
    {
        /// <summary>
        /// When true, the prefab index wraps to 0 after the last prefab. When false, AddTile stops
        /// spawning once the list is used up.
        /// </summary>
        [SerializeField]
        private bool loopTilePrefabs;

        [SerializeField]
        private LevelTileLayer[] layers;
        public LevelTileLayer[] Layers { get { return layers; } }

        [SerializeField]
        private string levelTileMainTag = "LevelTileMain";
        [SerializeField]
        private string levelTileAnchorTag = "LevelTileAnchor";

        [SerializeField]
        private Vector3 startPosition = Vector3.zero;

        private GameObject tileParent;

        /// <summary>
        /// Used only for the gizmo line drawn from this object.
        /// </summary>
        private Color darkCyan = new Color32(0, 139, 132, 255);

        private void Awake() {
        }

        private void Start() {
        }

        public void Clear() {
            // Layer state is reset first, then the whole tile hierarchy is destroyed.
            for (int i = 0; i < layers.Length; ++i) {
                layers[i].Clear();
            }

            var find = transform.Find("_levelTileParent");
            if (find != null) {
                tileParent = find.gameObject;
            }
            if (tileParent != null) {
                // isEditor is checked first, so DestroyImmediate is also used during play mode
                // inside the editor. Only player builds use Destroy.
                if (Application.isEditor) {
                    DestroyImmediate(tileParent);
                }
                else if (Application.isPlaying) {
                    Destroy(tileParent);
                }
            }
        }

        /// <summary>
        /// Expects a valid layerIndex. The layer object is looked up by "_" plus the layer's Name.
        /// </summary>
        public void ClearLayer(int layerIndex) {
            layers[layerIndex].Clear();

            var find = transform.Find("_levelTileParent");
            if (find != null) {
                tileParent = find.gameObject;
                var layer = tileParent.transform.Find("_" + layers[layerIndex].Name);
                if (layer != null) {
                    if (Application.isEditor) {
                        DestroyImmediate(layer.gameObject);
                    }
                    else if (Application.isPlaying) {
                        Destroy(layer.gameObject);
                    }
                }
            }
        }

        public void AddTilesManually(int numberOfTiles, int layerIndex = 0) {
            // Valid indices run from 0 to Length - 1. Anything else logs an error and adds
            // nothing.
            if (layerIndex < 0 || layerIndex > layers.Length - 1) {
                Debug.LogError("LevelTileController - No layer at index " + layerIndex);
                return;
            }

            string layerName = layers[layerIndex].Name;

            var find = transform.Find("_levelTileParent");
            if (find != null) {
                tileParent = find.gameObject;
            }

            if (tileParent == null) {
                tileParent = new GameObject("_levelTileParent");
                tileParent.transform.SetParent(transform);
            }

            GameObject layerParent = null;
            string name = string.Empty;

            layerParent = null;
            name = layers[layerIndex].Name;
            
            find = tileParent.transform.Find("_" + name);
            if (find != null) {
                layerParent = find.gameObject;
            }
            if (layerParent == null) {
                // A layer with an empty name gets "_layer<index>" instead.
                if (name != string.Empty) {
                    layerParent = new GameObject("_" + name);
                }
                else {
                    layerParent = new GameObject("_layer" + layerIndex);
                }
            }
            layerParent.transform.SetParent(tileParent.transform);

            // Each call continues the chain from the layer's current tile. Once the prefabs run
            // out without looping, AddTile returns and later iterations do nothing.
            for (int i = 0; i < numberOfTiles; ++i) {
                AddTile(layerParent.transform, layerIndex);
            }
        }

        private void AddTile(Transform parent, int layerIndex = 0) {
            var layer = layers[layerIndex];

            if (layer.LayerPrefabs.Count <= 0) {
                Debug.LogWarning("LevelTileController - No prefabs in layer " + layers[layerIndex].Name);
                return;
            }
            
            // For example, with 3 prefabs and the index at 3, looping resets the index to 0, while
            // not looping spawns no tile.
            if (layer.NextLevelTilePrefabIndex >= layer.LayerPrefabs.Count && loopTilePrefabs == true) {
                layer.NextLevelTilePrefabIndex = 0;
            }
            else if (layer.NextLevelTilePrefabIndex >= layer.LayerPrefabs.Count && loopTilePrefabs == false) {
                return;
            }

            if (layer.LayerPrefabs[layer.NextLevelTilePrefabIndex] == null) {
                Debug.LogWarning("LevelTileController - No prefab at index " + layer.NextLevelTilePrefabIndex + " in layer " + layer.Name);
                return;
            }

            // Placement priority: startPosition, then the layer's anchor, then the anchor-tagged
            // child of the current tile.
            Vector3 nextTilePosition = startPosition;
            Quaternion nextTileRotation = Quaternion.identity;

            if (layer.LayerAnchor != null) {
                nextTilePosition = layer.LayerAnchor.position;
                nextTileRotation = layer.LayerAnchor.rotation;
            }

            var currentLevelTile = layer.CurrentLevelTile;
            if (currentLevelTile != null) {
                // GetComponentsInChildren includes the tile's own transform. The first match in
                // hierarchy order wins.
                Transform[] childTransforms = currentLevelTile.GetComponentsInChildren<Transform>();
                int anchorIndex = -1;
                for (int i = 0; i < childTransforms.Length; ++i) {
                    if ((childTransforms[i]).CompareTag(levelTileAnchorTag)) {
                        anchorIndex = i;
                        break;
                    }
                }
                if (anchorIndex >= 0) {
                    nextTilePosition = childTransforms[anchorIndex].position;
                    nextTileRotation = childTransforms[anchorIndex].rotation;
                }
            }

            var tileGo = Instantiate(layer.LayerPrefabs[layer.NextLevelTilePrefabIndex]);
            currentLevelTile = tileGo.AddComponent<LevelTile>();
            currentLevelTile.MainTileGameObjectTag = levelTileMainTag;
            currentLevelTile.transform.SetParent(parent);
            currentLevelTile.transform.position = nextTilePosition;
            currentLevelTile.transform.rotation = nextTileRotation;

            // Stores the new tile so the next AddTile attaches to its anchor.
            layer.CurrentLevelTile = currentLevelTile;
            layer.NextLevelTilePrefabIndex++;
            layer.NumberOfSpawnedLevelTilesInLayer++;
        }

        private void Update() {
        }

        private void FixedUpdate() {
        }

        private void OnDrawGizmosSelected() {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(startPosition - Vector3.forward * 5, startPosition + Vector3.forward * 5);
            Gizmos.DrawLine(startPosition - Vector3.right * 20, startPosition + Vector3.right * 20);

            Gizmos.color = darkCyan;
            Gizmos.DrawLine(transform.position, startPosition + Vector3.right * 20);
        }
    }
}
