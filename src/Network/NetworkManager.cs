/*
 * Keeps one persistent NetworkManager that owns a static ClientTCP. It connects at start, and
 * every 15 seconds it reconnects if the link is down and refreshes
 * WarEffortDataLoader.connectedToServer.
 */
using UnityEngine;

public class NetworkManager : MonoBehaviour {

	private static NetworkManager instance;
	private static ClientTCP clientTCP = new ClientTCP();
	private float reconnectTime = 0;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject);
		}
		// Runs even on a duplicate that is being destroyed.
		UnityThread.initUnityThread(false);
	}
	// Use this for initialization
	void Start () 
	{
		if(clientTCP.connected == false)
		{
			clientTCP.Connect();
		
			if(WarEffortDataLoader.instance != null)
			{
				// Read straight after the asynchronous Connect, so this is normally false; the
				// 15-second check in Update corrects it.
				WarEffortDataLoader.instance.connectedToServer = clientTCP.connected;
			}
		
		}
	}

	public void AddScore(int aScore)
	{
			clientTCP.SendScoreToServer(aScore);
	}

	public void GetIfWeeklyMissionWasSuccssesOrNot(int weekindex)
	{
		clientTCP.RequestWeekResult(weekindex);
	}


	/// <summary>
	/// Called by the close-connection packet handler to mark the link down, which lets Update
	/// reconnect on its next 15-second tick.
	/// </summary>
	public void Setconnections(bool connection)
	{
		clientTCP.connected = connection;
		if(WarEffortDataLoader.instance != null)
		{
			WarEffortDataLoader.instance.connectedToServer = clientTCP.connected;
		}
	}

	// Update is called once per frame
	void Update () 
	{
			reconnectTime += Time.deltaTime;
			
			if(reconnectTime >= 15) 
			{
				if(clientTCP.connected == false) 
				{
					clientTCP.Connect();
				}
				reconnectTime = 0;
				
				if(WarEffortDataLoader.instance != null)
				{
					WarEffortDataLoader.instance.connectedToServer = clientTCP.connected;
				}
			}


	}
}
