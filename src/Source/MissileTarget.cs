/*
 * Tracks a target's health under explosions: the closer the blast centre, the more health it
 * loses, and the target is marked dead at zero or below.
 */
using UnityEngine;

namespace tactical.objects
{
    public class MissileTarget : MonoBehaviour
    {
        [SerializeField]
        private float health = 1f;

        [SerializeField]
        private float damageScalePerDistanceUnit = 1f;

        private bool dead;
        private Rigidbody rb;

        public bool IsDead
        {
            get
            {
                return dead;
            }
        }

        public float Health
        {
            get
            {
                return health;
            }
        }

        // Use this for initialization
        private void Start()
        {
            rb = GetComponentInChildren<Rigidbody>();
            dead = false;
        }

        public void HitByExplosion(float force, Vector3 position, float radius)
        {
            Vector3 dist = position - transform.position;

            // Damage falls off linearly with distance; e.g. force 10, radius 5, scale 1 at
            // distance 2 removes 10 × 0.6 = 6, and at the radius it removes nothing.
            health -= damageScalePerDistanceUnit * force * (1.0f - (dist.magnitude / radius));

            if (health <= 0f)
            {
                dead = true;
            }
        }
    }
}
