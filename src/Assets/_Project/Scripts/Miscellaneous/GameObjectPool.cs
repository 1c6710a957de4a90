/*
 * Keeps a set of pre-made, disabled copies of one template and hands them out and takes them back.
 * Init or RandomInit fills objectPool and creates objectsInUse. GetPooledObj moves the front entry
 * to objectsInUse and activates it, and ReturnPooledObj moves it back and disables it. Copies
 * carrying DestroyParticleScript or KillMe get a reference to this pool, and idle copies are
 * hidden from the hierarchy. Neither lookup works until an init method has run, and all spawning
 * uses Camera.main, which needs a camera tagged MainCamera.
 */
using System.Collections.Generic;
using tactical.utility;
using UnityEngine;

namespace tactical.misc
{
    [System.Serializable]
    public class GameObjectPool : MonoBehaviour
    {
        public List<GameObject> objectPool;
        public List<GameObject> objectsInUse;

        [HideInInspector] public bool debugInfo; // used by a custom editor class for debugging
        [SerializeField] public GameObject objectPooled;

        public void Init(GameObject copy, int size)
        {
            // The template is kept so GetPooledObj can rebuild destroyed entries; it is
            // deactivated at the end of Init.
            objectPooled = copy;

            objectPool = new List<GameObject>();
            objectsInUse = new List<GameObject>();

            for (int i = 0; i < size; i++)
            {
                // Each copy appears at the main camera's position multiplied by 200 and stays
                // disabled until it is handed out.
                var obj = Instantiate(copy, Camera.main.transform.position * 200,Quaternion.identity);
                obj.hideFlags = HideFlags.HideInHierarchy;

                DestroyParticleScript destroyScript = obj.GetComponent<DestroyParticleScript>();
                if (destroyScript != null)
                {
                    destroyScript.particlePool = this;
                }

                KillMe killScript = obj.GetComponent<KillMe>();
                if (killScript != null)
                {
                    killScript.myPool = this;
                }
                
                obj.SetActive(false);
                objectPool.Add(obj);
            }

            objectPooled.SetActive(false);
        }

        public void RandomInit(string name, int minValue, int maxValue, int size)
        {
            objectPool = new List<GameObject>();
            objectsInUse = new List<GameObject>();

            // Integer Random.Range excludes the maximum, so min 1 and max 4 loads names ending in
            // 1, 2 or 3. Each copy picks its own suffix, and the template is one more random pick.
            string enemyPrefab = name + Random.Range(minValue, maxValue).ToString();
            objectPooled = (GameObject) Instantiate(Resources.Load(enemyPrefab), Camera.main.transform.position * 200,Quaternion.identity);

            for (int i = 0; i < size; i++)
            {
                enemyPrefab = name + Random.Range(minValue, maxValue).ToString();
                var obj = (GameObject) Instantiate(Resources.Load(enemyPrefab), Camera.main.transform.position * 200,Quaternion.identity);
                obj.hideFlags = HideFlags.HideInHierarchy;

                DestroyParticleScript destroyScript = obj.GetComponent<DestroyParticleScript>();
                if (destroyScript)
                {
                    destroyScript.particlePool = this;
                }

                KillMe killScript = obj.GetComponent<KillMe>();
                if (killScript)
                {
                    killScript.myPool = this;
                }
                
                obj.SetActive(false);
                objectPool.Add(obj);
            }

            objectPooled.SetActive(false);
        }
        
        public GameObject GetPooledObj()
        {
            if (objectPool == null)
            {
                Debug.Log("Objectpool in: " + gameObject.name + " hasn't been Initiated yet.");
                return null;
            }

            if (objectPool.Count == 0)
            {
                Debug.Log("Objectpool [" + gameObject.name + "] is empty, return pooled object faster or make the pool bigger");
                return null;
            }

            // A pooled copy destroyed elsewhere compares equal to null in Unity, so the slot is
            // refilled from the template before it is handed out.
            if (objectPool[0] == null)
            {
                objectPool[0] = Instantiate(objectPooled, Camera.main.transform.position * 200,Quaternion.identity);
                objectPool[0].hideFlags = HideFlags.HideInHierarchy;

                DestroyParticleScript destroyScript = objectPool[0].GetComponent<DestroyParticleScript>();
                if (destroyScript)
                {
                    destroyScript.particlePool = this;
                }

                KillMe killScript = objectPool[0].GetComponent<KillMe>();
                if (killScript)
                {
                    killScript.myPool = this;
                }
                
                objectPool[0].SetActive(false);
            }

            var obj = objectPool[0];
            obj.hideFlags = HideFlags.None;
            // objectPool[0] is the first match, so Remove takes the entry off the front.
            objectPool.Remove(obj);
            objectsInUse.Add(obj);

            obj.SetActive(true);
            return obj;
        }

        /// <summary>
        /// Checks run in order: pool not initialized, object destroyed, object already returned,
        /// object not taken from this pool. Each check only logs and leaves both lists unchanged.
        /// </summary>
        public void ReturnPooledObj(GameObject obj)
        {
            // If pool hasn't been initialized
            if (objectPool == null)
            {
                Debug.Log("Objectpool in: " + gameObject.name + " hasn't been Initiated yet.");
                return;
            }

            if (obj == null)
            {
                Debug.Log("Object has been deleted and is still trying to return to its pool.");
                return;
            }

            // If object is already added to pool
            if (objectPool.Contains(obj))
            {
                Debug.Log(obj.name + ", Has already been returned to pool!");
                return;
            }

            // If this object hasn't been added to a pool before
            if (objectsInUse.Contains(obj) == false)
            {
                Debug.Log(obj.name + ", Is returned to wrong pool!");
                return;
            }

            obj.hideFlags = HideFlags.HideInHierarchy;
            obj.SetActive(false);

            objectPool.Add(obj);
            objectsInUse.Remove(obj);
        }

        void Update()
        {
            if (debugInfo) // Susceptible to null
            {
                // Logs every frame while the inspector flag is on.
                Debug.Log(transform.name + " " + objectsInUse.Count.ToString() + " in use");
            }
        }
    }
}
