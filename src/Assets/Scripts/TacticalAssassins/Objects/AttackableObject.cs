/*
 * Gives a scene object health that weapon hits reduce, and registers it as a live target while it
 * is enabled. IsHitBy subtracts the damage and spawns a hit or destroy effect. At zero health it
 * deregisters the object and deactivates it, and OnDisable then marks it not alive. TakeDamage
 * only lowers health.
 */
namespace tactical.objects
{
    using System;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Serialization;
    using UnityEngine.EventSystems;

    using Random = UnityEngine.Random;
    using tactical.characters;

    using misc;
    using gamemode.sniper;

    public class AttackableObject : InteractiveObject
    {
        [SerializeField]
        private float health = 5f;

        [SerializeField]
        private GameObject spawnOnHit;

        [SerializeField]
        private GameObject spawnOnDestroy;

        private TeamIdentifier teamIdComponent;

        public float Health
        {
            get
            {
                return health;
            }

            set
            {
                health = value;
            }
        }

        public TeamIdentifier TeamIdComponent
        {
            get
            {
                return teamIdComponent;
            }
        }

        private void Awake()
        {
            teamIdComponent = GetComponent<TeamIdentifier>();
        }

        /// <summary>
        /// Re-enabling registers the object again and marks it alive, so a deactivated object can
        /// be reused.
        /// </summary>
        void OnEnable()
        {
            GameHelpers.SetTargetActive(this);
            IsAlive = true;
        }

        void OnDisable()
        {
            IsAlive = false;
        }

        public override void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, Vector3 targetPos, float hitDamage)
        {
            health -= hitDamage;

            GameObject explosion = null;

            // Health of exactly zero counts as destroyed. For example, 5 health and two hits of
            // 2.5 destroys the object on the second hit.
            if (health <= 0.0f)
            {
                explosion = spawnOnDestroy;
                // The object is deactivated before the effect spawns, but the effect only needs
                // this transform's position, which is still readable.
                ObjectDestroyed();
            }
            else
            {
                explosion = spawnOnHit;
            }

            if (explosion != null)
            {
                Instantiate(explosion, this.transform.position, Quaternion.identity);
            }
        }

        private void ObjectDestroyed()
        {
            GameHelpers.SetTargetDeactive(this);
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike IsHitBy, this never deactivates the object or spawns effects, even below zero.
        /// The next IsHitBy call takes that path.
        /// </summary>
        public override void TakeDamage(float damage, Vector3 damageSource = default(Vector3))
        {
            health -= damage;
        }
    }
}
