/*
 * Flies a carrier toward a drop point, releases its child vehicle, then turns toward an exit point
 * and destroys itself there. On Start, the vehicle receives the encounter's waypoints. At the
 * drop, it starts from the index set by the spawning trigger, detaches, and gets gravity back.
 */
using UnityEngine;

public class Carrier : MonoBehaviour {
	public GameObject dropHere;
	public GameObject exitPoint;
	public int jeepStartsAtWaypointIndex = 0;
	
	public float speed = 1.0f;
	public float turnSpeed = 1.0f;	
	public float UpdateFrequency = 0.5f;
	private Vector3 startPosition;
	BossEncounterMaster bossEncounterMaster;
	public GameObject unparentThis;
	private bool droped;

	void Start () {
		bossEncounterMaster = FindObjectOfType<BossEncounterMaster>();
		unparentThis.GetComponent<tactical.objects.vehicles.Vehicle>().Waypoints = bossEncounterMaster.wayPoints;
		startPosition = transform.position;
		unparentThis.GetComponent<Rigidbody>().useGravity = false;
	}

	void Update () 
	{
		if(Vector3.Distance(transform.position, dropHere.transform.position) > 1.0f && !droped )
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dropHere.transform.position - transform.position), turnSpeed * Time.deltaTime);

			// The release happens within 10 units, before the 1-unit arrival test can end the
			// approach. Setting droped sends later frames to the exit branch.
			if(Vector3.Distance(transform.position, dropHere.transform.position) < 10)
			{
				unparentThis.GetComponent<tactical.objects.vehicles.Vehicle>().SetNewWaypoint(jeepStartsAtWaypointIndex);
				unparentThis.transform.parent = null;
				unparentThis.GetComponent<Rigidbody>().useGravity = true;
				droped = true;
			}
		}
		else
		{
			if(Vector3.Distance(transform.position, exitPoint.transform.position) < 5.0f)
			{
				Death();
			}

			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(exitPoint.transform.position - transform.position), turnSpeed * Time.deltaTime);
		}
		// The carrier always moves along its current forward axis, so the slerped rotation steers
		// it in both phases.
		transform.position += transform.forward * speed * Time.deltaTime;
	}

	private void Death()
	{
		Destroy(gameObject);
	}
}
