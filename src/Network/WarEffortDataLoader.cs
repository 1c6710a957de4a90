/*
 * Holds the war effort numbers that ClientHandelData fills in from the server, and shows the
 * formatted mission text in a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;


public class WarEffortDataLoader : MonoBehaviour {

	/// <summary>
	/// Set in Awake with no duplicate check, so the last instance to awake wins.
	/// </summary>
	public static WarEffortDataLoader instance;
	public bool connectedToServer;


	#region MemberVariables
	string DataString;
	string SLQServerURL = "http://warscore.example/SniperExtinction/PhpFiles/GetWarEffortScore.php";

	public string WarEffortMissionFlavorText;

	public Text WarEffortMissionText;	
	public int CurrentKilled = 0;
	public int TargetKilled = 0;
	public int weekID = -1;

	[SerializeField]
	private float UpdateTimer = 10;

	 float elapsedTime = 0;

	/// <summary>
	/// Replaced by the split server message, so its length is whatever the server sent.
	/// </summary>
	public string[] values = new string[3];
	#endregion


	#region MonoBehaviuoir Functions

	void Awake()
	{
		instance = this;
	}

	public void SetMissionText(string text)
	{
		WarEffortMissionText.text = text;
	}

	/// <summary>
	/// MonoBehaviuoir Start function
	/// </summary>
	void Start () {
		
	}
	
	/// <summary>
	/// MonoBehaviuoir Update function
	/// </summary>
	void Update () {
	}

	#endregion
}
