/*
 * Forwards any trigger entry on this collider to a Missile's Kill. The Missile comes from the
 * inspector field, or from a parent if that field is empty.
 */
using UnityEngine;

namespace tactical.objects.vehicles.missile {
	public class MissileCollisionSensor : MonoBehaviour {

		[SerializeField]
		private Missile missile;

		private void Start() {

			if (!this.missile) {

				this.missile = this.GetComponentInParent<Missile>();

			}

		}

		private void Update() {

		}

		private void OnTriggerEnter(Collider other) {

			// With no Missile found, trigger entries are ignored.
			if (!this.missile) {

				return;
			}

			Debug.Log("MissileCollisionSensor: Collided with: " + other.name + " (tagged: " + other.tag + ")");

			this.missile.Kill();

		}

	}

}
