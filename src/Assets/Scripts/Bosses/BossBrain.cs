/*
 * Spawns the missile prefab at a randomly chosen launch pad after a random wait, then restarts
 * itself, so launches repeat while the object lives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossBrain : MonoBehaviour {
	public GameObject missile;
	public List<GameObject> launchPads;
	public float missileIntervalMin = 1.0f;
	public float missileIntervalMax = 1.0f;


	// Use this for initialization
	void Start () {
		StartCoroutine("LaunchMissile");
	}
	
	IEnumerator LaunchMissile(){
		// wait a random interval, then launch missile
		float rnd2 = Random.Range(missileIntervalMin, missileIntervalMax);
		yield return new WaitForSeconds(rnd2);

		// The int overload excludes the upper bound, so the index always falls inside the list.
		int rnd = Random.Range(0, launchPads.Count);
		Instantiate(missile, launchPads[rnd].transform.position, launchPads[rnd].transform.rotation);
		StartCoroutine("LaunchMissile");
	}
}
