/*
 * Turns a thrown smoke grenade into a smoke cloud. A random fuse starts on collision. When it runs
 * out, the grenade stops, hides itself and releases a detached smoke emitter at its position.
 * After smokeLifeTime the emitter stops and both objects are destroyed. If the VehicleHealth on
 * the same object drops to zero, the smoke stops and the grenade is hidden at once.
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

    using Random = UnityEngine.Random;
    using tactical.characters;

    public class SmokeGrenade : MonoBehaviour {

		[SerializeField]
		private float minExplosionTimer = 0.1f;
		[SerializeField]
		private float maxExplosionTimer = 1.0f;
		[SerializeField]
		private float smokeLifeTime = 4.0f;

		private float myExplosionTimer = 0.0f;
		private float currentTimer = 0.0f;
		private float currentSmokeTimer = 0.0f;
		private VehicleHealth health;
		bool countDown;
		bool countSmokeDown;

        // Effects
        [SerializeField]
        GameObject smokeEffect;
        ParticleSystem smokeEmitter;

        // Use this for initialization
        void Start () {

			health = this.GetComponent<tactical.objects.vehicles.VehicleHealth>();

			currentTimer = UnityEngine.Random.Range (minExplosionTimer, maxExplosionTimer);

            if (smokeEffect != null)
            {
                // The prefab reference is replaced by its spawned instance. The emitter stays
                // stopped until the fuse fires.
                smokeEffect = GameObject.Instantiate(smokeEffect, new Vector3(0f, 0f, 0f), Quaternion.identity);
                smokeEffect.transform.parent = this.transform;
                smokeEffect.transform.localPosition = this.transform.position;
                smokeEmitter = smokeEffect.GetComponent<ParticleSystem>();
                smokeEmitter.Stop();
            }

        }

		void OnCollisionEnter(Collision col)
		{
			// Once the smoke has started, further collisions no longer restart the fuse.
			if (!countSmokeDown) 
			{
				countDown = true;
			}


		}

		// Update is called once per frame
		void Update () {

            if (countDown) {
				myExplosionTimer += Time.deltaTime;

				if (myExplosionTimer > currentTimer) {

					// Resetting the orientation, freezing rotation and zeroing velocity leaves the
					// grenade still under the smoke.
					this.transform.rotation = Quaternion.Euler(Vector3.up);

					Rigidbody selfRigidBody = this.GetComponent<Rigidbody>();
					selfRigidBody.freezeRotation = true; 
					selfRigidBody.velocity = Vector3.zero;

                    smokeEmitter.transform.position = this.transform.position;
					// Unparenting lets the smoke outlive the grenade. The grenade is destroyed two
					// seconds after the lifetime ends, while the emitter gets ten seconds.
					smokeEmitter.transform.parent = null;
					smokeEmitter.Play();

					this.GetComponent<MeshRenderer>().enabled = false;
					this.GetComponent<TrailRenderer>().enabled = false;
					// The collider sits on this object, so this scales the whole grenade to zero.
					this.GetComponent<Collider>().transform.localScale = new Vector3(0, 0, 0);
					countDown = false;
					countSmokeDown = true;
					
				}
			}

			if (countSmokeDown)
			{
				currentSmokeTimer += Time.deltaTime;

				// The >= test stays true on every later frame, so Stop and Destroy are called
				// again each frame until removal.
				if(currentSmokeTimer >= smokeLifeTime)
				{
					smokeEmitter.Stop();
					GameObject.Destroy(this.gameObject,2.0f);
					GameObject.Destroy(smokeEmitter.gameObject, 10.0f);
				}
				
			}

            if (health.health <= 0)
            {
                smokeEmitter.Stop();
                this.GetComponent<MeshRenderer>().enabled = false;
                this.GetComponent<Collider>().transform.localScale = new Vector3(0, 0, 0);
            }
		}
	}
}
