/*
 * Turns the raw TCP byte stream from ClientTCP into framed messages and dispatches them by packet
 * id. Bytes pile up in the static playerBuffer, where each message is an 8-byte length followed by
 * that many body bytes. HandelData cuts out every complete body and hands it to HandelDataPackets,
 * which calls the handler that InitMessages registered for that id. Handlers rely on
 * networkManager having been set in Awake.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using tactical.gamemode;


public class ClientHandelData : MonoBehaviour {
		
	#region declaration of the members

	/// <summary>
	/// Shared across calls and reset to null by ClientTCP.Connect, so the bytes of an unfinished
	/// message carry over to the next call on the same connection.
	/// </summary>
	public static ByteBuffer playerBuffer;
	private delegate void Packet_(byte[] data);
	private static Dictionary<long, Packet_> packets = new Dictionary<long, Packet_>();
	private static NetworkManager networkManager;
	private static long pLenght;
	#endregion

	#region MonoBehavoir Functons

	void Awake()
	{
		networkManager = GetComponent<NetworkManager>();
			
		InitMessages();
	}

	public void Start()
	{
	}

	#endregion

	#region Clinet netwrok Messages

	/// <summary>
	/// Initialize all the messages what send and recived by the client
	/// </summary>
	public static void InitMessages()
	{
		Debug.Log("Initalizing network messages...");	
			// Registers handlers only while the table is empty, so a second Awake does not hit
			// Dictionary.Add's duplicate-key exception.
			if(packets.Count <= 0)
			{
				packets.Add(1L, Packet_Connected);
				packets.Add(2L, Packet_GetWeekInfor);
				packets.Add(3L, Packet_WeekResult);
				packets.Add(4L, Packet_CloseConnected);
			}	
	}


	#endregion

	#region Server Handel functions
	/// <summary>
	/// Handels the inconmein network Data
	/// </summary>
	/// <param name="data">the incomming data.</param>
	public static void HandelData(byte[] data)
	{
		byte[] buffer = (byte[])data.Clone();
		
		if(playerBuffer == null) { playerBuffer = new ByteBuffer(); }
		playerBuffer.WriteBytes(buffer);
		if(playerBuffer.Count() == 0) 
		{
			playerBuffer.Clear();
			return;
		}
		// A length of zero or less is treated as corrupt, and the whole buffer is dropped.
		if(playerBuffer.Length()>= 8)
		{
			pLenght = playerBuffer.ReadLong(false);
			if(pLenght <= 0)
			{
				playerBuffer.Clear();
				return;
			}
		}

		if(playerBuffer.Length()>= 8)
		{
			pLenght = playerBuffer.ReadLong(false);
			if(pLenght <= 0)
			{
				playerBuffer.Clear();
				return;
			}
		}
		
		// Loops while a full message is buffered. With pLenght 20, a 28-byte buffer holds the
		// prefix plus the body and is processed, while a 27-byte buffer waits for the next call.
		while(pLenght > 0 & pLenght <= playerBuffer.Length() - 8)
		{ 
			if(pLenght <= playerBuffer.Length() - 8)
			{
				playerBuffer.ReadLong(true); 
				data = playerBuffer.ReadBytes((int)pLenght);
				HandelDataPackets(data);
			}
			pLenght = 0;
			if(playerBuffer.Length() >= 8)
			{
				pLenght = playerBuffer.ReadLong(false); 
				if(pLenght < 0)
				{
					playerBuffer.Clear();
					return;
				}
			}
		}
		if(playerBuffer.Length() == 0) { playerBuffer.Clear(); }
	}

	/// <summary>
	/// Decode Handeling for the network data
	/// </summary>
	/// <param name="data">the incomming data.</param>
	public static void HandelDataPackets(byte[] data)
	{
		long packetIdnetifier;
		ByteBuffer buffer = new ByteBuffer();
		buffer.WriteBytes(data);
		// The id is the body's first long. The handler still receives the whole body with the id
		// included, so each handler reads past the id again.
		packetIdnetifier = buffer.ReadLong();
		buffer = null;
		
		// Id zero and ids with no registered handler are dropped without notice.
		if(packetIdnetifier == 0) return;
		Packet_ packet;

		if(packets.TryGetValue(packetIdnetifier, out packet))
			packet.Invoke(data);
	}

	/// <summary>
	/// Packets the connect close.
	/// </summary>
	/// <param name="data">the inocming data.</param>
	private static void Packet_CloseConnected(byte[] data)
	{
		networkManager.Setconnections(false);
	}
	/// <summary>
	/// Packets the connect.
	/// </summary>
	/// <param name="data">the inocming data.</param>
	private static void Packet_Connected(byte[] data)
	{
		long packetId;
		ByteBuffer buffer = new ByteBuffer();
		buffer.WriteBytes(data);
		packetId = buffer.ReadLong();
		string msg = buffer.ReadString();
		
		Debug.Log(msg);
	}

	/// <summary>
	/// Packets the get week infor.
	/// </summary>
	/// <param name="data">the inocming data.</param>
	private static void Packet_GetWeekInfor(byte[] data)
	{
		long packetId;
		ByteBuffer buffer = new ByteBuffer();
		buffer.WriteBytes(data);
		packetId = buffer.ReadLong();
		string msg = buffer.ReadString();

		// Expects a comma-separated body such as "120,500,7": the number killed so far, the target
		// and the week id. Fewer than three fields makes the indexing throw, and a field that
		// fails to parse becomes 0.
		WarEffortDataLoader.instance.values = msg.Split(',');
		int.TryParse(WarEffortDataLoader.instance.values[0], out WarEffortDataLoader.instance.CurrentKilled);
		int.TryParse(WarEffortDataLoader.instance.values[1], out WarEffortDataLoader.instance.TargetKilled);
		int.TryParse(WarEffortDataLoader.instance.values[2], out WarEffortDataLoader.instance.weekID);

		// This comparison runs before WarEffortWeekCurrent is overwritten below. When the server's
		// week differs and a week was played (not -1), it asks the server how that played week
		// ended.
		if (WarEffortDataLoader.instance.weekID != GamePlayerStats.WarEffortWeekCurrent && GamePlayerStats.WarEffortWeekPlayed != -1) 
		{
			networkManager.GetIfWeeklyMissionWasSuccssesOrNot(GamePlayerStats.WarEffortWeekPlayed);
		}

		// The flavour text is used as a format string, with the three fields filling {0}, {1} and
		// {2}.
		string tempString = string.Format(WarEffortDataLoader.instance.WarEffortMissionFlavorText, WarEffortDataLoader.instance.values);
			WarEffortDataLoader.instance.SetMissionText(tempString);

			GamePlayerStats.WarEffortWeekCurrent = WarEffortDataLoader.instance.weekID;

			Debug.Log(msg );
		}

	/// <summary>
	/// Packets the week result.
	/// </summary>
	/// <param name="data">the inocming data.</param>
	private static void Packet_WeekResult(byte[] data)
	{
		long packetId;
		ByteBuffer buffer = new ByteBuffer();
		buffer.WriteBytes(data);
		packetId = buffer.ReadLong();
		string msg = buffer.ReadString();

		// Results that arrive while neither menu is active are discarded.
		if (MenuManager.Instance.StartMenuActive || MenuManager.Instance.WarEffortMenuActive)
		{
			// Only the exact string "true" counts as won; anything else shows the lose popup.
			if (msg == "true")
			{
				Debug.Log("The player should get Reward for beating the missin at weeek : " + GamePlayerStats.WarEffortWeekPlayed);
				MenuManager.Instance.ShowPopUpMenu(PopUpMenu.WEEKLY_MISSION_WON);
					
			}
			else
			{
				Debug.Log("The player did not Make the goal, no reward this week : " + GamePlayerStats.WarEffortWeekPlayed);
				MenuManager.Instance.ShowPopUpMenu(PopUpMenu.WEEKLY_MISSION_LOSE);
					
			}
			


			Debug.Log(msg );
		}

	}

	#endregion
}
