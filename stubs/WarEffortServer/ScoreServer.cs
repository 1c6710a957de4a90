// Stand-in for the game's War Effort score server (not part of the game's code): keeps the week's mission (kills so far, target,
// week id) and the kills clients report, and answers in the framing ClientTCP/ClientHandelData use: a long length, then the
// payload: a long packet id and a string (int length + UTF-8). Packets to the client: 1 connected message, 2 week info
// "killed,target,week", 3 week result "true"/"false", 4 close. From the client: 1 kills (score), 3 result of a week.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace WarEffortServer
{
	public class ScoreServer : IDisposable
	{
		readonly TcpListener listener;
		readonly List<TcpClient> clients = new List<TcpClient>();
		readonly Dictionary<int, bool> results = new Dictionary<int, bool>();
		readonly TextWriter log;
		public int Week { get; private set; }
		public int Target { get; private set; }
		public int Kills { get; private set; }
		public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
		public int ClientCount { get { lock (clients) return clients.Count; } }

		/// <summary>Listens on 127.0.0.1:PORT (0: a free port) at once.</summary>
		public ScoreServer(int port = 5555, int week = 1, int target = 1000, int kills = 0, TextWriter log = null)
		{
			Week = week; Target = target; Kills = kills; this.log = log;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			_ = AcceptLoop();
		}

		public string WeekInfo { get { lock (results) return Kills + "," + Target + "," + Week; } }

		/// <summary>Ends the week (its result: kills reached the target) and starts the next with no kills.</summary>
		public void NextWeek()
		{
			lock (results) { results[Week] = Kills >= Target; Week++; Kills = 0; }
			Log("week " + (Week - 1) + " ended; week " + WeekInfo);
			Broadcast(Frame(2, WeekInfo));
		}

		/// <summary>Sends the close packet to every client and drops them.</summary>
		public void CloseClients()
		{
			TcpClient[] all;
			lock (clients) { all = clients.ToArray(); clients.Clear(); }
			foreach (var c in all) { Send(c, Frame(4, "close")); c.Close(); }
			Log("closed " + all.Length + " client(s)");
		}

		public void Dispose()
		{
			listener.Stop();
			CloseClients();
		}

		async Task AcceptLoop()
		{
			while (true)
			{
				TcpClient c;
				try { c = await listener.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				lock (clients) clients.Add(c);
				Log("client connected; week " + WeekInfo);
				var hello = new List<byte>(Frame(1, "Connected to the War Effort score server."));
				hello.AddRange(Frame(2, WeekInfo));
				Send(c, hello.ToArray());
				_ = ReadLoop(c);
			}
		}

		async Task ReadLoop(TcpClient c)
		{
			var pending = new List<byte>();
			var chunk = new byte[4096];
			try
			{
				var stream = c.GetStream();
				int n;
				while ((n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
				{
					pending.AddRange(new ArraySegment<byte>(chunk, 0, n));
					while (pending.Count >= 8)
					{
						long length = BitConverter.ToInt64(pending.GetRange(0, 8).ToArray(), 0);
						if (length < 12 || length > 1 << 20) { pending.Clear(); break; }
						if (pending.Count < 8 + length) break;
						byte[] payload = pending.GetRange(8, (int)length).ToArray();
						pending.RemoveRange(0, 8 + (int)length);
						Handle(c, BitConverter.ToInt64(payload, 0), ReadString(payload, 8));
					}
				}
			}
			catch (Exception) { }
			lock (clients) clients.Remove(c);
			c.Close();
			Log("client left");
		}

		void Handle(TcpClient c, long id, string text)
		{
			if (id == 1 && int.TryParse(text, out int kills))
			{
				lock (results) Kills += kills;
				Log("kills reported: " + kills + "; week " + WeekInfo);
				Broadcast(Frame(2, WeekInfo));
			}
			else if (id == 3 && int.TryParse(text, out int week))
			{
				bool won;
				lock (results) won = results.TryGetValue(week, out bool r) ? r : week == Week && Kills >= Target;
				Log("result of week " + week + " asked: " + won);
				Send(c, Frame(3, won ? "true" : "false"));
			}
			else
				Log("unknown packet " + id);
		}

		static string ReadString(byte[] payload, int at)
		{
			int length = BitConverter.ToInt32(payload, at);
			return Encoding.UTF8.GetString(payload, at + 4, Math.Min(length, payload.Length - at - 4));
		}

		static byte[] Frame(long id, string text)
		{
			byte[] s = Encoding.UTF8.GetBytes(text);
			var payload = new List<byte>(BitConverter.GetBytes(id));
			payload.AddRange(BitConverter.GetBytes(s.Length));
			payload.AddRange(s);
			var frame = new List<byte>(BitConverter.GetBytes((long)payload.Count));
			frame.AddRange(payload);
			return frame.ToArray();
		}

		void Broadcast(byte[] frame)
		{
			TcpClient[] all;
			lock (clients) all = clients.ToArray();
			foreach (var c in all) Send(c, frame);
		}

		static void Send(TcpClient c, byte[] frame)
		{
			try { lock (c) c.GetStream().Write(frame, 0, frame.Length); }
			catch (Exception) { }
		}

		void Log(string line)
		{
			if (log != null) lock (log) log.WriteLine(line);
		}
	}
}
