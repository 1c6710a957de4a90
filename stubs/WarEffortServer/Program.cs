// Stand-in for the game's War Effort score server: the console program around ScoreServer.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace WarEffortServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 5555, week = ISOWeek.GetWeekOfYear(DateTime.Today), target = 1000, kills = 0;
			try
			{
				for (int i = 0; i < args.Length; i++)
					switch (args[i])
					{
						case "--port": port = int.Parse(args[++i]); break;
						case "--week": week = int.Parse(args[++i]); break;
						case "--target": target = int.Parse(args[++i]); break;
						case "--kills": kills = int.Parse(args[++i]); break;
						default: throw new FormatException(args[i]);
					}
			}
			catch (Exception)
			{
				Console.Error.WriteLine("usage: WarEffortServer [--port 5555] [--week N] [--target KILLS] [--kills KILLS]");
				return 2;
			}
			var stop = new ManualResetEventSlim();
			// Ctrl+C or a kill ends it cleanly: the clients get the close packet
			using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
			using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
			using var server = new ScoreServer(port, week, target, kills, Console.Out);
			Console.WriteLine("War Effort server on 127.0.0.1:" + server.Port + ", week " + server.WeekInfo + " (killed,target,week)");
			Console.WriteLine("commands: status, next (end the week), close (send the close packet), quit");
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					switch (line.Trim())
					{
						case "status": Console.WriteLine("week " + server.WeekInfo + ", clients " + server.ClientCount); break;
						case "next": server.NextWeek(); break;
						case "close": server.CloseClients(); break;
						case "quit": stop.Set(); return;
						case "": break;
						default: Console.WriteLine("unknown command: " + line); break;
					}
			}) { IsBackground = true }.Start();
			stop.Wait();
			return 0;
		}
	}
}
