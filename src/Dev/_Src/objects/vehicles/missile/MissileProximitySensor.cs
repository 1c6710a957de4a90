/*
 * Shows a PROXIMITY warning on the missile HUD when something enters this trigger. Stay and exit
 * events only write to the log.
 */
using tactical.hud.missile;
using UnityEngine;

namespace tactical.objects.vehicles.missile {
	public class MissileProximitySensor : MonoBehaviour {

		private MissileHud hud;

		private void Start() {

			this.hud = GameObject.FindObjectOfType<MissileHud>();

		}

		private void Update() {

		}

		private void OnTriggerEnter(Collider other) {

			Debug.Log("MissileProximitySensor: *********************ProximitySensor Enter********************" + other.name);

			if (this.hud) {

				// Missile.UpdateAltitude also calls SetWarning every frame, either with PULL UP or
				// with a cleared message.
				this.hud.SetWarning(true, "PROXIMITY");

			}

		}

		private void OnTriggerStay(Collider other) {

			Debug.Log("MissileProximitySensor: *********************ProximitySensor Stay********************" + other.name);

		}

		private void OnTriggerExit(Collider other) {

			Debug.Log("MissileProximitySensor: *********************ProximitySensor EXIT********************" + other.name);

		}

	}

}
