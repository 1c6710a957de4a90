/*
 * Steers a projectile toward the object tagged jas, turning a little faster over time. Once it is
 * within proximityDistance of that object, it spawns hitEffect and destroys itself. It starts
 * facing a random direction. A self-restarting coroutine raises turnSpeed by 0.5 every 0.1
 * real-time seconds until the hit.
 */
using UnityEngine;
using System.Collections;

public class techpointProjectileMover : MonoBehaviour {

	public float moveSpeed;
	public float turnSpeed;
	public float proximityDistance;
	public GameObject projectileTarget;
	public GameObject hitEffect;


	void Awake () {
		projectileTarget = GameObject.FindGameObjectWithTag ("jas");
		transform.rotation = Random.rotation;
		StartCoroutine ("IncreaseSteering");
	}
	
	// Update is called once per frame
	void Update () {
		// Slerps by turnSpeed × deltaTime each frame. As turnSpeed grows, that fraction nears 1,
		// and the projectile points almost straight at the target.
		transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (projectileTarget.transform.position - transform.position), turnSpeed * Time.deltaTime);
		transform.position += transform.forward * moveSpeed * Time.deltaTime;

		float wanker = Vector3.Distance (projectileTarget.transform.position, transform.position);

		if (proximityDistance >= wanker) { 
				Instantiate (hitEffect, transform.position, transform.rotation);
				StopCoroutine ("IncreaseSteering");
				Destroy (gameObject);
		}
	
	} 

	IEnumerator IncreaseSteering()
	{
		yield return new WaitForSecondsRealtime (0.1f);
		turnSpeed += 0.5f;
		StartCoroutine ("IncreaseSteering");
	}
}
