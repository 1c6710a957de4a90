/*
 * Drives the MainMenu's War Effort client against a local ScoreServer or a raw TcpListener, both
 * on the loopback port picked in the constructor. Each test loads a scene, then uses Until to pump
 * frames until client state such as mission text, week number or the connection flag matches.
 * GamePlayerStats keeps its values in private statics, so the listed stats and the daily values
 * are captured at construction and written back in Dispose. The static client and its queued
 * callbacks are reset both before and after each test, so no socket or callback carries over
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GooglePlayGames;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.menu;
using Tactical.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using WarEffortServer;
using Xunit;

namespace Tactical.Tests
{
	// War Effort: the MainMenu's client of the score server (a ScoreServer started here on a free port of 127.0.0.1), the menu,
	// regions and leaderboards.
	public class WarEffortTests : GameTest
	{
		/// <summary>
		/// Set only by StartServer; tests that build their own listener or run offline leave it
		/// null, hence the null-conditional in Dispose.
		/// </summary>
		ScoreServer server;
		readonly List<string> log = new List<string>();
		static readonly string[] Stats = { "warEffortWeekPlayed", "warEffortWeekCurrent", "energyCurrency", "skipTutorial", "playerScore" };
		/// <summary>
		/// Field initializers run before the constructor body, so these are the values from before
		/// any test changed them; Dispose restores them by index, in Stats order.
		/// </summary>
		readonly object[] saved = Stats.Select(Stat).ToArray();
		/// <summary>
		/// ToArray takes a copy, so later changes to the list don't alter what Dispose puts back.
		/// </summary>
		readonly int[] dailyValues = GamePlayerStats.DailyValueList.ToArray();

		public WarEffortTests()
		{
			ResetClient();
			ClientTCP.ServerPort = FreePort();
			Application.logMessageReceived += OnLog;
		}

		void OnLog(string message, string trace, LogType type) { lock (log) log.Add(message); }

		bool Logged(string text) { lock (log) return log.Contains(text); }

		public override void Dispose()
		{
			// Unsubscribing first keeps log messages raised during teardown out of the list.
			Application.logMessageReceived -= OnLog;
			server?.Dispose();
			ResetClient();
			for (int i = 0; i < Stats.Length; i++)
				Stat(Stats[i], saved[i]);
			GamePlayerStats.DailyValueList.Clear();
			GamePlayerStats.DailyValueList.AddRange(dailyValues);
			base.Dispose();
		}

		/// <summary>
		/// These stats are private static fields, reachable only through reflection by their exact
		/// field names.
		/// </summary>
		static FieldInfo StatField(string name) => typeof(GamePlayerStats).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
		static object Stat(string name) => StatField(name).GetValue(null);
		static void Stat(string name, object value) => StatField(name).SetValue(null, value);

		static int FreePort()
		{
			// Port 0 lets the OS pick an unused port; the listener is stopped at once so the tests
			// can bind that port themselves.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		// the game keeps its connection in a static ClientTCP and queued packets in UnityThread: start each test without them
		static void ResetClient()
		{
			var field = typeof(NetworkManager).GetField("clientTCP", BindingFlags.NonPublic | BindingFlags.Static);
			((ClientTCP)field.GetValue(null)).playerSocket?.Close();
			field.SetValue(null, new ClientTCP());
			var queue = (List<Action>)typeof(UnityThread).GetField("actionQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// Cleared under a lock on the list itself, so callbacks queued for the previous test's
			// connection never run in this one.
			lock (queue) queue.Clear();
		}

		ScoreServer StartServer(int week, int target, int kills = 0) =>
			server = new ScoreServer(ClientTCP.ServerPort, week, target, kills);

		// runs frames (sockets answer on other threads) until the condition holds
		static bool Until(Func<bool> condition, int frames = 150)
		{
			// Each round sleeps 2 ms and runs one frame; the final check after the loop is
			// returned, so a timeout yields false for Assert.True to report.
			for (int i = 0; i < frames && !condition(); i++)
			{
				Thread.Sleep(2);
				Frames(1);
			}
			return condition();
		}

		static string MissionText => WarEffortDataLoader.instance.WarEffortMissionText.text;

		/// <summary>
		/// The result pop-ups are private Menu fields of MenuManager, looked up by the field name a
		/// test passes in.
		/// </summary>
		static Menu PopUp(string field) => (Menu)typeof(MenuManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MenuManager.Instance);

		[Fact]
		public void ConnectsAtStartAndReconnectsAfterTheServerClosed()
		{
			// Setting the played week to -1 keeps the week result pop-up from being requested.
			GamePlayerStats.WarEffortWeekPlayed = -1;
			StartServer(week: 7, target: 100, kills: 40);
			Load(Scenes.MainMenu);

			// The mission text reads kills, then target, then week, all taken from the server's
			// reply.
			Assert.True(Until(() => MissionText == "40 of 100 enemies killed this week (week 7). Join the War Effort!"));
			Assert.Equal(7, GamePlayerStats.WarEffortWeekCurrent);
			Assert.Equal(1, server.ClientCount);

			Wait(15);
			Assert.True(WarEffortDataLoader.instance.connectedToServer);

			// After the server drops its clients the flag clears; once the wait has passed, the
			// client connects again on its own.
			server.CloseClients();
			Assert.True(Until(() => !WarEffortDataLoader.instance.connectedToServer));
			Assert.Equal(0, server.ClientCount);
			Wait(15);
			Assert.True(Until(() => server.ClientCount == 1));
		}

		[Fact]
		public void AWeekInfoMessageThatArrivesInTwoPiecesIsPutBackTogether()
		{
			GamePlayerStats.WarEffortWeekPlayed = -1;
			// A bare listener stands in for the server so the test controls exactly how the bytes
			// are split.
			var listener = new TcpListener(IPAddress.Loopback, ClientTCP.ServerPort);
			listener.Start();
			try
			{
				Load(Scenes.MainMenu);
				Assert.True(Until(() => listener.Pending()));
				using var client = listener.AcceptTcpClient();
				var message = new ByteBuffer();
				message.WriteLong(2);
				message.WriteString("40,100,7");
				var frame = new ByteBuffer();
				// The frame is the message length written as a long, followed by the message
				// bytes.
				frame.WriteLong(message.Count());
				frame.WriteBytes(message.ToArray());
				byte[] bytes = frame.ToArray();

				// Only the first 5 bytes are sent, which cuts the frame before the message ends.
				client.GetStream().Write(bytes, 0, 5);
				// The condition is never true, so this just runs 20 rounds of sleep and frame.
				Until(() => false, 20); // the client reads the first piece on its own
				client.GetStream().Write(bytes, 5, bytes.Length - 5);
				Assert.True(Until(() => MissionText == "40 of 100 enemies killed this week (week 7). Join the War Effort!"));
			}
			finally
			{
				listener.Stop();
			}
		}

		/// <summary>
		/// With a target of 10, 12 kills gives the win pop-up and 3 kills gives the lose pop-up.
		/// </summary>
		[Theory]
		[InlineData(12, "popUpWeeklyMissionWinMenu")]
		[InlineData(3, "popUpWeeklyMissionLoseMenu")]
		public void KillsReportedDecideTheWeeksResultPopUp(int kills, string popUp)
		{
			GamePlayerStats.WarEffortWeekPlayed = -1;
			GamePlayerStats.WarEffortWeekCurrent = 0;
			StartServer(week: 4, target: 10);
			Load(Scenes.MainMenu);
			Assert.True(Until(() => GamePlayerStats.WarEffortWeekCurrent == 4));

			// Marking week 4 as played is what makes the switch to week 5 open a result pop-up.
			GamePlayerStats.WarEffortWeekPlayed = 4;
			UnityEngine.Object.FindObjectOfType<NetworkManager>().AddScore(kills);
			Assert.True(Until(() => MissionText.StartsWith(kills + " of 10 ")));
			Assert.Equal(kills, server.Kills);

			// The next week starts with 0 kills, as the mission text assertion below shows.
			server.NextWeek();
			Assert.True(Until(() => PopUp(popUp).IsOpen));
			Assert.Equal(5, GamePlayerStats.WarEffortWeekCurrent);
			Assert.Equal("0 of 10 enemies killed this week (week 5). Join the War Effort!", MissionText);
			Frames(2);
			Run("tap Canvas/" + popUp + "/CloseButton"); // the result is not asked for again
			Assert.Equal(-1, GamePlayerStats.WarEffortWeekPlayed);
			Assert.False(PopUp(popUp).IsOpen);
		}

		[Fact]
		public void WithoutServerTheMenuStaysOfflineAndKeepsRetrying()
		{
			// No server is started, so nothing listens on the chosen port.
			Load(Scenes.MainMenu);
			Assert.True(Until(() => Logged("unable to connect to WarEffort Score server.")));
			UnityEngine.Object.FindObjectOfType<NetworkManager>().AddScore(5);
			Frames(10);
			Assert.False(WarEffortDataLoader.instance.connectedToServer);
			Assert.Equal("", MissionText ?? "");
			// Clearing the log means the next match must come from a fresh connection attempt.
			lock (log) log.Clear();

			Wait(15);
			Assert.True(Until(() => Logged("unable to connect to WarEffort Score server.")));
		}
	
		[Fact]
		public void ContinentButtonPicksAWaveLevelAndStartLevelCountsTheDailyMission()
		{
			Stat("skipTutorial", true);
			Stat("energyCurrency", 5);
			GamePlayerStats.WarEffortWeekCurrent = 9;
			int europe = (int)DailyMission.DailyMissionTypes.PlayWarEffortInEurope, played = GamePlayerStats.DailyValueList[europe];
			Load(Scenes.MainMenu);

			Run("tap Canvas/StartMenu/WarEffortButton");
			Wait(0.5f);
			Assert.True(MenuManager.Instance.WarEffortMenuActive);
			var heatMap = WarEffortHeatMapParticleController.Instance;
			// The first of the six continent emitters runs at 2 and the other five at 0.5.
			Assert.Equal(new[] { 2f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f }, heatMap.listOfContinents.Select(p => p.emission.rateOverTime.constantMax));
			Assert.NotNull(GameObject.Find("Lines/EuropeLine"));

			Run("tap Canvas/War Effort/Panel/Map/Europe");
			Assert.Equal(("Europe", "004SniperWaveWinterDayEA", 500), (WarEffortHandler.levelRegion, WarEffortHandler.levelName, SniperGamePlayer.CashReward));
			Assert.NotNull(GameObject.Find("Panel/LevelSelectReticle"));

			Run("tap Canvas/War Effort/Panel/StartButton");
			// Starting counts one Europe play for the daily mission, records week 9 as played and
			// spends one energy, taking it from 5 to 4.
			Assert.Equal(played + 1, GamePlayerStats.DailyValueList[europe]);
			Assert.Equal(9, GamePlayerStats.WarEffortWeekPlayed);
			Assert.Equal(("004SniperWaveWinterDayEA", 4), (MenuManager.LevelToLoad, GamePlayerStats.EnergyCurrency));
		}

		[Fact]
		public void ScoreIsPostedToTheChosenRegionsAndTheWorldBoard()
		{
			PlayerPrefs.SetInt("SelectedRegion", (int)RegionSelection.Region.REGION_ASIA);
			Load(Scenes.Boot);
			// Boot gets up to 3000 rounds to reach the MainMenu.
			Assert.True(Until(() => SceneManager.GetActiveScene().name == Scenes.MainMenu, 3000));
			Frames(2);

			GamePlayerStats.AddScore(250);
			long score = GamePlayerStats.PlayerScore;
			// The score goes first to the selected Asia board, then to the world board.
			Assert.Equal(new[] { ("LEADERBOARD_ID_ASIA", score), ("LEADERBOARD_ID_WORLD", score) },
				PlayGamesPlatform.Instance.ReportedScores.Select(p => (p.Key, p.Value)));

			Run("tap Canvas/StartMenu/WarEffortButton");
			Run("tap Canvas/War Effort/Panel/WarEffortHandler/GlobalTab");
			// The global tab opens the leaderboard of the selected region.
			Assert.Equal("LEADERBOARD_ID_ASIA", PlayGamesPlatform.Instance.LeaderboardShown);
		}
	}
}
