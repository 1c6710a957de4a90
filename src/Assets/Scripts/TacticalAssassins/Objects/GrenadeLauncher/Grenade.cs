/*
 * Destroys a grenade a random time after its first collision. Start picks a fuse between the min
 * and max timers, a collision starts the count, and Update deals maximal damage to the same
 * object's VehicleHealth when the fuse runs out, scheduling the object's removal four seconds
 * later.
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
	
    public class Grenade : MonoBehaviour {

		[SerializeField]
		private float minExplosionTimer = 0.1f;
		[SerializeField]
		private float maxExplosionTimer = 1.0f;

		private float myExplosionTimer = 0.0f;
		private float currentTimer = 0.0f;
		private VehicleHealth health;
		bool countDown;

		// Use this for initialization
		void Start () {

			health = this.GetComponent<tactical.objects.vehicles.VehicleHealth>();

			// The float overload of Random.Range includes both ends, so by default the fuse lies
			// between 0.1 and 1 second.
			currentTimer = UnityEngine.Random.Range (minExplosionTimer, maxExplosionTimer);

		}

		void OnCollisionEnter(Collision col)
		{

			countDown = true;
		}

		// Update is called once per frame
		void Update () {
		
			if (countDown) {
				myExplosionTimer += Time.deltaTime;

				// This stays true on every later frame, so the damage and Destroy calls repeat
				// until the object is gone.
				if (myExplosionTimer > currentTimer) {
					health.TakeDamage (float.MaxValue);
					GameObject.Destroy (this.gameObject, 4.0f);
				}
			}
		}
	}
}
