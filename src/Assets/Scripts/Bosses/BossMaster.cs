/*
 * Compares two VehicleHealth values with their previous-frame values to drive the boss's
 * reactions. Damage to VH plays "hit" and switches the hit boxes off for nine seconds. Damage to
 * trueWeakspot plays "true_hit" and turns them back on at once. Zero weak-spot health starts the
 * death sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using tactical.objects.vehicles;

public class BossMaster : MonoBehaviour {
	public GameObject hitEffect;
	public GameObject finalDeath;
	private Animator animator;
	public VehicleHealth VH = new VehicleHealth();
	public VehicleHealth trueWeakspot = new VehicleHealth();
	
	// Get bosses childed objects here
	public List<BoxCollider> BossTrigger;
	/// <summary>
	/// Health values recorded last frame; any drop below them counts as a hit during this frame.
	/// </summary>
	private float tempHealth;
	private float tempHealth2;
	private float animTimer = 0.0f;
	private string currentState;
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		// Adds every box collider on the VH object to the list set in the inspector.
		BossTrigger.AddRange(VH.transform.gameObject.GetComponents<BoxCollider>());
		tempHealth = VH.health;
		tempHealth2 = trueWeakspot.health;
	}
	
	// Update is called once per frame
	void Update () {
		if(tempHealth > VH.health)
		{
			animator.Play("hit",-1,0f);
			GameObject go = Instantiate(hitEffect, transform.position, transform.rotation); 
			foreach(BoxCollider bc in BossTrigger)
			{
				bc.enabled = false;
				StartCoroutine("HitBoxCoolDown");
			}
		}

		if(tempHealth2 > trueWeakspot.health)
		{
			animator.Play("true_hit",-1,0f);
			resetHitBoxes();
			GameObject go = Instantiate(hitEffect, transform.position, transform.rotation); 
		}
		if(trueWeakspot.health == 0)
		{
			animator.Play("dead",-1,0f);
			StartCoroutine("deathEffect");
			StartCoroutine("oneLastExplosion");
			// Setting health to 1 stops the zero check from firing again next frame, so the death
			// coroutines start once.
			trueWeakspot.health = 1;
		}

		tempHealth2 = trueWeakspot.health;
		tempHealth = VH.health;
	}

	IEnumerator deathEffect()
	{
		GameObject go = Instantiate(hitEffect, transform.position, transform.rotation); 
		yield return new WaitForSeconds(0.25f);
		// Restarts itself to spawn another hit effect every quarter second until the object is
		// destroyed.
		StartCoroutine("deathEffect");
	}

	IEnumerator oneLastExplosion()
	{
		yield return new WaitForSeconds(2.75f);
		// The += first moves this object up 10 units, and the final effect spawns at that raised
		// spot.
		GameObject go3 = Instantiate(finalDeath, transform.position += new Vector3(0,10,0), transform.rotation); 
		Destroy(gameObject);
	}

	void resetHitBoxes()
	{
		foreach(BoxCollider bc in BossTrigger)
		{
			bc.enabled = true;
		}
	}

	IEnumerator HitBoxCoolDown()
	{
		yield return new WaitForSeconds(9.0f);
		resetHitBoxes();
	}
}
