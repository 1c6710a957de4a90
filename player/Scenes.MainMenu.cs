// The MainMenu scene: the menu canvas with MenuManager and its menus and pop-ups, the top bar, the mission map (level select,
// briefing, difficulty hint), loading screens, energy timer, options, menu tutorial and difficulty narration; other areas add
// their parts to the menus through the content hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using tactical.menu;
using tactical.sound;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		public const string MainMenu = "MainMenu";
		/// <summary>The levels on the mission map, in map order, with their enemy health (what the difficulty hint rates against the rifle's
		/// damage: the starting rifle's 10 and the tech tree's base damage +10%, bought with the stars of the first levels).</summary>
		public static readonly (string scene, int enemyHealth)[] MapLevels =
		{
			("001SniperDesertDay", 10), ("002SniperCityNight", 10), ("003SniperMinigunCanyon", 11), ("004SniperWaveWinterDayEA", 11),
			("005GunshipValley", 12), ("006MissileHarbor", 12), ("007PredatorMountain", 12),
		};
		static readonly string[] RuntimeMenuFields = { "CurrentMenu", "CurrentPinchPoint", "CurrentPopUpMenu" };

		static partial void RegisterMainMenu() => EngineHost.RegisterScene(MainMenu, BuildMainMenu);

		static void BuildMainMenu()
		{
			var camera = Build.Object("Main Camera", null, typeof(Camera));
			camera.tag = "MainCamera";
			// SetResolution gets its sceneType field set to the enum member named "SCENE_MENU" by
			// reflection, since the name is parsed against the field's own enum type.
			MmSetEnum(camera.AddComponent<SetResolution>(), "sceneType", "SCENE_MENU");
			Build.Object("EventSystem", null, typeof(EventSystem));
			Build.Object("SoundManager", null, typeof(AudioSource), typeof(SoundManager));
			Build.Object("NotificationsMaster", null, typeof(NotificationsMaster));

			// The canvas is the parent of every menu, the top bar, the tutorial narrator and the
			// particle effects, and it is what the content hooks at the end receive.
			var canvas = UI("Canvas", null, typeof(Canvas));
			var m = canvas.AddComponent<MenuManager>();
			var menus = new Dictionary<string, Menu>();
			// Each instance field of MenuManager whose type is Menu, public or not, gets its own
			// menu object named after the field, and the dictionary keeps it under that name;
			// every later lookup such as menus["MissionMenu"] therefore needs a MenuManager field
			// of exactly that name, or the indexer throws KeyNotFoundException.
			foreach (var f in typeof(MenuManager).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.FieldType == typeof(Menu) && !RuntimeMenuFields.Contains(f.Name))
					f.SetValue(m, menus[f.Name] = MenuObject(f.Name, canvas.transform));
			// CurrentMenu is one of the skipped runtime fields, so it gets the StartMenu object
			// instead of a menu of its own.
			Build.Set(m, "CurrentMenu", menus["StartMenu"]);
			// Every menu whose field name starts with "popUp" gets a CloseButton; for the weekly
			// ones MmButton receives null and adds no listener.
			foreach (var (name, menu) in menus.Where(p => p.Key.StartsWith("popUp")))
				MmButton("CloseButton", menu.transform, name.StartsWith("popUpWeekly") ? null : m.ClosePopUpMenu); // the weekly results': DailyMissionManager.CloseMission
			var block = UI("BlockPanel", canvas.transform, typeof(Image));
			Build.Set(m, "blockPanel", block);
			// Each effect is a separate ParticleSystem object stored in the MenuManager field of
			// the same name.
			foreach (var effect in new[] { "freeDiamondEffect", "clearedChapterEffect", "noEnergyEffect", "fullEnergyEffect", "levelUpEffect" })
				Build.Set(m, effect, Build.Object(effect, canvas.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
			Build.Set(m, "storyMenuText", MmLabel("StoryText", menus["popUpStoryMenu"].transform));
			MmButton("CloseButton", menus["popUpStoryMenu"].transform, m.CloseStoryPopUpMenu);
			// The button object, not the Button component, is what MenuManager keeps in
			// updateGunButton.
			var updateGun = MmButton("UpdateGunButton", menus["MissionMenu"].transform, () => m.ShowMenu(menus["WeaponStore"]));
			Build.Set(m, "updateGunButton", updateGun.gameObject);

			// the top bar: currencies, energy and level
			var topGo = UI("TopMenu", canvas.transform, typeof(Animator), typeof(CanvasGroup));
			topGo.GetComponent<Animator>().runtimeAnimatorController = MmMenuAnimator();
			var stars = UI("Stars", topGo.transform, typeof(Image));
			// The energy slider runs from 0 to 5, while the experience slider runs from 0 to 1, so
			// it shows a fraction of the level.
			var top = Build.Add<TopMenu>(topGo, ("cashCurrencyText", MmLabel("CashText", topGo.transform)), ("goldCurrencyText", MmLabel("GoldText", topGo.transform)),
				("rubyCurrencyText", MmLabel("DiamondText", topGo.transform)), ("starsImageBlob", stars), ("starsCurrencyText", MmLabel("StarsText", stars.transform)),
				("supplyText", MmLabel("EnergyText", topGo.transform)), ("supplySlider", MmSlider("EnergySlider", topGo.transform, 0f, 5f)),
				("playerLevelText", MmLabel("LevelText", topGo.transform)), ("playerExpSlider", MmSlider("ExperienceSlider", topGo.transform, 0f, 1f)),
				("backButton", MmButton("BackButton", topGo.transform, m.BackButtonPressed)));
			// The energy button opens the buy-energy pop-up through the PopUpMenu enum, while the
			// diamonds button calls BuyDiamonds directly.
			MmButton("EnergyButton", topGo.transform, () => m.ShowPopUpMenu(PopUpMenu.BUY_ENERGY));
			MmButton("DiamondsButton", topGo.transform, m.BuyDiamonds);
			Build.Set(m, "TopMenu", top);

			// the start menu leads to the mission map, the hub of the other menus
			var tutorial = UI("MenuTutorial", canvas.transform).AddComponent<MenuTutorial>();
			// The Play button's listeners run in the order they were added: first
			// PlayButtonClicked, then the mission map is shown, and only then is the tutorial told
			// of the click.
			var play = MmButton("PlayButton", menus["StartMenu"].transform, () => { m.PlayButtonClicked(); m.ShowMenu(menus["MissionMenu"]); });
			play.onClick.AddListener(() => tutorial.ButtonClicked(play));
			var hub = menus["MissionMenu"].transform;
			MmButton("OptionsButton", hub, () => { m.PlayButtonClicked(); m.ShowMenu(menus["optionsMenu"]); });
			MmButton("TechTreeButton", hub, () => { m.PlayButtonClicked(); m.ShowMenu(menus["techTreeMenu"]); });
			MmButton("WeaponStoreButton", hub, () => { m.WeponStoretButtonClicked(); m.ShowMenu(menus["WeaponStore"]); });

			// These builders look menus up by the field names gathered above, so they must run
			// after the reflection loop.
			BuildMissionMenu(m, menus);
			BuildLoadScreens(m, menus);
			BuildPopUps(m, menus);
			BuildOptions(m, menus);

			// the menu tutorial's narrator and steps; the difficulty narration uses the level-up narrator pop-up
			var narrator = UI("TutorialNarrator", canvas.transform, typeof(Image));
			Build.Set(tutorial, "narratorPanel", narrator);
			Build.Set(tutorial, "narratorText", MmLabel("NarratorText", narrator.transform));
			// The steps chain by stage: 0 leads to 10, 10 leads to 20, and 20 leads to
			// TutorialFinishedStage; the second step names the first map level's scene, the name
			// its level button gets in BuildMissionMenu.
			Build.Set(tutorial, "steps", new[]
			{
				MmStep(0, "menuTut01", "StartMenu", "PlayButton", false, 10),
				MmStep(10, "menuTut02", "MissionMenu", MapLevels[0].scene, false, 20),
				MmStep(20, "menuTut03", "", "", true, MenuTutorial.TutorialFinishedStage),
			});

			// the energy timer (kept across scenes)
			Build.Add<AccountTimer>(Build.Object("AccountTimer"), ("menuManager", m), ("newEnergyEffect", Build.Object("NewEnergyEffect", canvas.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()));

			// The hooks run last and receive only the canvas, so anything they attach is added
			// after the core menus and the top bar exist.
			AddMainMenuDailies(canvas);
			AddMainMenuStores(canvas);
			AddMainMenuWarEffort(canvas);
			AddMainMenuDressing(canvas);
			AddMainMenuDebug(canvas);
		}

		// the mission map: level buttons (LevelSelectManager, scroll snap, unlock reticle), briefing with difficulty hint and narration
		static void BuildMissionMenu(MenuManager m, Dictionary<string, Menu> menus)
		{
			var mission = menus["MissionMenu"].transform;
			// The map scrolls the Levels object: ScrollRect.content is pointed at it two lines
			// below.
			var map = UI("LevelMap", mission, typeof(ScrollRect));
			var viewport = UI("Viewport", map.transform);
			var levels = UI("Levels", viewport.transform);
			map.GetComponent<ScrollRect>().content = (RectTransform)levels.transform;
			Build.Add<LevelSelectManager>(levels, ("levelSelectButton", Resources.Load<GameObject>("Menu/LevelSelectButton")),
				("scrollSnapList", map.AddComponent<ScrollSnapStation>()));
			// For each map level one button is made, in MapLevels order, and i serves as both
			// levelIndex and GloballevelIndex; with the seven levels, i = 0 is flagged first in
			// chapter, and i = 6 is flagged both last in chapter and final in game, since all the
			// levels form one chapter.
			for (int i = 0; i < MapLevels.Length; i++)
			{
				var b = Prefabs.LevelButton(MapLevels[i].scene, levels.transform, Resources.Load<LevelInfoScriptableObject>("Levels/" + MapLevels[i].scene),
					("levelIndex", i), ("GloballevelIndex", i), ("enemyHealth", MapLevels[i].enemyHealth), ("firstLevelInChapter", i == 0),
					("lastLevelInChapter", i == MapLevels.Length - 1), ("finalLevelInGame", i == MapLevels.Length - 1));
				// Buttons sit 200 units apart along x, so the seventh is placed at x = 1200.
				b.transform.localPosition = new Vector3(i * 200f, 0f, 0f);
			}
			// The unlock reticle starts inactive.
			UI("LevelUnlockReticle", mission, typeof(Image)).SetActive(false);

			var dt = UI("DifficultyTutorial", mission).AddComponent<DifficultyTutorial>(); // awakes first: takes every button, the briefing's too
			var briefing = UI("MissionBriefing", mission);
			var panel = UI("BriefingPanel", briefing.transform, typeof(Image));
			var mb = Build.Add<MissionBriefingManager>(briefing, ("briefingPanel", panel), ("levelNameText", MmLabel("LevelNameText", panel.transform)),
				("briefingText", MmLabel("BriefingText", panel.transform)), ("rewardText", MmLabel("RewardText", panel.transform)),
				("missionThumbnail", UI("MissionThumbnail", panel.transform, typeof(Image)).GetComponent<Image>()));
			var startButton = MmButton("StartButton", panel.transform, mb.StartMission);
			var storeButton = MmButton("WeaponStoreButton", panel.transform, () => { m.WeponStoretButtonClicked(); m.ShowMenu(menus["WeaponStore"]); });
			// The difficulty manager gets the start and store buttons as GameObjects, not Button
			// components.
			Build.Add<LevelDifficultyDescriptionManager>(briefing, ("descriptionText", MmLabel("DifficultyText", panel.transform)),
				("startButton", startButton.gameObject), ("goToWeaponStoreButton", storeButton.gameObject));

			// The difficulty narration reuses the level-up narrator pop-up, adding its own panel
			// and a scrolling text to it.
			var narratorMenu = menus["popUpLevelUpNarrator"];
			var narratorPanel = UI("Panel", narratorMenu.transform, typeof(Image));
			var narratorText = MmLabel("NarratorText", narratorPanel.transform);
			narratorText.gameObject.AddComponent<ScrollText>();
			// The info button is created without a listener; InitiateNarrator is attached only
			// after the DifficultyTutorial fields have been filled.
			var difficultyButton = MmButton("DifficultyInfoButton", panel.transform, null);
			foreach (var (field, value) in new (string, object)[] { ("narratorMenu", narratorMenu), ("narratorText", narratorText), ("narratorPanel", narratorPanel.transform), ("thisButton", difficultyButton) })
				Build.Set(dt, field, value);
			difficultyButton.onClick.AddListener(dt.InitiateNarrator);
		}

		// the sniper and gunship loading screens: briefing, progress slider and the button that launches the loaded level
		static void BuildLoadScreens(MenuManager m, Dictionary<string, Menu> menus)
		{
			// The prefix builds the MenuManager field names, for example "sniperBriefingText" or
			// "gunshipStartMissionButton".
			foreach (var (menu, prefix) in new[] { (menus["LoadScreen"], "sniper"), (menus["gunShipLoadScreen"], "gunship") })
			{
				Build.Set(m, prefix + "BriefingText", MmLabel("BriefingText", menu.transform));
				// The progress slider is not stored anywhere here.
				MmSlider("Slider", menu.transform, 0f, 1f);
				var launch = MmButton("StartMissionButton", menu.transform, m.LaunchMission);
				// The launch button starts inactive and is kept by MenuManager as a GameObject.
				launch.gameObject.SetActive(false);
				Build.Set(m, prefix + "StartMissionButton", launch.gameObject);
			}
			// Only the sniper loading screen gets a LoadingScreen component.
			menus["LoadScreen"].gameObject.AddComponent<LoadingScreen>();
		}

		// the pop-ups with their own content: buy energy (with the time to the next energy), level-up and the gifts
		static void BuildPopUps(MenuManager m, Dictionary<string, Menu> menus)
		{
			var energy = menus["popUpBuyEnergyMenu"];
			// The counter sits on the energy label, whose text starts as "Out of supplies!", and
			// it knows both the MenuManager and the pop-up.
			Build.Add<EnergyReplenishCounter>(MmLabel("EnergyText", energy.transform, "Out of supplies!").gameObject, ("menuManager", m), ("energyMenu", energy));
			MmButton("BuyEnergyButton", energy.transform, m.TmpBuyEnergy);
			// The rubies pop-up is closed before BuyDiamonds runs.
			MmButton("BuyDiamondsButton", menus["popUpBuyRubiesMenu"].transform, () => { m.ClosePopUpMenu(); m.BuyDiamonds(); });

			// The level-up content sits two levels deep, in MainPanel under Panel under the
			// pop-up.
			var levelUp = UI("MainPanel", UI("Panel", menus["popUpLevelUpMenu"].transform).transform);
			MmLabel("CashText", levelUp.transform);
			MmLabel("DiamondText", levelUp.transform);
			MmButton("CollectButton", levelUp.transform, m.CollectLevelUpReward);
			MmButton("CollectButton", menus["popUpStarterPack"].transform, m.CollectStarterKitReward);
			MmButton("CollectButton", menus["popUpNotiDay1Swag1"].transform, m.CollectNotificationDay1Swag1);
			MmButton("CollectButton", menus["popUpNotiDay1Swag2"].transform, m.CollectNotificationDay1Swag2);
			MmButton("CollectButton", menus["popUpNotiDay1Swag3"].transform, m.CollectNotificationDay1Swag3);
		}

		// options: volumes, notifications, quality, skip tutorial, clear saved preferences, change account
		static void BuildOptions(MenuManager m, Dictionary<string, Menu> menus)
		{
			var options = menus["optionsMenu"].transform;
			// Both UnityEngine and tactical.menu are imported, so the bare name QualitySettings
			// would be ambiguous; hence the full name.
			var quality = options.gameObject.AddComponent<tactical.menu.QualitySettings>();
			Build.Set(m, "qualitySettings", quality);
			var music = MmSlider("MusicSlider", options, 0f, 1f);
			// The default is set before the listener is added, so this initial value does not call
			// SetMusicVolume; the same order holds for the effects slider and both toggles below.
			music.value = 0.5f; // the settings' defaults: volumes 0.5, notifications and vignette on, bloom off
			// The listener ignores the new value and passes the slider itself, so MenuManager
			// reads slider.value.
			music.onValueChanged.AddListener(v => m.SetMusicVolume(music));
			var effects = MmSlider("EffectsSlider", options, 0f, 1f);
			effects.value = 0.5f;
			effects.onValueChanged.AddListener(v => m.SetSoundVolume(effects));
			var notify = MmToggle("NotificationsToggle", options);
			notify.isOn = true;
			notify.onValueChanged.AddListener(v => m.SetShowNotifications(notify));
			var skip = MmToggle("SkipTutorialToggle", options);
			// The skip toggle is left off and is also stored in skipTutorialToggle.
			skip.onValueChanged.AddListener(v => m.ToggleSkipTutorial(skip));
			Build.Set(m, "skipTutorialToggle", skip);
			var bloom = MmToggle("BloomToggle", options);
			bloom.onValueChanged.AddListener(v => quality.SetBloom(bloom));
			var vignette = MmToggle("VignetteToggle", options);
			vignette.isOn = true;
			vignette.onValueChanged.AddListener(v => quality.SetVignette(vignette));
			string[] levels = { "Low", "Medium", "High", "Ultra" };
			// Each button needs its own copy of i, because the lambdas would otherwise share the
			// single loop variable; the copy gives Low 0, Medium 1, High 2 and Ultra 3.
			for (int i = 0; i < levels.Length; i++)
			{
				int level = i;
				MmButton("Quality" + levels[i] + "Button", options, () => quality.SetQuality(level));
			}
			// OK runs BackButtonPressed first and then shows the LevelSelect menu.
			MmButton("OkButton", options, () => { m.BackButtonPressed(); m.ShowMenu(m.LevelSelect); });
			MmButton("ClearPrefsButton", options, m.ClearPlayerPrefs);
			MmButton("ChangeAccountButton", options, m.ChangeAccountButtonPressed);
		}

		/// <summary>
		/// MmStep fills a TutorialStep; an empty menu and button name, as in the last step, pairs
		/// with waiting for a cleared level.
		/// </summary>
		static MenuTutorial.TutorialStep MmStep(int stage, string text, string menu, string button, bool waitForLevel, int next) =>
			new MenuTutorial.TutorialStep { stage = stage, textKey = text, menuName = menu, buttonName = button, waitForLevelCleared = waitForLevel, nextStage = next };

		/// <summary>A UI object: RectTransform plus the given components.</summary>
		public static GameObject UI(string name, Transform parent, params Type[] components) =>
			Build.Object(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());

		public static Text MmLabel(string name, Transform parent, string text = "")
		{
			// The label's text is set explicitly; it defaults to the empty string when no text is
			// given.
			var t = UI(name, parent, typeof(Text)).GetComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>A button whose onClick calls CLICK (the inspector's persistent call).</summary>
		public static Button MmButton(string name, Transform parent, UnityEngine.Events.UnityAction click)
		{
			var b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
			// A null click leaves the button without a listener.
			if (click != null)
				b.onClick.AddListener(click);
			return b;
		}

		public static Slider MmSlider(string name, Transform parent, float min, float max)
		{
			// The range is set on every slider; the value stays Slider's own default until a
			// caller changes it.
			var s = UI(name, parent, typeof(Slider)).GetComponent<Slider>();
			s.minValue = min;
			s.maxValue = max;
			return s;
		}

		public static Toggle MmToggle(string name, Transform parent) => UI(name, parent, typeof(Toggle)).GetComponent<Toggle>();

		static void MmSetEnum(object target, string field, string value)
		{
			// A field name that does not exist makes f null, so the next line throws; an unknown
			// enum name makes Enum.Parse throw.
			var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(target, Enum.Parse(f.FieldType, value));
		}

		/// <summary>
		/// This cache is filled on the first call and then shared by every menu and the top bar.
		/// </summary>
		static RuntimeAnimatorController mmMenuController;
		/// <summary>The menus' animator: "Closed" and "Open", switched by the bool IsOpen.</summary>
		public static RuntimeAnimatorController MmMenuAnimator() => mmMenuController ??= new RuntimeAnimatorController { name = "MenuController" }
			.State("Closed").State("Open")
			.Transition("Closed", "Open", a => a.GetBool("IsOpen"))
			.Transition("Open", "Closed", a => !a.GetBool("IsOpen"));

		/// <summary>A Menu object (animator, canvas group) named NAME under PARENT.</summary>
		public static Menu MenuObject(string name, Transform parent)
		{
			var go = UI(name, parent, typeof(Animator), typeof(CanvasGroup));
			// The menu gets the shared open and closed controller before the Menu component is
			// added.
			go.GetComponent<Animator>().runtimeAnimatorController = MmMenuAnimator();
			return go.AddComponent<Menu>();
		}
	}
}
