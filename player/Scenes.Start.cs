// The start scenes, in the order the game's scripts load them: Boot (the persistent managers and the connection test, which
// sends a connected game to SignInScene) -> SignInScene (AccountManager) -> ProgressLoadScene (ProgressLoad, MainMenuLoader)
// -> IntroSplash (the region globe of RegionSelection) -> DownloadScene (LeaderBoardHandler; DownloadCanvas, which goes on to
// MainMenu); ConnectionTestScene when the connection is lost.
using tactical.menu;
using tactical.misc;
using tactical.misc.message;
using tactical.persistentstorage;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		// the region colliders of the IntroSplash globe; a touch at (x, y) hits the one centred there on the 1920 x 1080 screen
		public static readonly (string name, float x, float y)[] RegionTaps =
		{
			("NorthAmericaRegion", 312, 810), ("EuropeRegion", 960, 810), ("AsiaRegion", 1608, 810),
			("SouthAmericaRegion", 312, 270), ("AfricaRegion", 960, 270), ("AustraliaRegion", 1608, 270),
		};

		static partial void RegisterStart()
		{
			EngineHost.RegisterScene(Boot, BuildBoot);
			EngineHost.RegisterScene("SignInScene", BuildSignIn);
			EngineHost.RegisterScene("ProgressLoadScene", BuildProgressLoad);
			EngineHost.RegisterScene("IntroSplash", BuildIntroSplash);
			EngineHost.RegisterScene("DownloadScene", BuildDownload);
			EngineHost.RegisterScene("ConnectionTestScene", BuildConnectionTest);
		}

		static void BuildBoot()
		{
			Build.Object("Boot", null, typeof(OBBFileCheck), typeof(LocalizationSystem));
			// the main menu's soldier and his backdrop, kept across scene loads by their own scripts
			Build.Object("MenuSoldier", null, typeof(Animator), typeof(SkinnedMeshRenderer), typeof(MenuSoldierScript));
			Build.Object("MenuBackdrop", null, typeof(MeshRenderer), typeof(KeepAlive));
			var messages = Build.Object("MessageManager");
			Build.Add<DontDestroyOnLoad>(messages, ("forceSingleInstance", true));
			var canvas = Build.Object("MessageCanvas", messages.transform, typeof(RectTransform), typeof(Canvas));
			Build.Add<MessageManager>(messages, ("canvas", canvas.GetComponent<Canvas>()));
			Build.Object("StorageManager", null, typeof(StorageManager));
			Build.Object("NetworkConnectionTester", null, typeof(NetworkConnectionTester));
		}

		static void BuildSignIn()
		{
			Build.Object("AccountManager", null, typeof(AccountManager));
			var canvas = StartCanvas();
			StartPanel<SignInPanel>(canvas, "SignInPanel", "signInText", "signingIn");
			StartPanel<SignOutPanel>(canvas, "SignOutPanel", "signOutText", "");
		}

		static void BuildProgressLoad()
		{
			Build.Object("ProgressLoad", null, typeof(ProgressLoad));
			var canvas = StartCanvas();
			var panel = StartPanel<CloudSyncPanel>(canvas, "CloudSyncPanel", "cloudSyncText", "");
			Build.Set(panel, "dontTurnOffText", StartLabel(panel.transform, "DontTurnOffText", "dontTurnOff"));
			var screen = Build.Object("LoadScreen", canvas, typeof(RectTransform), typeof(Image));
			StartLabel(screen.transform, "Text", "loading");
			var slider = Build.Object("Slider", screen.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
			Build.Add<MainMenuLoader>(Build.Object("MainMenuLoader"), ("loadScreenTransform", screen.transform), ("progressSlider", slider));
		}

		static void BuildIntroSplash()
		{
			var camera = Build.Object("Main Camera", null, typeof(Camera));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0f, 0f, -10f);
			var cam = camera.GetComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 5f;
			var globe = Build.Object("Globe");
			foreach (var (name, x, y) in RegionTaps)
			{
				var region = Build.Object(name, globe.transform, typeof(BoxCollider));
				region.tag = "Region";
				region.transform.position = cam.ScreenToWorldPoint(new Vector3(x, y, 10f));
				region.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
			}
			StartLabel(StartCanvas(), "Title", "regionSelectionTitle");
			Build.Object("RegionSelection", null, typeof(RegionSelection));
			// from here on a changed saved value is written again
			Build.Add<MemoryTraceSaveActivation>(Build.Object("MemoryTrace"), ("activateOnEnable", true));
		}

		static void BuildDownload()
		{
			var canvas = Build.Object("DownloadCanvas", null, typeof(RectTransform), typeof(Canvas)).transform;
			Menu Screen(string name, string key)
			{
				var go = Build.Object(name, canvas, typeof(RectTransform), typeof(Animator), typeof(CanvasGroup), typeof(Menu));
				StartLabel(go.transform, "Text", key);
				return go.GetComponent<Menu>();
			}
			var download = Screen("Download", "downloading");
			var load = Screen("LoadScreen", "loading");
			Build.Add<DownloadCanvas>(canvas.gameObject, ("CurrentMenu", download), ("Download", download), ("LoadScreen", load));
			// it reads the region once, when the player is signed in: here the region is chosen
			Build.Object("LeaderBoardHandler", null, typeof(LeaderBoardHandler), typeof(DontDestroyOnLoad));
		}

		static void BuildConnectionTest()
		{
			var canvas = StartCanvas();
			var fader = Build.Object("TryReconnect", canvas, typeof(RectTransform), typeof(Image));
			var curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.75f, 0.2f), new Keyframe(1.5f, 1f)) { postWrapMode = WrapMode.Loop };
			Build.Add<TryReconnectFader>(fader, ("fadeAlphaCurve", curve), ("image", fader.GetComponent<Image>()),
				("text", StartLabel(fader.transform, "Text", "tryingToReconnect")));
		}

		static Transform StartCanvas() => Build.Object("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;

		// a Text whose content is a localization key, localized by the game's LocalizeMe
		static Text StartLabel(Transform parent, string name, string key)
		{
			var go = Build.Object(name, parent, typeof(RectTransform));
			var text = go.AddComponent<Text>();
			text.text = key;
			if (key != "")
				go.AddComponent<LocalizeMe>();
			return text;
		}

		// a FullscreenPanelFader: the component on NAME, its hidden child Panel with an Image and the Text the component fills
		static T StartPanel<T>(Transform canvas, string name, string textField, string key) where T : FullscreenPanelFader
		{
			var go = Build.Object(name, canvas, typeof(RectTransform));
			var panel = Build.Object("Panel", go.transform, typeof(RectTransform), typeof(Image));
			var text = StartLabel(panel.transform, "Text", key);
			panel.SetActive(false);
			return Build.Add<T>(go, ("panelObject", panel), ("graphicElementArray", new MaskableGraphic[] { panel.GetComponent<Image>(), text }),
				(textField, text));
		}
	}
}
