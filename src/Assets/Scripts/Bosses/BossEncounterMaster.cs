/*
 * Holds the encounter's live enemy count, the cap that drop-ship triggers compare against, and the
 * waypoints handed to dropped vehicles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossEncounterMaster : MonoBehaviour {
	public int numOfActiveEnemies = 0;
	public int numOfMostActiveEnemies = 1;
	public List<GameObject> listOfTriggers;
	public GameObject[] wayPoints;

	// Use this for initialization
	void Start () {
	}

	IEnumerator Setup()
	{
		yield return new WaitForSeconds(0.25f);
		// After a quarter-second wait, keeps the first numOfMostActiveEnemies triggers and
		// deactivates the rest.
		for(int i = numOfMostActiveEnemies; i < listOfTriggers.Count; i++)
		{
			listOfTriggers[i].SetActive(false);
		}

	}
	
}
