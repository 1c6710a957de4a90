/*
 * Holds objective settings for a map and evaluates them every frame through CheckWonMap; Update
 * and OnTriggerEnter take no action of their own.
 */
using UnityEngine;

public class MapObjective : MonoBehaviour {
	[SerializeField] private bool reachPosition = false;
	[SerializeField] private GameObject[] killThis;
	[SerializeField] private GameObject[] iMustLive;
	[SerializeField] private int killThisMany;

	private bool reachedGoal = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(CheckWonMap())
		{
		}

		
	}


	void OnTriggerEnter(Collider coll)
	{
		if( reachPosition )
		{
			
		}
	}


	/// <summary>
	/// Starts as true, and turns false when killThis or iMustLive has any element, or when
	/// reachPosition is set and reachedGoal is false.
	/// </summary>
	bool CheckWonMap()
	{
		bool wonMap = true;

		for(int i = 0; i < killThis.Length; ++i)
		{
		   wonMap = false;
		}

		for(int i = 0; i < iMustLive.Length; ++i)
		{
			wonMap = false;
		}
			
		if( reachPosition )
		{
			if( reachedGoal == false )
			{
				wonMap = false;
			}
		}

		return wonMap;
	}

}
