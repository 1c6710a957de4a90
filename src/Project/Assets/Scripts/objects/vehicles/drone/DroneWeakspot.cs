/*
 * Hit zone on a drone that multiplies incoming damage, forwards it to the owning DroneController2
 * and keeps its own small health pool. The first time that pool drops to the explosion threshold,
 * it pushes the parent into its crash with a diagonal direction chosen by the weakspot's corner.
 * Shot warnings and crash collisions are passed straight to the parent.
 */
using System;
using tactical.misc;
using UnityEngine;

namespace tactical.objects.vehicles.drone
{
    public class DroneWeakspot : InteractiveObject
    {

        [SerializeField]
        private eDroneWeakspotPosition weakspotPosition;
        [SerializeField]
        private float damageMultiplier = 1.5f;
        [Range(1f, 100f)]
        [SerializeField]
        protected float percentageUntilBurning = 75f;
        [Range(1f, 100f)]
        [SerializeField]
        protected float percentageUntilExplosion = 50f;

        [SerializeField]
        private GameObject smallExplosionWhenHitEffect;

        /// <summary>
        /// Ensures this weakspot starts the crash at most once, however many further hits it takes.
        /// </summary>
        protected bool myExplodeOnce = false;
        protected float myWeakspotsMaxHP = 100f;
        protected float myDronesCurrentHealth = 100f;
        protected float myDronesHPWhenBurning = 75f;
        protected float myDronesHPWhenExploding = 50f;

        protected DroneController2 myParent;
        private Vector3 explosionDirection = new Vector3();

        private ParticleSystem explosion;
        private enum eDroneWeakspotPosition
        {
            NOT_SET,
            FRONT_LEFT,
            FRONT_RIGHT,
            BACK_LEFT,
            BACK_RIGHT,
            MIDDLE,
        }

        private void Start()
        {
            // The owning drone is expected exactly three transform levels up. The pool is a
            // quarter of the vehicle's health, and the thresholds are percentages of that pool:
            // with health 200 and the default percentages, the pool is 50, burning is at 37.5 and
            // explosion is at 25.
            myParent = transform.parent.parent.parent.GetComponent<DroneController2>();
            myWeakspotsMaxHP = myParent.GetComponent<VehicleHealth>().health / 4.0f;
            myDronesCurrentHealth = myWeakspotsMaxHP;
            myDronesHPWhenBurning = myWeakspotsMaxHP * (percentageUntilBurning / 100f);
            myDronesHPWhenExploding = myWeakspotsMaxHP * (percentageUntilExplosion / 100f);
        }

        private void OnCollisionEnter(Collision col)
        {
            if (myParent.isExploding)
            {
                myParent.TakeRealDamage(float.MaxValue);
            }
        }

        public override void TakeDamage(float damage, Vector3 damageSource = new Vector3())
        {
            // The parent is damaged first, so if its own health runs out it sets a forward crash
            // direction; CalculateExplosionDirection then replaces that direction with the corner
            // diagonal.
            myParent.TakeDamage(damage * damageMultiplier, damageSource);
            myDronesCurrentHealth -= (damage * damageMultiplier);
            if (myDronesCurrentHealth <= myDronesHPWhenExploding && !myExplodeOnce)
            {
                myExplodeOnce = true;
                CalculateExplosionDirection();
            }
        }

        public override void IsShotAt(InteractiveObject interactiveObject, Vector3 dangerPosition)
        {
            myParent.IsShotAt(interactiveObject, dangerPosition);
        }

        private void Explode()
        {
            myParent.TakeRealDamage(float.MaxValue);
        }

        /// <summary>
        /// Each corner combines the parent's forward or backward axis with its left or right axis,
        /// so FRONT_RIGHT pushes 45 degrees between forward and right. For MIDDLE and NOT_SET the
        /// direction keeps its previous value, zero unless set earlier, so the drone falls with no
        /// sideways push.
        /// </summary>
        private void CalculateExplosionDirection()
        {
            switch (weakspotPosition)
            {
                case eDroneWeakspotPosition.FRONT_LEFT:
                    Vector3 tempDirection = new Vector3();
                    tempDirection = (myParent.transform.forward + -myParent.transform.right).normalized;
                    explosionDirection = tempDirection;
                    break;
                case eDroneWeakspotPosition.FRONT_RIGHT:
                    Vector3 tempDirection1 = new Vector3();
                    tempDirection1 = (myParent.transform.forward + myParent.transform.right).normalized;
                    explosionDirection = tempDirection1;
                    break;
                case eDroneWeakspotPosition.BACK_LEFT:
                    Vector3 tempDirection2 = new Vector3();
                    tempDirection2 = (-myParent.transform.forward + -myParent.transform.right).normalized;
                    explosionDirection = tempDirection2;
                    break;
                case eDroneWeakspotPosition.BACK_RIGHT:
                    Vector3 tempDirection3 = new Vector3();
                    tempDirection3 = (-myParent.transform.forward + myParent.transform.right).normalized;
                    explosionDirection = tempDirection3;
                    break;
                default:
                    break;
            }
            explosionDirection.Normalize();
            // Setting gravity and isExploding directly starts the crash without touching the
            // parent's local health; the parent's next Update switches to the exploding state.
            myParent.GetComponent<Rigidbody>().useGravity = true;
            myParent.explodingDirection = explosionDirection;
            myParent.isExploding = true;
        }
    }

}
