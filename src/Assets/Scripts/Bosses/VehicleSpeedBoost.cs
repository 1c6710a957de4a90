/*
 * Adds speedBoost to the vehicle's maxVelocity every 0.1 seconds; a boost of 2 raises the limit by
 * 20 per second.
 */
using UnityEngine;
using System.Collections;
using tactical.objects.vehicles;

public class VehicleSpeedBoost : MonoBehaviour {
	public float speedBoost = 0.0f;
	Vehicle vh;

	// Use this for initialization
	void Start () {
		vh = gameObject.GetComponent<Vehicle>();
		StartCoroutine("StartBoost");
	}

	IEnumerator StartBoost()
	{
		vh.maxVelocity += speedBoost;
		yield return new WaitForSeconds(0.1f);
		StartCoroutine("StartBoost");
	}
}
