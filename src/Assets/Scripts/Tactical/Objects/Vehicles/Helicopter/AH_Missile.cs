/*
 * Homing missile that flies to a fixed, randomly offset point near one of the targets it is given.
 * A launcher calls Setup, which picks one target at random. It stores that target's current
 * position plus a random offset of up to precisionOffset on each axis. The point is never updated
 * afterward. Update turns toward the point and moves forward, and explodes within
 * explosionDistance. The collider starts as a trigger and becomes solid after 0.1 seconds, after
 * which collisions also explode it. Death spawns the explosion, moves the smoke trail onto it,
 * stops emission and drives the missile's own health down.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tactical.objects.vehicles.helicopter
{
    public class AH_Missile : MonoBehaviour
    {
        [SerializeField]
        private float speed = 1f;
        [SerializeField]
        private float turnSpeed = 1f;
        [SerializeField]
        private float explosionDistance = 1f;
        [SerializeField]
        private float precisionOffset = 2.5f;
        [SerializeField]
        private GameObject explosion;
        [SerializeField]
        private GameObject smoke;

        [HideInInspector]
        public List<GameObject> potentialTargets;

        private VehicleHealth health;

        private GameObject currentTarget;
        /// <summary>
        /// Stays at its default if Setup received an empty list, and currentTarget then stays null,
        /// so the missile does not move.
        /// </summary>
        private Vector3 currentTargetPos = new Vector3(0, 0, 0);

        private bool hasExploded;
        /// <summary>
        /// Seconds the collider stays a trigger after spawning, counted down in Update.
        /// </summary>
        private float triggerTimer = 0.1f;

        // Use this for initialization
        void Start()
        {
            health = GetComponent<VehicleHealth>();
            GetComponent<Collider>().isTrigger = true;
        }

        public void Setup(List<GameObject> newTargets)
        {
            potentialTargets = newTargets;

            if (potentialTargets.Count == 0)
            {
                return;
            }

            int num = Random.Range(0, potentialTargets.Count);
            currentTarget = potentialTargets[num].gameObject;
            currentTargetPos = currentTarget.transform.position;
            // With a precisionOffset of 2.5, each axis of the aim point moves by a random amount
            // within ±2.5.
            currentTargetPos = new Vector3(currentTargetPos.x + Random.Range(-precisionOffset, precisionOffset), currentTargetPos.y + Random.Range(-precisionOffset, precisionOffset), currentTargetPos.z + Random.Range(-precisionOffset, precisionOffset));
        }

        // Update is called once per frame
        void Update()
        {
            triggerTimer -= Time.deltaTime;

            if (triggerTimer <= 0)
            {
                GetComponent<Collider>().isTrigger = false;
            }

            // ReferenceEquals skips Unity's overloaded null check, so a destroyed target still
            // counts as set. Steering uses only the stored point.
            if (!ReferenceEquals(currentTarget, null))
            {
                // Turns a turnSpeed * deltaTime fraction toward the point, then moves along the
                // new forward at speed.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(currentTargetPos - transform.position), turnSpeed * Time.deltaTime);
                transform.position += transform.forward * speed * Time.deltaTime;
            }

            if (Vector3.Distance(transform.position, currentTargetPos) < explosionDistance)
            {
                Death();
            }
        }

        private void OnDisable()
        {
            // Explodes on disable only if it has not already exploded and its health has dropped
            // below zero.
            if (!hasExploded && health.health < 0)
            {
                Death();
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (!hasExploded)
            {
                Death();
            }
        }

        private void Death()
        {
            GameObject newExplosion = Instantiate(explosion, transform.position, explosion.transform.rotation);
            // Reparenting the smoke to the explosion keeps the trail separate from the missile's
            // fate.
            smoke.transform.parent = newExplosion.transform;
            ParticleSystem sm = smoke.GetComponent<ParticleSystem>();
            var em = sm.emission;
            // Set before anything else can trigger, so OnCollisionEnter and OnDisable do not
            // explode the missile a second time.
            hasExploded = true;
            em.enabled = false;

            // Maximum damage drives the missile's own VehicleHealth down. It is skipped when
            // health is already zero or less, as it is when Death comes from OnDisable.
            if (health.health > 0)
            {
                health.TakeDamage(float.MaxValue, Vector3.zero);
            }
        }
    }
}
