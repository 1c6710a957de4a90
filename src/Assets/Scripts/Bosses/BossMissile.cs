using UnityEngine;
using System.Collections.Generic;

public class BossMissile : MonoBehaviour {
	public GameObject OnImpactExplosion;
	public GameObject Smoke;

	public float speed = 1.0f;
	public float turnSpeed = 1.0f;	
	public float explosionDistance = 1.0f;
	private GameObject currentTarget;

	// Use this for initialization
	public List<GameObject> potentialTargets;
	void Awake () 
	{
		// Targets a random object tagged "Respawn". If none exist, the index fails.
		potentialTargets.AddRange(GameObject.FindGameObjectsWithTag("Respawn"));
		int rnd = Random.Range(0, potentialTargets.Count);
		currentTarget = potentialTargets[rnd];
	}

	// Update is called once per frame
	void Update () 
	{
		// Turns toward the target at turnSpeed while always moving along its forward axis, so a
		// low turnSpeed gives wide arcs.
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(currentTarget.transform.position - transform.position), turnSpeed * Time.deltaTime);
		transform.position += transform.forward * speed * Time.deltaTime;

		if(Vector3.Distance(transform.position, currentTarget.transform.position) < explosionDistance)
		{
			Death();
		}
	}

	void OnCollisionEnter(Collision collision) 
	{
		Death();
	}

	// handle the death of this unit
	private void Death()
	{
		// Create a explosion prefab
		GameObject go = Instantiate(OnImpactExplosion, transform.position, OnImpactExplosion.transform.rotation);
		// Parent smoke with explosion
		Smoke.transform.parent = go.transform;

		// Check if we are emitting
		ParticleSystem ps = Smoke.GetComponent<ParticleSystem>();
		ParticleSystem.EmissionModule em = ps.emission;
		em.enabled = false;
		// Destroy itself
		Destroy(gameObject);
	}
}
