/*
 * Owns the TCP link to the war effort score server. Connect starts an asynchronous connect, and
 * its callback starts a read loop. Each received chunk is copied off the shared receive buffer and
 * passed to ClientHandelData.HandelData through UnityThread.executeInUpdate. Outgoing messages are
 * built as a long packet id plus a string, and SendDataTo wraps them in a length prefix.
 */
using UnityEngine;
using System.Net.Sockets;

public class ClientTCP{
	
	public TcpClient playerSocket;
	private bool connecting = false;
	public bool connected = false;
	private static NetworkStream myStream;			
	public static string ServerAddress = "127.0.0.1";
	public static int ServerPort = 5555;

	/// <summary>
	/// Connect this instance.
	/// </summary>
	public void Connect()
	{
		playerSocket = new TcpClient();
		playerSocket.SendBufferSize = 4096;
		playerSocket.ReceiveBufferSize = 4096;
		playerSocket.NoDelay = false;
		asyncBuff = new byte[2 * 4096];
		// Discards any partial message left over from an earlier connection before new bytes
		// arrive.
		ClientHandelData.playerBuffer = null;

		playerSocket.BeginConnect(ServerAddress, ServerPort, ConnectCallback, playerSocket);
		// connected stays false until ConnectCallback runs on another thread, so callers that read
		// it right after Connect see false.
		connecting = true;
	}

	private void ConnectCallback(System.IAsyncResult ar)
	{
		try
		{
			playerSocket.EndConnect(ar);
			
			if(playerSocket.Connected == false)
			{
				connected = false;
				connecting = false;
			}
			else
			{
				playerSocket.NoDelay = true;
				myStream = playerSocket.GetStream();
				myStream.BeginRead(asyncBuff, 0, 2 * 4096, OnRecive, null);
				connected = true;
				connecting = false;
				Debug.Log("succsessful to connect to WarEffort Score server.");
			}
		}
		catch
		{
			connected = false;
			connecting = false;
			Debug.Log("unable to connect to WarEffort Score server.");
		}
	}
	
	private byte[] asyncBuff;
	private void OnRecive(System.IAsyncResult ar)
	{
		try
		{
			int byteArr = myStream.EndRead(ar);
			// Copied out because the next BeginRead reuses asyncBuff and could overwrite it before
			// HandelData runs.
			byte[] myBytes = new byte[byteArr];
			System.Buffer.BlockCopy(asyncBuff, 0, myBytes, 0, byteArr);
			
			// A zero-byte read means the server closed the stream.
			if(byteArr == 0) 
				{
					connected = false;
					playerSocket.Close();
					return; 
				}
			UnityThread.executeInUpdate(() => 
			{
				ClientHandelData.HandelData(myBytes);
			});
			
			myStream.BeginRead(asyncBuff, 0, 2 * 4096, OnRecive, null);
			Debug.Log("Message Recived");
		}
		
		catch
		{
			connected = false;
			playerSocket.Close();
			Debug.Log("Message Failed");
		}
	}

	/// <summary>
	/// Sends the data to Server.
	/// </summary>
	public static void SendDataTo(byte[] data)
	{
		ByteBuffer buffer = new ByteBuffer();
		// For a zero-based array the prefix equals data.Length, the same length-prefix framing
		// that HandelData expects for incoming data.
		buffer.WriteLong((data.GetUpperBound(0) - data.GetLowerBound(0)+1));
		buffer.WriteBytes(data);
			// With no writable stream, the message is dropped silently.
			if(myStream != null && myStream.CanWrite)
			{
				myStream.BeginWrite(buffer.ToArray(), 0, buffer.ToArray().Length, null, null);
			}
			buffer = null;
		}

	/// <summary>
	/// Sends the score to server.
	/// </summary>
	public void SendScoreToServer(int score)
	{
		ByteBuffer buffer = new ByteBuffer();
		buffer.WriteLong(1L);
		buffer.WriteString(score.ToString());
		SendDataTo(buffer.ToArray());
		Debug.Log("Player Sent Score to Server");
	}
	public void RequestWeekResult(int week)
	{
		ByteBuffer buffer = new ByteBuffer();
		buffer.WriteLong(3L);
		buffer.WriteString(week.ToString());
		SendDataTo(buffer.ToArray());
	}

}
