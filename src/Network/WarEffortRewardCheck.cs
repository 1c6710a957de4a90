using UnityEngine;
using tactical.gamemode;

public class WarEffortRewardCheck : MonoBehaviour 
{
	private float elaspedTime;
	
	// Use this for initialization
	void Start () 
	{		
	}	
	// Update is called once per frame
	void Update () 
	{
	}

}
