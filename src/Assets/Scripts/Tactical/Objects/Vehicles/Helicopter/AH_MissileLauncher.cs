/*
 * Reload timer and spawner for AH_Missile. The timer counts down only while isInRange is true,
 * which outside code sets. IsReady reports when the timer has reached zero. Shoot does nothing
 * with an empty target list. Otherwise it spawns a missile at the launcher's pose, hands it the
 * target list and rolls a new random reload time. AddTime pushes the next shot back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tactical.objects.vehicles.helicopter
{
    public class AH_MissileLauncher : MonoBehaviour
    {

        [SerializeField]
        private float minReloadTimer = 1f;
        [SerializeField]
        private float maxReloadTimer = 2f;
        [SerializeField]
        private GameObject missile;
        [HideInInspector]
        public bool isInRange;

        /// <summary>
        /// Replaced in Start with a random value between minReloadTimer and maxReloadTimer.
        /// </summary>
        private float currentReloadTimer = 1;
        [HideInInspector]
        public List<GameObject> currentPotentialTargets = new List<GameObject>();

        // Use this for initialization
        void Start()
        {
            currentReloadTimer = Random.Range(minReloadTimer, maxReloadTimer);
        }

        // Update is called once per frame
        void Update()
        {
            if (isInRange)
            {
                currentReloadTimer -= Time.deltaTime;

                if (currentReloadTimer < 0)
                {
                    // Clamping at zero means AddTime counts from zero rather than from a negative
                    // overshoot.
                    currentReloadTimer = 0;
                }
            }
        }

        public void AddTime(float time)
        {
            currentReloadTimer += time;
        }

        public bool IsReady()
        {
            if (currentReloadTimer <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Shoot()
        {
            if (currentPotentialTargets.Count == 0)
            {
                return;
            }

            GameObject newMissile = Instantiate(missile, transform.position, transform.rotation);
            // The same List instance is passed, so the missile's potentialTargets refers to this
            // launcher's list.
            newMissile.GetComponent<AH_Missile>().Setup(currentPotentialTargets);
            currentReloadTimer = Random.Range(minReloadTimer, maxReloadTimer);
        }
    }
}
