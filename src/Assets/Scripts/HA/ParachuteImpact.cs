/*
 * Handles a parachute supply drop landing. The child VehicleHealth is held at a huge value while
 * falling. The first collision spawns an impact effect, sets health to 1, freezes the root body,
 * flags self-destruct, shows the marker, frees the child body and sets the animator's touchdown
 * flag. That flag also blocks later collisions from repeating these steps. Update hides the first
 * MeshRenderer found once the touchdown animation has played through.
 */
using UnityEngine;

public class ParachuteImpact : MonoBehaviour {

	Rigidbody myRigidbody;
	Rigidbody myChildRidigBody;
	MeshRenderer myChildsMeshRender;
	public GameObject groundImpactParticle;
	public Animator parachuteAnimator;
	public GameObject markerToActivate;
	tactical.objects.vehicles.VehicleHealth vh;
	SupplyDropSelfDestruct sdsd;
	// Use this for initialization
	void Start () {
		vh = gameObject.GetComponentInChildren<tactical.objects.vehicles.VehicleHealth>();
		sdsd = gameObject.GetComponentInChildren<SupplyDropSelfDestruct>();
		vh.health = 999999;
		myRigidbody = gameObject.GetComponent<Rigidbody> ();
		// GetComponentsInChildren also returns the root's own Rigidbody, so that one is skipped;
		// only the first other body is kept, and the field stays null if there is none.
		foreach (Rigidbody rb in gameObject.GetComponentsInChildren<Rigidbody> ()) {
			if (rb != myRigidbody) {
				myChildRidigBody = rb;
				break;
			}
		}
		myChildsMeshRender = gameObject.GetComponentInChildren<MeshRenderer> ();
	}
	void Update(){
		if (parachuteAnimator.GetBool ("touchdown")) {
			// A normalizedTime above 1 means the current state on layer 0 has run past one full
			// play.
			if (parachuteAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >1){
				myChildsMeshRender.enabled = false;
			}
		}
	}
	void OnCollisionEnter(){
		if (!parachuteAnimator.GetBool ("touchdown")) {
			if (groundImpactParticle) {
				Instantiate (groundImpactParticle, gameObject.transform.position, groundImpactParticle.transform.rotation);
			}
			vh.health = 1;
			myRigidbody.isKinematic = true;

			sdsd.timeToDie = true;
			if (markerToActivate) {
				markerToActivate.SetActive (true);
			}

			if (myChildRidigBody) {
				myChildRidigBody.isKinematic = false;
			}
			parachuteAnimator.SetBool ("touchdown", true);
		}
	}

}
