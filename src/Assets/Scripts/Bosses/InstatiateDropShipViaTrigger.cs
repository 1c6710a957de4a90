/*
 * When an object with the chosen tag enters this trigger and the encounter is under its enemy cap,
 * spawns a carrier. It then hands the carrier its drop point, exit point and starting waypoint.
 */
using System.Collections;
using UnityEngine;

public class InstatiateDropShipViaTrigger : MonoBehaviour {
	public GameObject carrierObject;
	public GameObject deployPoint;
	public GameObject dropPoint;
	public GameObject exitpoint;
	public int jeepStartAtWaypoint = 0;
	public string tagThatActivates = string.Empty;
	private bool active = true;

	Carrier carrier = new Carrier();
	BossEncounterMaster bossEncounterMaster;

	void OnTriggerEnter(Collider collider)
	{
		bossEncounterMaster = FindObjectOfType<BossEncounterMaster>();
		if(collider.gameObject.CompareTag(tagThatActivates) && bossEncounterMaster.numOfActiveEnemies < bossEncounterMaster.numOfMostActiveEnemies && active)
		{
			GameObject go = Instantiate(carrierObject, deployPoint.transform.position, deployPoint.transform.rotation);
			carrier = go.GetComponent<Carrier>();
			carrier.dropHere = dropPoint; // drop jeep here
			carrier.exitPoint = exitpoint;
			carrier.jeepStartsAtWaypointIndex = jeepStartAtWaypoint;
			active = false;

			// Blocks further spawns from this trigger for five seconds, even if the cap would
			// allow more.
			StartCoroutine("Cooldown");
		}
	}

	IEnumerator Cooldown()
	{
		yield return new WaitForSeconds(5.0f);
		active = true;
	}
}
