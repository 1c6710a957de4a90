/*
 * LevelTile looks up a MeshRenderer on Start, searching its child renderers for one tagged with
 * MainTileGameObjectTag. LevelTileLayer is serializable per-layer data: a name, prefab list and
 * anchor set in the inspector, plus a spawn count, next prefab index and current tile that callers
 * update at runtime and Clear resets.
 */
using System.Collections.Generic;
using UnityEngine;


namespace tactical
{ 
    public class LevelTile : MonoBehaviour
    {
		private MeshRenderer mainMeshRenderer;
		
		
		string mainTileGameObjectTag=string.Empty;
		public string MainTileGameObjectTag
		{
			get { return mainTileGameObjectTag; }
			set { mainTileGameObjectTag=value; }
		}
		
		
	

        public void Start()
        {
			MeshRenderer[] renderers=GetComponentsInChildren<MeshRenderer>();
			if (renderers.Length>1)
			{
				bool rendererFound=false;
				for (int i=0;i<renderers.Length;i++)
				{
					// A renderer is compared only when both its tag and MainTileGameObjectTag are
					// non-empty. The first match ends the search; otherwise renderers[0] is the
					// fallback.
					if (renderers[i].tag!=string.Empty  && mainTileGameObjectTag!=string.Empty && renderers[i].CompareTag(mainTileGameObjectTag))
					{
						mainMeshRenderer=renderers[i];
						rendererFound=true;
						break;
					}
				}
				if (rendererFound==false)
				{
					mainMeshRenderer=renderers[0];
				}				
			}
			else
			{
				mainMeshRenderer=renderers[0];
			}
			
			mainMeshRenderer=GetComponent<MeshRenderer>();
        }

        public void Update()
        {
        }
    }
	[System.Serializable]
    public class LevelTileLayer
    {
		[SerializeField]
        private string name;

		public string Name
        {
            get { return name; }
        }

        [SerializeField]
        public List<GameObject> LayerPrefabs = new List<GameObject>();
        [SerializeField]
        private int numberOfSpawnedLevelTilesInLayer;
        [SerializeField]
        private Transform layerAnchor;

        public Transform LayerAnchor
        {
            get { return layerAnchor; }
        }

        public int NumberOfSpawnedLevelTilesInLayer
        {
            get { return numberOfSpawnedLevelTilesInLayer; }
            set { numberOfSpawnedLevelTilesInLayer = value; }
        }

        /// <summary>
        /// Not serialized, so it starts at 0 on each run; Clear also puts it back to 0.
        /// </summary>
        private int nextLevelTilePrefabIndex;
        public int NextLevelTilePrefabIndex
        {
            get { return nextLevelTilePrefabIndex; }
            set { nextLevelTilePrefabIndex = value; }
        }

        private LevelTile currentLevelTile;
        public LevelTile CurrentLevelTile
        {
            get { return currentLevelTile; }
            set { currentLevelTile = value; }
        }
        
        public void Clear()
        {
            // Clear resets runtime progress only; the name, LayerPrefabs and layerAnchor are kept.
            nextLevelTilePrefabIndex=0;
            numberOfSpawnedLevelTilesInLayer = 0;
            currentLevelTile = null;
        }
    }
}
