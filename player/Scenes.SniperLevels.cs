// The sniper-type level scenes (001 desert day, 002 city night) through one common builder other level builders reuse, and the
// sniper summary scene. The level root holds what SceneCommon switches on; the content hooks add each area's pieces afterwards.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using tactical.camera;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.effects;
using tactical.hud;
using tactical.hud.sniper;
using tactical.markersystem;
using tactical.menu;
using tactical.misc;
using tactical.objectivesystem;
using tactical.objectivesystem.activation;
using tactical.objectivesystem.completion;
using tactical.objectivesystem.failure;
using tactical.objects.weapons;
using tactical.scene;
using tactical.sound;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		public const string SniperSummary = "SNIPER Summary Screen 001";

		static partial void RegisterSniperLevels()
		{
			EngineHost.RegisterScene("001SniperDesertDay", () => BuildSniperLevel("001SniperDesertDay", false, intro: "SubtitleDayIntro"));
			EngineHost.RegisterScene("002SniperCityNight", () => BuildSniperLevel("002SniperCityNight", true, intro: "SubtitleNightIntro"));
			EngineHost.RegisterScene(SniperSummary, BuildSniperSummary);
		}

		// the camera sits at the origin (the rifle it follows is spawned there); the ground lies at eye height below: a soldier straight ahead is aimed at the head
		public const float GroundY = -1.7f;
		public static readonly Vector3 HudCameraPosition = new Vector3(0f, 1000f, 0f);
		public static readonly Vector3[] SniperLevelSoldiers = { new Vector3(0f, GroundY, 60f), new Vector3(-6f, GroundY, 80f), new Vector3(8f, GroundY, 100f) };

		/// <summary>A sniper-type level: ground, camera (at the origin looking along +z), scene parameters, the SceneCommon root "Level" with its
		/// managers, HUD and pause menu, enemy soldiers "Level/Enemies/EnemySoldierN" (SniperLevelSoldiers when null) and, with killObjective,
		/// one objective (kill them all; fails when the player dies), the subtitle manager with the radio line INTRO (a localization key) if given;
		/// then the content hooks. Returns the level root.</summary>
		public static GameObject BuildSniperLevel(string scene, bool night, int clips = 4, float playerHealth = 5f, Vector3[] soldiers = null, bool killObjective = true, string intro = null)
		{
			soldiers ??= SniperLevelSoldiers;
			var ground = Build.Object("Terrain", null, typeof(BoxCollider));
			ground.GetComponent<BoxCollider>().size = new Vector3(2000f, 1f, 2000f);
			ground.transform.position = new Vector3(0f, GroundY - 0.5f, 0f);

			var camera = Build.Object("Main Camera", null, typeof(Camera));
			camera.tag = "MainCamera";
			Build.Add<SetResolution>(camera, ("sceneType", Enum.Parse(Field(typeof(SetResolution), "sceneType").FieldType, "SCENE_SNIPER")));
			var controller = Serialized(Build.Add<CameraController>(camera));
			var rifleProps = controller.GetSniperRifleProperties();
			// a slow sway of a few hundredths of a degree, times the rifle's sway factor; it settles once the shooter has steadied
			rifleProps.swayRotationCurveX = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 0.05f), new Keyframe(6f, 0f));
			rifleProps.swayRotationCurveY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(4f, 0.03f), new Keyframe(8f, 0f));
			rifleProps.cameraPanAccelerationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			camera.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().enabled = false;
			camera.AddComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = false; // SetResolution turns it on with Bloom in the options
			var bulletCams = new CameraSniperFollowBulletState.SniperFollowBulletProperties[3];
			for (int i = 0; i < bulletCams.Length; i++)
				bulletCams[i] = new CameraSniperFollowBulletState.SniperFollowBulletProperties
				{
					// the bullet flies to the target in 1.5 s in slow motion, the camera trailing it from the side; back to the rifle after 3 s
					BulletVelocityCurve = AnimationCurve.EaseInOut(0f, 0f, 1.5f, 1f), CameraOffsetCurveX = AnimationCurve.Constant(0f, 3f, 0.3f * (i - 1)),
					CameraOffsetCurveY = AnimationCurve.Constant(0f, 3f, 0.1f), CameraOffsetCurveZ = AnimationCurve.Constant(0f, 3f, -1f),
					TimeScaleCurve = AnimationCurve.Linear(0f, 0.2f, 3f, 1f), CameraFOVCurve = AnimationCurve.Constant(0f, 3f, 60f), BulletCameraTime = 3f
				};
			Build.Set(controller, "sniperFollowBulletProperties", bulletCams[0]);
			Build.Set(controller, "sniperFollowBulletProperties2", bulletCams);
			// the HUD camera looks at the zoom knob's collider (UI layer), far off the battlefield
			var hudCamera = Build.Object("HudCamera", null, typeof(Camera));
			hudCamera.transform.position = HudCameraPosition;

			Build.Add<SniperSceneParameters>(Build.Object("_SniperSceneParameters"), ("initialClipCount", clips), ("initialPlayerHealth", playerHealth), ("atNightLevel", night));
			Build.Object("EventSystem", null, typeof(EventSystem));
			var music = Build.Object("Music", null, typeof(AudioSource), typeof(MusicController)).GetComponent<AudioSource>();
			music.clip = Resources.Load<AudioClip>("Music/" + (night ? "NightMission" : "DayMission"));
			music.loop = true;
			music.volume = 0.5f;
			music.Play();

			var root = Build.Object("Level");
			Build.Add<SceneCommon>(root, ("sceneType", SceneCommon.SceneType.SCENE_SNIPER));
			var hud = BuildSniperHud(root.transform);
			CommonManagers(root);
			var mode = Child(root, "_SniperGameMode", typeof(SniperGameMode));
			Child(root, "_SniperGamePlayer", typeof(SniperGamePlayer));
			var activator = Child(root, "_SniperRifleActivator", typeof(SniperRifleActivator));
			Child(root, "_CameraShake", typeof(CameraShake));
			Child(root, "_PlayerHitEffectSystem");
			Child(root, "WaveCanvas", typeof(Canvas));
			foreach (var boost in new[] { "SoftBoostActivationSniper", "SoftBoostActivationMinigun", "SoftBoostActivationGunship" })
				Child(root, boost);
			// the loading screen lies outside the level root, which the game mode switches off before it loads the summary
			var loading = Ui("LoadingScreen", Ui("LoadingCanvas", null, typeof(Canvas)).transform, typeof(LoadingScreen));
			Ui("Slider", loading.transform, typeof(Slider));
			loading.SetActive(false);
			var pause = BuildPauseCanvas(root.transform, hud.transform.Find("HUDCanvas").gameObject, loading.GetComponent<LoadingScreen>());
			PollingStations(root.transform);
			AchievementToast(pause.transform);
			Build.Set(mode.GetComponent<SniperGameMode>(), "loadingScreen", loading.GetComponent<LoadingScreen>());
			WireHud(hud, activator.GetComponent<SniperRifleActivator>());

			var enemies = Build.Object("Enemies", root.transform);
			for (int i = 0; i < soldiers.Length; i++)
				BuildSoldier(enemies.transform, "EnemySoldier" + (i + 1), soldiers[i], TeamIdentifier.Team.TEAM_ENEMY);
			// the helpers' visibility points, in the open before the player: a soldier without sight of him moves to one
			var sight = Build.Object("VisibilityPoints", root.transform).transform;
			Build.Set(root.transform.Find("_GameHelpers").GetComponent<GameHelpers>(), "visibilityPoints",
				new[] { Point(sight, "VisibilityPoint1", new Vector3(-10f, GroundY, 70f)), Point(sight, "VisibilityPoint2", new Vector3(10f, GroundY, 70f)) });

			if (killObjective)
				BuildKillObjective(root.transform, soldiers.Length);
			BuildSubtitles(root.transform, intro);

			AddLevelObjectives(scene, root);
			AddLevelCharacters(scene, root);
			AddLevelVehicles(scene, root);
			AddLevelBoosts(scene, root);
			AddLevelEffects(scene, root);
			AddLevelDebug(scene, root);
			return root;
		}

		// the radio subtitles: the manager's text and bars, and the level's intro line (a localization key) with its voice clip
		static void BuildSubtitles(Transform root, string introKey)
		{
			var canvas = Ui("Subtitles", root, typeof(Canvas), typeof(AudioSource));
			Build.Add<SubtitleManager>(canvas, ("subtitleTextComponent", Ui("SubtitleText", canvas.transform, typeof(Text)).GetComponent<Text>()),
				("subtitleBackgroundTop", Ui("BackgroundTop", canvas.transform, typeof(Image)).GetComponent<Image>()),
				("subtitleBackgroundBottom", Ui("BackgroundBottom", canvas.transform, typeof(Image)).GetComponent<Image>()));
			if (introKey == null)
				return;
			var intro = new SubtitlePart { textTag = introKey, timeToShow = 3f, soundClip = Resources.Load<AudioClip>("Sounds/com_takehimout") };
			Build.Add<Subtitle>(Build.Object("IntroSubtitle", root), ("subtitles", new System.Collections.Generic.List<SubtitlePart> { intro }));
		}

		static void BuildKillObjective(Transform root, int kills)
		{
			var objective = Build.Object("KillAllObjective", root);
			Build.Add<BaseObjective>(objective, ("objectiveId", 0), ("completeEndsGame", true), ("objectiveDescription", "Eliminate the enemy soldiers"), ("worthStars", 3));
			Build.Add<StartupObjectiveActivation>(objective);
			Build.Add<KillCountObjectiveCompletion>(objective, ("killCount", kills));
			Build.Add<PlayerDiedObjectiveFailure>(objective);
		}

		// an inactive child: SceneCommon switches it on (its Awake runs then, in SceneCommon's order)
		// The managers SceneCommon switches on in every mission type: fader, stats, helpers, markers, objectives, sound, lightmaps, corpses.
		public static void CommonManagers(GameObject root)
		{
			var fader = Child(root, "_BlackScreen", typeof(Canvas), typeof(FullscreenFader));
			Build.Object("Image", fader.transform, typeof(Image));
			Child(root, "_PlayerStats", typeof(PlayerStats));
			Child(root, "_GameHelpers", typeof(GameHelpers));
			Child(root, "_MarkerSystem", typeof(MarkerSystem));
			var objectives = Child(root, "_ObjectiveSystem", typeof(Canvas), typeof(ObjectiveSystem));
			Build.Object("Panel", objectives.transform, typeof(RectTransform));
			Child(root, "_SoundManager", typeof(AudioSource), typeof(SoundManager));
			Child(root, "_LightmapManager", typeof(LightmapManager));
			Child(root, "_CorpseDisposalManager", typeof(CorpseDisposalManager));
		}

		static GameObject Child(GameObject root, string name, params Type[] components)
		{
			var go = Build.Object(name, root.transform, components);
			go.SetActive(false);
			foreach (var c in go.GetComponents<MonoBehaviour>())
				Serialized(c);
			return go;
		}

		static GameObject Ui(string name, Transform parent, params Type[] components) =>
			Build.Object(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());

		static Button UiButton(string name, Transform parent, Action onClick = null)
		{
			var button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
			if (onClick != null)
				button.onClick.AddListener(() => onClick());
			return button;
		}

		static GameObject BuildSniperHud(Transform root)
		{
			var hud = Child(root.gameObject, "_SniperHUD");
			var space = Ui("SniperHUDCameraSpace", hud.transform, typeof(Canvas));
			Ui("WeaponMesh", space.transform);
			Ui("ScopeMesh", space.transform, typeof(Animator));
			var canvas = Ui("HUDCanvas", hud.transform, typeof(Canvas));
			var overlay = Ui("SniperHUDOverlay", canvas.transform);
			var corner = Ui("RightCornerControls", overlay.transform);
			var fire = UiButton("FireButton", Ui("FirebuttonContainer", corner.transform).transform);
			var aimPanel = Ui("Aim Panel", Ui("AimPanel Container", corner.transform).transform);
			var startAim = UiButton("StartAimButton", aimPanel.transform);
			var stopAim = UiButton("StopAimButton", corner.transform);
			var clip = UiButton("ChangeClipButton", corner.transform);
			var breath = UiButton("HoldBreathButton", corner.transform, GameHelpers.StartHoldBreath);
			var night = UiButton("NightVisionButton", corner.transform);
			var drone = UiButton("DeployDroneButton", overlay.transform);
			var zoomPanel = Ui("ZoomPanel", overlay.transform, typeof(RawImage));
			var zoomText = Ui("ZoomText", zoomPanel.transform, typeof(Text)).GetComponent<Text>();
			var top = Ui("TopPanel", overlay.transform);
			var bullets = Ui("BulletPanel", overlay.transform, typeof(Animator));
			for (int i = 1; i <= 15; i++)
				Ui("Bullet " + i, bullets.transform, typeof(Image));
			var zoom = Ui("ZoomSlider", overlay.transform, typeof(BoxCollider));
			zoom.layer = LayerMask.NameToLayer("UI");
			zoom.transform.position = HudCameraPosition + new Vector3(8f, 0f, 10f); // at the screen's right edge, half way up
			zoom.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
			Build.Add<ZoomHudKnob>(zoom, ("zoomImage", Ui("ZoomKnobImage", zoom.transform, typeof(RawImage)).GetComponent<RawImage>()));
			var reload = Ui("ReloadIndicator", overlay.transform);
			Ui("ReloadSlider", reload.transform, typeof(Slider));
			var reloadNag = Ui("ReloadNagArrow", overlay.transform);
			var nightNag = Ui("NightVisionNagArrow", overlay.transform);
			Ui("SoftBoostContainer", overlay.transform);
			Ui("CrossHair", overlay.transform, typeof(CrossHair)).GetComponent<CrossHair>().crosshairTexture = new System.Collections.Generic.List<Texture2D> { new Texture2D { width = 64, height = 64 } };
			Ui("MinigunHUDOverlay", canvas.transform);
			var sniperHud = Serialized(Build.Add<SniperHud>(hud, ("zoomText", zoomText), ("startAimButtonObject", startAim.gameObject), ("stopAimButtonObject", stopAim.gameObject),
				("deployDroneButtonObject", drone.gameObject), ("fireButtonObject", fire.gameObject), ("holdBreathButtonObject", breath.gameObject),
				("nightVisionButtonObject", night.gameObject), ("softBoostContainerObject", overlay.transform.Find("SoftBoostContainer").gameObject),
				("topPanelObject", top), ("bulletPanelObject", bullets), ("zoomSliderObject", zoom), ("reloadNagArrow", reloadNag), ("nightVisionNagArrow", nightNag),
				("holdBreathVignetteCurve", AnimationCurve.Linear(0f, 1.5f, 1f, 1f)), ("holdBreathButtonAlphaCurve", AnimationCurve.Linear(0f, 0.5f, 1f, 1f))));
			sniperHud.reloadIndicatorObject = reload;
			return hud;
		}

		// the HUD buttons call the rifle activator, as their persistent onClick calls do in the scene file
		static void WireHud(GameObject hud, SniperRifleActivator activator)
		{
			var overlay = hud.transform.Find("HUDCanvas/SniperHUDOverlay");
			var corner = overlay.Find("RightCornerControls");
			corner.Find("FirebuttonContainer/FireButton").GetComponent<Button>().onClick.AddListener(() => { activator.Fire(); activator.StopFire(); });
			corner.Find("AimPanel Container/Aim Panel/StartAimButton").GetComponent<Button>().onClick.AddListener(activator.StartAim);
			corner.Find("StopAimButton").GetComponent<Button>().onClick.AddListener(activator.StopAim);
			corner.Find("ChangeClipButton").GetComponent<Button>().onClick.AddListener(activator.ChangeClip);
		}

		static GameObject BuildPauseCanvas(Transform root, GameObject sniperCanvas, LoadingScreen loading)
		{
			var canvas = Ui("Pause Canvas", root, typeof(Canvas));
			var manager = canvas.AddComponent<MenuManager>();
			var pause = canvas.AddComponent<PauseGame>();
			var inGame = MenuPanel("InGameMenu", canvas.transform).gameObject;
			UiButton("PauseButton", inGame.transform, pause.Pause);
			var menu = MenuPanel("PauseMenu", canvas.transform).gameObject;
			UiButton("ResumeButton", menu.transform, pause.UnPause);
			UiButton("RestartButton", menu.transform, pause.Restart);
			UiButton("QuitButton", menu.transform, pause.Quit);
			Toggle smooth = UiToggle("SmoothToggle", menu.transform), direct = UiToggle("DirectToggle", menu.transform), hitman = UiToggle("HitmanToggle", menu.transform);
			foreach (var t in new[] { smooth, direct, hitman })
			{
				var toggle = t;
				toggle.onValueChanged.AddListener(_ => pause.ToggleCameraType(toggle));
			}
			var sense = UiSlider("SensitivitySlider", menu.transform);
			sense.onValueChanged.AddListener(_ => pause.ChangeCameraSensitivity(sense));
			var joystick = UiSlider("JoystickSlider", menu.transform);
			joystick.maxValue = 100f;
			joystick.onValueChanged.AddListener(_ => pause.ChangeJoystickRadius(joystick));
			var gunshipToggle = UiToggle("GunshipCameraToggle", menu.transform);
			var gunshipSense = UiSlider("GunshipSensitivitySlider", menu.transform);
			var energy = MenuPanel("popUpBuyEnergyMenu", canvas.transform, true).gameObject;
			UiButton("BuyEnergyButton", energy.transform, pause.BuyEnergy);
			UiButton("CloseButton", energy.transform, pause.CloseEnergyStore);
			UiButton("WatchAdButton", energy.transform, canvas.AddComponent<ShowAds>().ShowEnergyAd);
			energy.SetActive(false);
			var diamonds = Ui("GenericDiamondStore", canvas.transform);
			diamonds.SetActive(false);
			var effects = new[] { Build.Object("EnergyEffect1", canvas.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>(), Build.Object("EnergyEffect2", canvas.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			Serialized(manager);
			Build.Set(manager, "CurrentMenu", inGame.GetComponent<Menu>());
			Build.Set(pause, "pauseMenu", menu.GetComponent<Menu>());
			Build.Set(pause, "inGameMenu", inGame.GetComponent<Menu>());
			Build.Set(pause, "SniperAndMinigunCanvas", sniperCanvas);
			Build.Set(pause, "CanvasGunship", Ui("CanvasGunship", canvas.transform));
			Build.Set(pause, "gunShipCameraTypeToggle", gunshipToggle);
			Build.Set(pause, "gunShipCameraSenseSlider", gunshipSense);
			Build.Set(pause, "sniperCameraTypeToggleSmooth", smooth);
			Build.Set(pause, "sniperCameraTypeToggleDirect", direct);
			Build.Set(pause, "sniperCameraTypeToggleHitman", hitman);
			Build.Set(pause, "sniperCameraSenseSlider", sense);
			Build.Set(pause, "cameraJoystickSlider", joystick);
			Build.Set(pause, "popUpBuyEnergyMenu", energy.GetComponent<Menu>());
			Build.Set(pause, "genericDiamondStore", diamonds);
			Build.Set(pause, "energyEffects", effects);
			Build.Set(pause, "loadingScreen", loading);
			return canvas;
		}

		static readonly RuntimeAnimatorController PanelAnimator = new RuntimeAnimatorController().State("Closed").State("Open")
			.Transition("Closed", "Open", a => a.GetBool("IsOpen")).Transition("Open", "Closed", a => !a.GetBool("IsOpen"));

		// a Menu panel with a CanvasGroup: shown by the menu manager (an Animator with Open/Closed states switched by IsOpen), or a
		// pop-up shown by switching it on (no animator: interactable while active)
		static Menu MenuPanel(string name, Transform parent, bool popup = false)
		{
			var go = Ui(name, parent, typeof(CanvasGroup));
			if (!popup)
				go.AddComponent<Animator>().runtimeAnimatorController = PanelAnimator;
			return go.AddComponent<Menu>();
		}

		static Toggle UiToggle(string name, Transform parent)
		{
			var toggle = Ui(name, parent, typeof(Toggle)).GetComponent<Toggle>();
			toggle.graphic = Ui("Checkmark", toggle.transform, typeof(Image)).GetComponent<Image>();
			Ui("Label", toggle.transform, typeof(Text)).GetComponent<Text>().text = name;
			return toggle;
		}

		static Slider UiSlider(string name, Transform parent)
		{
			var slider = Ui(name, parent, typeof(Slider)).GetComponent<Slider>();
			slider.fillRect = Ui("Fill", slider.transform, typeof(Image)).GetComponent<RectTransform>();
			Ui("Label", slider.transform, typeof(Text)).GetComponent<Text>().text = name;
			return slider;
		}

		// the soldiers' animator: the stance changes the AI actions wait on, the hit reaction (its layer is the sixth the controller asks for)
		// and the root motion of the locomotion (Horizontal/Vertical), as the riflemen's
		static readonly RuntimeAnimatorController SoldierAnimator = Stance(Stance(new RuntimeAnimatorController().State("Base Layer.Standing.Idle"), "Crouching", "Crouch", "IsCrouching"), "Proning", "Prone", "IsProning")
			.State("HitReaction.Empty").State("HitReaction.TakeDamage", 0.4f)
			.Transition(null, "HitReaction.TakeDamage", a => a.GetBool("StartHitReaction"), 6).Transition("HitReaction.TakeDamage", "HitReaction.Empty", null, 6)
			.RootMotion(a => new Vector3(a.GetFloat("Horizontal"), 0f, a.GetFloat("Vertical")) * 3f);

		static RuntimeAnimatorController Stance(RuntimeAnimatorController c, string stance, string pose, string flag)
		{
			string down = "Base Layer." + stance + ".StandTo" + pose, idle = "Base Layer." + stance + ".Idle", up = "Base Layer." + stance + "." + pose + "ToStand";
			return c.State(down, 0.6f).State(idle).State(up, 0.6f).Transition("Base Layer.Standing.Idle", down, a => a.GetBool(flag)).Transition(down, idle, null)
				.Transition(idle, up, a => !a.GetBool(flag)).Transition(up, "Base Layer.Standing.Idle", null);
		}

		/// <summary>An AI soldier (Soldier2Controller with its behaviours: patrolling idle until alerted; combat starts idle, as no covers exist)
		/// with body-part colliders the bullets hit and, under a parent, a ragdoll; facing -z.</summary>
		public static GameObject BuildSoldier(Transform parent, string name, Vector3 position, TeamIdentifier.Team team)
		{
			var go = Build.Object(name, parent, typeof(Rigidbody), typeof(NavMeshAgent));
			go.transform.position = position;
			go.transform.rotation = Quaternion.LookRotation(Vector3.back);
			go.GetComponent<Rigidbody>().useGravity = false; // the stand-in physics has no ground contact: the agent keeps it on the ground
			go.AddComponent<Animator>().runtimeAnimatorController = SoldierAnimator;
			Build.Add<TeamIdentifier>(go, ("teamId", team));
			Build.Add<CharacterHealth>(go, ("health", 2f));
			var aimFrom = Build.Object("AimFrom", go.transform).transform;
			aimFrom.localPosition = new Vector3(0f, 1.5f, 0f);
			Serialized(Build.Add<MovementController>(go, ("aimFromTransform", aimFrom)));
			var soldier = Serialized(Build.Add<Soldier2Controller>(go, ("aimTransform", aimFrom), ("aimFromTransform", aimFrom), ("rifleTransform", aimFrom),
				("objectType", InteractiveObject.InteractiveObjectType.SOLDIER), ("attackTransform", aimFrom), ("headTransform", aimFrom),
				("startBehaviour", Soldier2BehaviourType.BEHAVIOUR_PATROL)));
			Build.Set(Field(typeof(Soldier2Controller), "combatBehaviour").GetValue(soldier), "startAction", tactical.characters.soldier2.actions.ActionType.COMBAT_IDLE);
			Build.Object("Muzzle", aimFrom);
			BodyPartCollider(go.transform, "Head", BodyPart.BodyPartId.BODYPART_HEAD, new Vector3(0f, 1.7f, 0f), new Vector3(0.25f, 0.25f, 0.25f));
			BodyPartCollider(go.transform, "UpperBody", BodyPart.BodyPartId.BODYPART_UPPER_BODY, new Vector3(0f, 1.3f, 0f), new Vector3(0.5f, 0.5f, 0.3f));
			BodyPartCollider(go.transform, "LowerBody", BodyPart.BodyPartId.BODYPART_LOWER_BODY, new Vector3(0f, 0.95f, 0f), new Vector3(0.45f, 0.25f, 0.3f));
			BodyPartCollider(go.transform, "UpperArm", BodyPart.BodyPartId.BODYPART_UPPER_ARM, new Vector3(0.35f, 1.35f, 0f), new Vector3(0.15f, 0.3f, 0.15f));
			BodyPartCollider(go.transform, "LowerArm", BodyPart.BodyPartId.BODYPART_LOWER_ARM, new Vector3(-0.35f, 1.05f, 0f), new Vector3(0.12f, 0.3f, 0.12f));
			BodyPartCollider(go.transform, "UpperLeg", BodyPart.BodyPartId.BODYPART_UPPER_LEG, new Vector3(0.12f, 0.6f, 0f), new Vector3(0.18f, 0.4f, 0.18f));
			BodyPartCollider(go.transform, "LowerLeg", BodyPart.BodyPartId.BODYPART_LOWER_LEG, new Vector3(-0.12f, 0.2f, 0f), new Vector3(0.15f, 0.4f, 0.15f));
			if (parent != null) // the body it leaves beside it in the scene (a prefab has no scene to hold one)
				Ragdoll(go);
			// its trigger (shots and sight lines pass) hands what enters it on to the soldier, which falls when a danger-layer object hits it
			var danger = Build.Object("DangerTrigger", go.transform, typeof(BoxCollider));
			danger.layer = 2;
			var dangerBox = danger.GetComponent<BoxCollider>();
			dangerBox.isTrigger = true;
			dangerBox.center = new Vector3(0f, 0.9f, 0f);
			dangerBox.size = new Vector3(0.6f, 1.8f, 0.6f);
			danger.AddComponent<RoutePhysicsEvent>().Receiver = soldier;
			return go;
		}

		static void BodyPartCollider(Transform soldier, string name, BodyPart.BodyPartId id, Vector3 center, Vector3 size)
		{
			var go = Build.Object(name, soldier, typeof(BoxCollider));
			go.transform.localPosition = center;
			go.GetComponent<BoxCollider>().size = size;
			Build.Add<BodyPart>(go, ("BodyPartType", id), ("objectType", InteractiveObject.InteractiveObjectType.BODYPART));
		}

		// the summary, loaded over the level (additively): its own camera and fader, the summary canvas with its texts, bars, screens and
		// buttons (objects named after the SummaryScreen fields they fill), the pop-ups and the rank animation
		static void BuildSniperSummary()
		{
			var camera = Build.Object("SummaryCamera", null, typeof(Camera));
			camera.tag = "MainCamera";
			var fader = Build.Object("_SummaryBlackScreen", null, typeof(Canvas), typeof(FullscreenFader));
			Build.Object("Image", fader.transform, typeof(Image));
			Build.Object("SummaryAndChestMusic", null, typeof(AudioSource));
			var canvas = Ui("SummaryCanvas", null, typeof(Canvas));
			var root = Ui("SummaryRoot", canvas.transform);
			var summary = canvas.AddComponent<tactical.menu.sniper.SummaryScreen>();
			Build.Set(summary, "mainCamera", camera.GetComponent<Camera>());
			Build.Set(summary, "popUpBuyEnergyMenu", MenuPanel("popUpBuyEnergyMenu", canvas.transform, true));
			var loading = MenuPanel("LoadingScreen", canvas.transform);
			Ui("Slider", loading.transform, typeof(Slider));
			Build.Set(summary, "loadingScreen", loading);
			var energy = canvas.transform.Find("popUpBuyEnergyMenu");
			UiButton("BuyEnergyButton", energy, summary.BuyEnergy);
			UiButton("CloseButton", energy, summary.CloseEnergyStore);
			var ads = canvas.AddComponent<ShowAds>();
			UiButton("WatchAdButton", energy, ads.ShowEnergyAd);
			energy.gameObject.SetActive(false);
			Build.Set(summary, "summaryRootGameObject", root);
			Build.Set(summary, "secretMeshes", new[] { 1, 2, 3 }.Select(i => Build.Object("SecretKey" + i, root.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>()).ToArray());
			Build.Set(summary, "secretBgs", new[] { 1, 2, 3 }.Select(i => Ui("SecretBackground" + i, root.transform, typeof(Image)).GetComponent<Image>()).ToArray());
			Build.Set(summary, "starsSprites", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() });
			Build.Set(summary, "gameObjectsToHideWhenSkippingSummary", new GameObject[0]);
			// the War Effort results sit on the wave screen, the rest on the summary root
			var wave = Ui("WaveScreen", root.transform);
			FillFromFields(summary, wave.transform, f => f.Name.ToLower().Contains("wave") || WaveResultFields.Contains(f.Name));
			summary.waveScreen = wave;
			FillFromFields(summary, root.transform);
			Ui("MissionTimeText", root.transform, typeof(Text));
			Ui("MissionFailureReasonText", root.transform, typeof(Text));
			summary.returningToMissionPanel.SetActive(false);
			foreach (var name in new[] { "genericDiamondStore", "WaveBailedPanelBronze", "WaveBailedPanelSilver", "WaveBailedPanelGold", "WaveBailedPanelPlatinum", "WaveDefeatedPanel" })
				((GameObject)Field(summary.GetType(), name).GetValue(summary)).SetActive(false);
			UiButton("RestartButton", root.transform, summary.OnRestartButtonPressed);
			UiButton("ContinueButton", root.transform, summary.OnContinueButtonPressed);
			((Button)Field(summary.GetType(), "watchAdButton").GetValue(summary)).onClick.AddListener(() => ads.ShowSummaryAd(summary));

			// the rank animation: as each rank comes in, its state's event shows the rank's text; in real time, as the summary stops time
			var ranks = Ui("LevelRank", root.transform, typeof(Animator));
			var rankAnimator = ranks.GetComponent<Animator>();
			rankAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
			var rankController = new RuntimeAnimatorController().State("Idle");
			for (int i = 1; i <= 3; i++)
			{
				int rank = i;
				rankController.State("Rank" + rank, 0.25f).Event("Rank" + rank, 0.5f, "activateRankText")
					.Transition(rank == 1 ? "Idle" : "Rank" + (rank - 1), "Rank" + rank, a => a.transform.Cast<Transform>().Count(t => t.name == "SummaryRank(Clone)") >= rank);
			}
			rankAnimator.runtimeAnimatorController = rankController;
			GameObject RankText(string name, string text)
			{
				var go = Ui(name, ranks.transform, typeof(Text));
				go.GetComponent<Text>().text = text;
				go.SetActive(false);
				return go;
			}
			Build.Add<LevelRankAnimationDistributer>(ranks, ("rankSpawnAnhor", ranks.transform), ("rankContainer", ranks), ("rankOffset", 40f), ("untilFirst", 0.5f), ("timePadding", 0.25f),
				("rankObject", Resources.Load<GameObject>("Menu/SummaryRank")), ("defeatObject", Resources.Load<GameObject>("Menu/SummaryDefeat")),
				("fullRankEffect", Resources.Load<GameObject>("Effects/SummaryFullRank")),
				("rank1", RankText("Rank1Text", "MISSION COMPLETE")), ("rank2", RankText("Rank2Text", "ALL OBJECTIVES")), ("rank3", RankText("Rank3Text", "ALL SECRETS")));

			// the summary tutorial: the narrator's lines, which the summary's subtitle manager shows in turn, started by the tutorial button
			BuildSubtitles(canvas.transform, null);
			var narrator = Ui("Narrator", root.transform, typeof(Image));
			var lines = new GameObject[3];
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = Ui("Subtitle" + (i + 1), narrator.transform);
				Build.Add<Subtitle>(lines[i], ("subtitles", new System.Collections.Generic.List<SubtitlePart> { new SubtitlePart { textTag = "SUMMARY_TUT_" + (i + 1), timeToShow = 3f } }));
				lines[i].SetActive(false);
			}
			narrator.SetActive(false);
			var tutorial = Build.Add<SummaryTutorial>(Build.Object("SummaryTutorial", root.transform), ("narrator", narrator), ("subtitles", lines));
			UiButton("TutorialButton", root.transform, tutorial.CheckOutTutorial);
		}

		static readonly string[] WaveResultFields = { "ExpEarnedText", "supplyDropText", "EnemyKilledText", "ExpearnedText", "ResultText", "SupplyText", "EnemyText" };

		/// <summary>Gives each still-empty object field of C (GameObject, a component, or an array of components; those WHICH picks) a new
		/// object under PARENT named after the field, as the scene file's references would.</summary>
		public static void FillFromFields(MonoBehaviour c, Transform parent, Func<FieldInfo, bool> which = null)
		{
			for (var type = c.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || (f.GetValue(c) is UnityEngine.Object o && o) || (f.GetValue(c) is Array a && a.Length > 0)
						|| (which != null && !which(f)))
						continue;
					var ft = f.FieldType;
					var name = char.ToUpperInvariant(f.Name[0]) + f.Name.Substring(1);
					if (ft == typeof(GameObject))
						f.SetValue(c, Ui(name, parent));
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Menu))
						f.SetValue(c, Ui(name, parent, ft).GetComponent(ft));
					else if (ft.IsArray && typeof(Component).IsAssignableFrom(ft.GetElementType()))
					{
						var items = Array.CreateInstance(ft.GetElementType(), 2);
						for (int i = 0; i < 2; i++)
							items.SetValue(Ui(name + (i + 1), parent, ft.GetElementType()).GetComponent(ft.GetElementType()), i);
						f.SetValue(c, items);
					}
				}
		}

		static FieldInfo Field(Type type, string name) => type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		/// <summary>Fills TARGET's serialized fields that are still null as Unity's serializer does for an object in a scene or prefab:
		/// serializable classes and structs get an instance (recursively), arrays and lists an empty one, strings "", curves an empty curve.</summary>
		public static T Serialized<T>(T target) where T : class
		{
			Fill(target, 0);
			return target;
		}

		static void Fill(object target, int depth)
		{
			if (target == null || depth > 7)
				return;
			for (var type = target.GetType(); type != null && type != typeof(object) && type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
						continue;
					var ft = f.FieldType;
					object value = f.GetValue(target);
					if (value == null)
					{
						if (ft == typeof(string)) value = "";
						else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
						else if (ft == typeof(AnimationCurve)) value = new AnimationCurve();
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) value = Activator.CreateInstance(ft);
						else if (Plain(ft) && ft.IsClass && !ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
						{
							value = Activator.CreateInstance(ft, true);
							Fill(value, depth + 1);
						}
						if (value != null)
							f.SetValue(target, value);
					}
					else if (Plain(ft) && !(value is IEnumerable))
					{
						Fill(value, depth + 1);
						if (ft.IsValueType)
							f.SetValue(target, value);
					}
				}
		}

		// a serializable type of the game's own (or a UnityEvent), not an engine object, primitive or system type
		static bool Plain(Type t)
		{
			if (!t.IsSerializable || t.IsPrimitive || t.IsEnum || typeof(UnityEngine.Object).IsAssignableFrom(t))
				return false;
			string ns = t.Namespace ?? "";
			return !ns.StartsWith("System") && (!ns.StartsWith("UnityEngine") || ns == "UnityEngine.Events");
		}
	}
}
