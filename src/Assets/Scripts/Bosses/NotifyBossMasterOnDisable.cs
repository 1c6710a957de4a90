/*
 * Counts this object as an active enemy from Start until it is disabled, feeding the drop-ship
 * spawn cap.
 */
using UnityEngine;

public class NotifyBossMasterOnDisable : MonoBehaviour {
	BossEncounterMaster bossEncounterMaster;

	// Use this for initialization
	void Start () 
	{
		bossEncounterMaster = FindObjectOfType<BossEncounterMaster>();
		bossEncounterMaster.numOfActiveEnemies++;
	}

	void OnDisable()
	{	
		bossEncounterMaster.numOfActiveEnemies--;
	}
}
