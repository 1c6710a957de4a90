/*
 * Makes a deer that enters this trigger wait graceTime seconds before its next waypoint, then
 * resume random idle timing once it leaves.
 */
using UnityEngine;

public class DeerWPGraceTrigger : MonoBehaviour {
	 public float graceTime = 60;
	void OnTriggerEnter(Collider collider) {
		if(collider.gameObject.GetComponent<DeerBrain>()) {
            DeerBrain deerBrain = collider.gameObject.GetComponent<DeerBrain>();
            deerBrain.StopAllCoroutines();
            deerBrain.stopToGrace = true;
			// Started by name on the deer, so its own SetWaypoint replaces the chain stopped
			// above.
			deerBrain.StartCoroutine("SetWaypoint", graceTime);
			}
	}
	void OnTriggerExit(Collider collider) {
		if(collider.gameObject.GetComponent<DeerBrain>()) {
            DeerBrain deerBrain = collider.gameObject.GetComponent<DeerBrain>();
			deerBrain.stopToGrace = false;
			deerBrain.StartCoroutine("SetWaypoint", deerBrain.rndTime());
			}
	}
}
