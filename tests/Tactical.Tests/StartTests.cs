/*
 * Boots the game from Scenes.Boot and follows the scene chain from sign-in through the intro
 * splash to the main menu, checking texts, the save file and prefs on the way. Failures are
 * brought on through test switches: Social.SignInFails, a save file written with another key, the
 * network command and EngineHost.Language, and EngineHost.QuitRequested shows whether the game
 * asked to exit.
 */
using System.IO;
using SmartLocalization;
using tactical.gamemode;
using tactical.menu;
using tactical.persistentstorage;
using Tactical.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// The start from the boot scene: sign-in, progress load, the region choice, the connection watchdog and the language.
	public class StartTests : GameTest
	{
		const string Toast = "MessageManager/MessageCanvas/ErrorToast/";
		const string Dialog = "MessageManager/MessageCanvas/CustomDialog/";
		static string Scene => SceneManager.GetActiveScene().name;
		static string Text(string path) => Program.Find<Text>(path).text;

		[Fact]
		public void FirstStartSignsInLoadsProgressAndAsksForTheRegion()
		{
			Load(Scenes.Boot);
			Assert.Equal("SignInScene", Scene);
			Wait(1.5f);
			// 1.5 s in, the sign-in panel shows its text; 4.5 s more and the intro splash is up
			// with the local save file in DataFolder.
			Assert.Equal("SIGNING IN TO GOOGLE PLAY GAMES", Text("Canvas/SignInPanel/Panel/Text"));
			Wait(4.5f);
			Assert.Equal("IntroSplash", Scene);
			Assert.True(File.Exists(Path.Combine(DataFolder, "local-player.dat")));
			Assert.Equal(79952, PlayerPrefs.GetInt("InitialSyncDone"));

			// This touch lands on South America; Button2 declines, keeping the splash and storing
			// no region.
			Run("touch 312 270");
			Assert.Equal("PLAY FOR SOUTH AMERICA?", Text(Dialog + "Message"));
			Run("tap " + Dialog + "Button2");
			Assert.Equal("IntroSplash", Scene);
			Assert.False(PlayerPrefs.HasKey("SelectedRegion"));
			// The touch for Europe, confirmed with Button1, stores the region and moves to the
			// download scene one frame later.
			Run("touch 960 810");
			Run("tap " + Dialog + "Button1");
			Frames(1);
			Assert.Equal("DownloadScene", Scene);
			Assert.Equal((int)RegionSelection.Region.REGION_EUROPE, PlayerPrefs.GetInt("SelectedRegion"));
		}

		[Fact]
		public void ChosenRegionSkipsTheRegionSelection()
		{
			// With a region stored, 6 s of boot reaches the main menu with no region dialog.
			PlayerPrefs.SetInt("SelectedRegion", (int)RegionSelection.Region.REGION_ASIA);
			Load(Scenes.Boot);
			Wait(6f);
			Assert.Equal("MainMenu", Scene);
			Assert.Equal(RegionSelection.Region.REGION_ASIA, RegionSelection.SelectedRegion);
		}

		[Fact]
		public void FailedSignInShowsTheErrorRetriesAndExits()
		{
			// Sign-in fails: the toast shows after 4.5 s, the panel stays, and the quit comes only
			// about 4 s later.
			Social.SignInFails = true;
			Load(Scenes.Boot);
			Wait(4.5f);
			Assert.Equal("SIGN IN FAILED", Text(Toast + "Title"));
			Wait(1f);
			Assert.Equal("SignInScene", Scene);
			Assert.True(GameObject.Find("Canvas/SignInPanel/Panel") != null);
			Assert.False(EngineHost.QuitRequested);
			Wait(4f);
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void ChangedProgressIsSavedAndRestoredOnTheNextStart()
		{
			Load(Scenes.Boot);
			Wait(6f);
			Run("touch 960 810");
			Run("tap " + Dialog + "Button1");
			for (int i = 0; i < 20 && Scene != "MainMenu"; i++)
				Wait(0.5f);
			int cash = GamePlayerStats.CashCurrency;
			// Play opens the daily reward pop-up; the 500 cash collected must survive the restart
			// and be loaded again.
			Run("tap Canvas/StartMenu/PlayButton");
			Wait(0.5f);
			Run("tap Canvas/popUpDailySwagMenu/CollectButton");
			Wait(3f);
			Restart();
			Load(Scenes.Boot);
			Wait(6f);
			Assert.Equal("MainMenu", Scene);
			Assert.Equal(cash + 500, GamePlayerStats.CashCurrency);
		}

		[Fact]
		public void SaveFileThatFailsToDecryptShowsTheErrorAndExits()
		{
			// Field name and value encrypted with a different key, so loading cannot decrypt them.
			using (var writer = new BinaryWriter(File.Open(Path.Combine(DataFolder, "local-player.dat"), FileMode.Create)))
			{
				writer.Write(EncryptionHelpers.EncryptString("PScashCurrency", "another key"));
				writer.Write(EncryptionHelpers.EncryptString("1000", "another key"));
			}
			Load(Scenes.Boot);
			Wait(5f);
			Assert.True(LocalDataHandler.DataIsCorrupted);
			Assert.Equal("COULD NOT LOAD YOUR PROGRESS", Text(Toast + "Message"));
			Wait(4f);
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void LostConnectionShowsTheReconnectSceneAndReturnsToTheMenu()
		{
			Load(Scenes.Boot);
			Wait(6f);
			// With the network off the game falls back to the splash, then to the connection test
			// scene, and returns to the main menu once the network is on again.
			Run("network off");
			Wait(4f);
			Assert.Equal("IntroSplash", Scene);
			Wait(3f);
			Assert.Equal("ConnectionTestScene", Scene);
			Assert.Equal("NO CONNECTION, TRYING TO RECONNECT", Text("Canvas/TryReconnect/Text"));
			Run("network on");
			Wait(1.5f);
			Assert.Equal("MainMenu", Scene);
		}

		[Fact]
		public void DeviceLanguageIsUsedWhenSupportedElseEnglish()
		{
			// Builds an assets root under DataFolder holding the English file and a German file
			// with only the sign-in text.
			string folder = Path.Combine(DataFolder, "Assets", "Resources", "Localization"), assets = EngineHost.AssetsRoot;
			Directory.CreateDirectory(folder);
			File.Copy(Path.Combine(assets, "Resources", "Localization", "en.json"), Path.Combine(folder, "en.json"));
			File.WriteAllText(Path.Combine(folder, "de.json"), "{\"signingIn\": \"ANMELDUNG BEI GOOGLE PLAY SPIELE\"}");
			EngineHost.AssetsRoot = Path.Combine(DataFolder, "Assets");
			try
			{
				EngineHost.Language = SystemLanguage.German;
				Load(Scenes.Boot);
				Wait(1.5f);
				Assert.Equal("ANMELDUNG BEI GOOGLE PLAY SPIELE", Text("Canvas/SignInPanel/Panel/Text"));
				// A second boot with French, which has no file there, so English is shown.
				EngineHost.Reset();
				EngineHost.Language = SystemLanguage.French;
				Load(Scenes.Boot);
				Wait(1.5f);
				Assert.Equal("SIGNING IN TO GOOGLE PLAY GAMES", Text("Canvas/SignInPanel/Panel/Text"));
			}
			finally
			{
				// The asset root, device language and loaded language are reset for later tests.
				EngineHost.AssetsRoot = assets;
				EngineHost.Language = SystemLanguage.English;
				LanguageManager.Instance.ChangeLanguage("en");
			}
		}
	}
}
