/*
 * Launches grenades and smoke grenades at a target with a ballistic velocity that brings them
 * there one second later. Callers set the target, then request a shot with Fire or FireSmoke. The
 * next Update spawns the projectile, computes its launch velocity and clears the request, so
 * several requests in one frame give one shot. The newest smoke grenade is kept so callers can ask
 * whether smoke is still present.
 */
namespace tactical.objects.grenadeLauncher
{
    using System;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Serialization;
    using UnityEngine.EventSystems;
    using tactical.objects.vehicles;
    using tactical.objects.vehicles.missile;

    using Random = UnityEngine.Random;
    using tactical.characters;
    public class GrenadeLauncher : MonoBehaviour {

        [SerializeField]
        private GameObject grenade;

        [SerializeField]
        private GameObject smokeGrenade;

        private Transform target;
        bool fire;
        bool fireSmoke;

        GameObject aliveSmoke;

        /// <summary>
        /// A random roll below this value adds the miss offset. So 0.7 sends about 70% of grenades
        /// to a point up to one unit from the target and 30% straight at it.
        /// </summary>
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float accuracy = 0.7f;

        // Use this for initialization
        void Start () {	


		}

        // Update is called once per frame
        void Update()
        {
            if (fire && target != null)
            {
                GameObject fireGrenade = Instantiate(grenade, this.transform.position, Quaternion.identity);

               
                Vector3 GrenadeLaunchVector = new Vector3();

                if (UnityEngine.Random.Range(0.0f, 1.0f) >= accuracy)
                {
                    GrenadeLaunchVector = CalculateThrowTrajectory(this.transform.position, target.position, 1.0f);
                }
                else
                {
                    Vector3 accuracyOffset = new Vector3(0.0f, 0.0f, 0.0f);
                    // insideUnitSphere returns a point within a radius of one, so the aim point
                    // shifts at most one unit in any direction.
                    accuracyOffset += UnityEngine.Random.insideUnitSphere;
                  
                        
                    GrenadeLaunchVector = CalculateThrowTrajectory(this.transform.position, target.position + accuracyOffset, 1.0f);
                }

                // VelocityChange sets the velocity directly, regardless of mass, so the grenade
                // leaves on the computed arc.
                fireGrenade.GetComponent<Rigidbody>().AddForce(GrenadeLaunchVector, ForceMode.VelocityChange);

                fire = false;
            }


            if (fireSmoke && target != null)
            {
                GameObject fireSmokeGrenade = Instantiate(smokeGrenade, this.transform.position, Quaternion.identity);

                Vector3 SmokeGrenadeLaunchVector = new Vector3();

                SmokeGrenadeLaunchVector = CalculateThrowTrajectory(this.transform.position, target.position, 1.0f);
              
                fireSmokeGrenade.GetComponent<Rigidbody>().AddForce(SmokeGrenadeLaunchVector, ForceMode.VelocityChange);

                // Only the newest smoke grenade is tracked, and firing again replaces the
                // reference.
                aliveSmoke = fireSmokeGrenade;

                fireSmoke = false;
            }

        }

        public void SetTarget(Transform targetTransform)
        {
            target = targetTransform;
        }

        public void Fire()
        {
            fire = true;
        }

        public void FireSmoke()
        {
            fireSmoke = true;
        }

        public bool IsThereASmokeAlive()
        {
            // Unity's overloaded null check also treats a destroyed object as null, so this turns
            // false once the smoke grenade has been destroyed.
            if (aliveSmoke != null)
                return true;

            return false;
        }

        /// <summary>
        /// Solves for the launch velocity that reaches destinationPosition after throwTime seconds.
        /// Horizontal speed is the flat distance divided by the time. Vertical speed is the height
        /// divided by the time, plus half of g times the time to cancel the fall. For example, 10
        /// units away, 2 higher, time 1 and g 9.81 gives a forward speed of 10 and an upward speed
        /// of 2 + 4.905 = 6.905.
        /// </summary>
        Vector3 CalculateThrowTrajectory(Vector3 startPosition, Vector3 destinationPosition, float throwTime)
        {

            Vector3 startToDestination = destinationPosition - startPosition;

            Vector3 startToDestinationXZ = startToDestination;
            startToDestinationXZ.y = 0;

            float height = startToDestination.y;
            float distance = startToDestinationXZ.magnitude;

            float upwardVel = height / throwTime + 0.5f * Physics.gravity.magnitude * throwTime;
            float forwardVel = distance / throwTime;


            Vector3 vel = startToDestinationXZ.normalized;
            vel *= forwardVel;
            vel.y = upwardVel;

            return vel;
        }
    }
}
