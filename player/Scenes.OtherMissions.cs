// The other mission types: the War Effort wave level (004, on the common sniper-level builder), the gunship level (005), the guided
// missile level (006), the predator drone level (007) and the missile summary scene the last two load.
using System.Collections.Generic;
using System.Linq;
using tactical.camera;
using tactical.gamemode;
using tactical.hud;
using tactical.menu;
using tactical.misc;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Each name is both the key a builder is registered under and, for the flight levels, the
		/// value OmFlightLevel compares to pick its music; WaveLevel is also handed to
		/// BuildSniperLevel, which passes it on to every content hook.
		/// </summary>
		public const string WaveLevel = "004SniperWaveWinterDayEA", GunshipLevel = "005GunshipValley", MissileLevel = "006MissileHarbor",
			PredatorLevel = "007PredatorMountain", MissileSummary = "MISSILE Summary Screen 001";
		// where the waves come from (ahead of the player, on the ground; a soldier or corpse on a point keeps it busy) and where supplies drop
		public static readonly Vector3[] WaveSpawnPoints = Enumerable.Range(0, 16).Select(i => new Vector3(-21f + 6f * (i % 8), GroundY + 0.05f, 60f + 5f * (i % 3) + 20f * (i / 8))).ToArray();
		/// <summary>
		/// Each point becomes a transform "SupplyPoint1", "SupplyPoint2" under the
		/// SupplyDropManager, in array order, at ground height with no offset.
		/// </summary>
		public static readonly Vector3[] SupplyPoints = { new Vector3(-5f, GroundY, 40f), new Vector3(5f, GroundY, 45f) };
		/// <summary>
		/// Sets how many narrator subtitle objects the wave level builds; the tags run from
		/// "warEffortTutorial01" to "warEffortTutorial15", since the index is formatted with two
		/// digits.
		/// </summary>
		public const int WaveTutorialLines = 15;

		/// <summary>
		/// Pairs each scene-name constant with its builder; the five Build methods below are
		/// reached only through these registrations.
		/// </summary>
		static partial void RegisterOtherMissions()
		{
			EngineHost.RegisterScene(WaveLevel, BuildWaveLevel);
			EngineHost.RegisterScene(GunshipLevel, BuildGunshipLevel);
			EngineHost.RegisterScene(MissileLevel, BuildMissileLevel);
			EngineHost.RegisterScene(PredatorLevel, BuildPredatorLevel);
			EngineHost.RegisterScene(MissileSummary, BuildMissileSummary);
		}

		// ---- War Effort waves: the sniper level without enemies or objective, plus the wave controller, its HUD and menus, supply drops, tutorial
		static void BuildWaveLevel()
		{
			// An empty array rather than null, because null would fall back to SniperLevelSoldiers
			// through the ??= in BuildSniperLevel. With killObjective false no KillAllObjective
			// exists, and with no intro the Subtitles canvas holds only its manager. Clips (4) and
			// player health (5) keep their defaults.
			var root = BuildSniperLevel(WaveLevel, false, soldiers: new Vector3[0], killObjective: false);
			// BuildSniperLevel creates WaveCanvas through Child, so it is inactive, and everything
			// added to it below waits for SceneCommon to switch it on.
			var canvas = root.transform.Find("WaveCanvas");
			var banner = Ui("WaveBanner", canvas, typeof(Image));
			// The banner's wave caption scrolls via ScrollText.
			Build.Add<ScrollText>(Ui("CurrentWaveText", banner.transform, typeof(Text)));
			// Three plain Text objects directly under the canvas; nothing here assigns them to a
			// component.
			foreach (var name in new[] { "CashAmountText", "DiamondsAmountText", "TechPointsAmountText" })
				Ui(name, canvas, typeof(Text));

			// The game mode sits on the inactive canvas, and its fields are set by name. It needs
			// to exist first, because the buttons below bind its methods.
			var mode = Build.Add<WaveGameMode>(canvas.gameObject, ("goldAwarded", new[] { 50, 100, 200, 400 }), ("startExperience", 100f), ("experiencePerWave", 1f), ("experiencePerChapter", 1f));
			canvas.gameObject.AddComponent<ShowAds>().zoneId = "bailoutVideo";
			// The BailOutButton press runs ShowBailOutMenu first and PlayBailOutSound second.
			var bailPanel = Ui("BailoutPanel", canvas);
			var bailButton = UiButton("BailOutButton", bailPanel.transform, () => { mode.ShowBailOutMenu(); mode.PlayBailOutSound(); });
			// The arrow starts hidden.
			Ui("BailOutArrow", bailPanel.transform, typeof(Image)).SetActive(false);
			var offer = Ui("OfferMenu", canvas);
			UiButton("BailOutButton", offer.transform, mode.BailOutNow);
			// The offer menu passes 1.25 to ShowAdForBailOut, while the defeat menu's ad button
			// passes 0.5 to the same call.
			UiButton("WatchAdButton", offer.transform, () => mode.ShowAdForBailOut(1.25f));
			UiButton("CloseButton", offer.transform, mode.CancelBailOut);
			var defeat = Ui("DefeatMenu", canvas);
			UiButton("ContinueButton", defeat.transform, mode.Continue);
			// GiveUp receives 0.5 as its argument.
			UiButton("GiveUpButton", defeat.transform, () => mode.GiveUp(0.5f));
			UiButton("WatchAdButton", defeat.transform, () => mode.ShowAdForBailOut(0.5f));
			// The reward panel carries an Animator and a single Text child.
			var reward = Ui("RewardMenu", canvas, typeof(Animator));
			Ui("Text", reward.transform, typeof(Text));
			// Ui always adds a RectTransform, so this GetComponent finds one on the bail-out
			// button.
			Build.Set(mode, "bailoutButton", bailButton.GetComponent<RectTransform>());
			// The whole offer panel is stored as the mode's bailoutMenu, not a Menu component.
			Build.Set(mode, "bailoutMenu", offer);
			// The damage burst gets both an Image and an Animator, and only the Animator is
			// stored.
			Build.Set(mode, "damageBurstImage", Ui("DamageBurst", canvas, typeof(Image), typeof(Animator)).GetComponent<Animator>());

			// the spawn points (the last one joins from wave 2 on) and the wave controller
			var points = new List<WaveSpawnPoint>();
			// The prefab is loaded once and shared by every spawn point's single WavePrefabs
			// entry.
			var soldier = Resources.Load<GameObject>(Prefabs.WaveSoldier);
			// Runs 16 times. For example, i = 9 gives "WaveSpawnPoint10" at x = -21 + 6·1 = -15
			// and z = 60 + 5·0 + 20·1 = 80.
			for (int i = 0; i < WaveSpawnPoints.Length; i++)
			{
				var p = Build.Object("WaveSpawnPoint" + (i + 1), root.transform).AddComponent<WaveSpawnPoint>();
				p.transform.position = WaveSpawnPoints[i];
				// Faces -z, back toward the camera at the origin, as BuildSoldier turns its
				// soldiers.
				p.transform.rotation = Quaternion.LookRotation(Vector3.back);
				p.wavePrefabs = new[] { new WavePrefabs { gameObject = soldier, pointValue = 1 } };
				// An empty array, so the vehicle path is never null.
				p.vehiclePath = new GameObject[0];
				// List order follows the array index, so points[points.Count - 1] is
				// WaveSpawnPoint16 at (21, GroundY + 0.05, 80).
				points.Add(p);
			}
			// Created with no parent, so the controller sits at the scene's top level rather than
			// under the level root.
			var waves = Build.Object("EnemyWaveController");
			// The only wave activation hands the last spawn point's object to the controller, with
			// wave number 2.
			Build.Add<EnemyWaveController>(waves, ("spawnPoints", points.ToArray()), ("engagePlayerDistance", 120f),
				("waveActivations", new[] { new WaveActivation { objectToActivate = points[points.Count - 1].gameObject, activateAtWaveNum = 2 } }));

			// supply drops, and the War Effort tutorial's narrator and subtitles on the same object
			var drops = Build.Object("SupplyDropManager", root.transform);
			// The Select index names the drop points, and each point is parented under the manager
			// before its transform is collected.
			Build.Add<SupplyDropManager>(drops, ("dropPoints", SupplyPoints.Select((p, i) => { var d = Build.Object("SupplyPoint" + (i + 1), drops.transform); d.transform.position = p; return d.transform; }).ToArray()));
			// This finds the canvas that BuildSubtitles added under the level root, where the
			// SubtitleManager lives.
			var subtitles = root.transform.Find("Subtitles");
			// The narrator image starts hidden; WarEffortTutorial receives it below.
			var narrator = Ui("Narrator", subtitles, typeof(Image));
			narrator.SetActive(false);
			var lines = new GameObject[WaveTutorialLines];
			for (int i = 0; i < lines.Length; i++)
			{
				// With i = 0 the tag is "warEffortTutorial01", and the same string names the voice
				// clip under Sounds/Narrator.
				string tag = "warEffortTutorial" + (i + 1).ToString("00");
				lines[i] = Build.Object("TutorialSubtitle" + (i + 1), drops.transform);
				// Each line is a one-part Subtitle shown for 2.5 s.
				Build.Add<Subtitle>(lines[i], ("subtitles", new List<SubtitlePart> { new SubtitlePart { textTag = tag, timeToShow = 2.5f, soundClip = Resources.Load<AudioClip>("Sounds/Narrator/" + tag) } }));
				// All lines start inactive.
				lines[i].SetActive(false);
			}
			// The tutorial sits on the same object as the SupplyDropManager and gets the narrator
			// plus all 15 lines in order.
			Build.Add<WarEffortTutorial>(drops, ("narrator", narrator), ("subtitles", lines));
		}

		// ---- Gunship: the gunship circles the valley with the camera and its three cannons; enemies gather at the centre, the VIP cars
		// the tracker watches stand aside. The objective: kill the enemies; it fails when every VIP car is lost.
		public static readonly Vector3[] GunshipEnemies = { new Vector3(0f, 0f, 0f), new Vector3(3f, 0f, 2f), new Vector3(-2f, 0f, -3f) };
		/// <summary>
		/// y = 0.75 is half the cars' 1.5 collider height, so each box rests on the ground's top
		/// face at y 0. The cars are spaced 6 apart in x.
		/// </summary>
		public static readonly Vector3[] GunshipVips = { new Vector3(40f, 0.75f, 30f), new Vector3(46f, 0.75f, 30f), new Vector3(52f, 0.75f, 30f) };
		public static readonly Vector3 GunshipCameraOffset = new Vector3(0f, 150f, -150f);

		static void BuildGunshipLevel()
		{
			// The box is 1 unit thick and centred at y -0.5, so its top face is at y 0, where the
			// enemies and cars stand.
			var ground = Build.Object("Terrain", null, typeof(BoxCollider));
			ground.layer = LayerMask.NameToLayer("Terrain");
			ground.GetComponent<BoxCollider>().size = new Vector3(2000f, 1f, 2000f);
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			// The EventSystem lets the HUD and pause buttons receive input.
			Build.Object("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem));
			OmMusic("GunshipMission");

			var root = Build.Object("Level");
			// SceneCommon on the root is told this is a gunship scene.
			Build.Add<tactical.scene.SceneCommon>(root, ("sceneType", tactical.scene.SceneCommon.SceneType.SCENE_GUNSHIP));
			// Built with Ui rather than Child, so the gunship HUD is active from the start.
			var hud = Ui("_CanvasGunShip", root.transform, typeof(Canvas));
			// the hold-to-fire button: GunShip listens to its press, hold and release
			UiButton("FireButton", hud.transform).gameObject.AddComponent<UnityEngine.UI.Extensions.UISelectableExtension>();
			// Each calibre gets four objects; "40", for example, yields SwitchGun40, Activated40,
			// 40mmHud and Text40 reading "40mm". No listener is attached here.
			foreach (var gun in new[] { "25", "40", "105" })
			{
				UiButton("SwitchGun" + gun, hud.transform);
				Ui("Activated" + gun, hud.transform, typeof(Image));
				Ui(gun + "mmHud", hud.transform, typeof(Image));
				Ui("Text" + gun, hud.transform, typeof(Text)).GetComponent<Text>().text = gun + "mm";
			}
			Child(root, "_SniperHUD");
			CommonManagers(root);
			// Made with Build.Object instead of Child, so this player object stays active and its
			// fields are not filled by Serialized.
			Build.Object("_SniperGamePlayer", root.transform, typeof(tactical.gamemode.sniper.SniperGamePlayer));
			// An inactive object with no component.
			Child(root, "_SniperGameMode");
			// Child leaves the game mode inactive and fills its null serialized fields.
			var mode = Child(root, "_GunshipGameMode", typeof(tactical.gamemode.sniper.GunshipGameMode));
			foreach (var boost in new[] { "SoftBoostActivationSniper", "SoftBoostActivationMinigun", "SoftBoostActivationGunship" })
				Child(root, boost);
			PollingStations(root.transform);
			// The loading screen lives under its own top-level canvas and starts inactive.
			var loading = Ui("LoadingScreen", Ui("LoadingCanvas", null, typeof(Canvas)).transform, typeof(LoadingScreen));
			Ui("Slider", loading.transform, typeof(Slider));
			loading.SetActive(false);
			Build.Set(mode.GetComponent<tactical.gamemode.sniper.GunshipGameMode>(), "loadingScreen", loading.GetComponent<LoadingScreen>());
			// The pause canvas gets the _SniperHUD placeholder as its sniper/minigun canvas and
			// shares the mode's loading screen.
			var pause = BuildPauseCanvas(root.transform, root.transform.Find("_SniperHUD").gameObject, loading.GetComponent<LoadingScreen>()).GetComponent<PauseGame>();
			// This replaces the placeholder "CanvasGunship" that BuildPauseCanvas assigned with
			// the real gunship HUD.
			Build.Set(pause, "CanvasGunship", hud);
			// BuildPauseCanvas creates the gunship toggle and slider without listeners, so they
			// are wired here. The paths must match the names it uses. Each listener ignores the
			// new value and passes the control itself.
			var gunshipToggle = root.transform.Find("Pause Canvas/PauseMenu/GunshipCameraToggle").GetComponent<Toggle>();
			gunshipToggle.onValueChanged.AddListener(_ => pause.ToggleGunshipCameraType(gunshipToggle));
			var gunshipSense = root.transform.Find("Pause Canvas/PauseMenu/GunshipSensitivitySlider").GetComponent<Slider>();
			gunshipSense.onValueChanged.AddListener(_ => pause.ChangeGunshipCameraSensitivity(gunshipSense));

			// the gunship: a pivot turning over the valley; the camera on it carries the gunship and its cannons (they fire along its view)
			var pivot = Build.Object("GunshipPivot");
			// The pivot turns about the world up axis at speed 2, carrying the camera and
			// everything on it around the valley.
			Build.Add<RotateObject>(pivot, ("rotationSpeed", 2f), ("rotationAxis", Vector3.up));
			// The camera is a child of the pivot, so its localPosition is the offset from the
			// pivot.
			var camera = Build.Object("Main Camera", pivot.transform, typeof(Camera), typeof(AudioSource));
			camera.tag = "MainCamera";
			camera.transform.localPosition = GunshipCameraOffset;
			camera.transform.rotation = Quaternion.LookRotation(-GunshipCameraOffset);
			// The enum value is parsed by name from the field's own type; Enum.Parse throws if
			// that type has no SCENE_GUNSHIP.
			Build.Add<SetResolution>(camera, ("sceneType", System.Enum.Parse(Field(typeof(SetResolution), "sceneType").FieldType, "SCENE_GUNSHIP")));
			// The controller starts in the gunship state. Serialized fills its null serialized
			// fields before gunShipProperties is overwritten.
			var controller = Serialized(Build.Add<CameraController>(camera, ("initialState", CameraStateType.STATE_GUN_SHIP)));
			Build.Set(controller, "gunShipProperties", new CameraGunShipState.GunShipProperties { yawLimit = 45f, pitchMin = 20f, pitchMax = 80f, touchSpeed = 100f });
			// The arguments are the time between shots, projectile speed, damage, damage area and
			// camera FOV. The 25 mm fires every 0.1 s for 1 damage over area 3, while the 105 mm
			// fires every 3 s for 10 damage over area 12 at FOV 40.
			OmCannon<tactical.objects.weapons.GunShipCannon25>(camera, tactical.objects.weapons.GunshipCannonType.MM25, 0.1f, 800f, 1f, 3f, 10f, "gunship_25mm");
			OmCannon<tactical.objects.weapons.GunShipCannon40>(camera, tactical.objects.weapons.GunshipCannonType.MM40, 0.5f, 600f, 3f, 6f, 20f, "gunship_40mm");
			OmCannon<tactical.objects.weapons.GunShipCannon105>(camera, tactical.objects.weapons.GunshipCannonType.MM105, 3f, 400f, 10f, 12f, 40f, "gunship_105mm");
			// The GunShip component shares the camera object with the three cannons.
			camera.AddComponent<tactical.objects.vehicles.GunShip>();
			camera.AddComponent<tactical.gamemode.gunship.GunshipZoomHelper>();

			// enemies at the centre, the VIP cars aside (tracked by the voice lines), a chopper raising dust, a zone where the radio goes quiet
			var enemies = Build.Object("Enemies", root.transform);
			// Enemies stand at y 0 on the ground top. BuildSoldier gives each a ragdoll because a
			// parent is passed, and OmTag then tags every one of its colliders "Enemy".
			for (int i = 0; i < GunshipEnemies.Length; i++)
				OmTag(BuildSoldier(enemies.transform, "EnemySoldier" + (i + 1), GunshipEnemies[i], tactical.misc.TeamIdentifier.Team.TEAM_ENEMY), "Enemy");
			var vips = new List<GameObject>();
			for (int i = 0; i < GunshipVips.Length; i++)
			{
				// Each car is a 2 × 1.5 × 4 box tagged "Friendly" with 3 health.
				var car = Build.Object("VipCar" + (i + 1), root.transform, typeof(BoxCollider));
				car.tag = "Friendly";
				car.transform.position = GunshipVips[i];
				car.GetComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
				Serialized(Build.Add<tactical.objects.vehicles.VehicleHealth>(car, ("health", 3f)));
				vips.Add(car);
			}
			// The tracker and the failure condition both receive the same three cars.
			Build.Add<GunshipMissionTracker>(Build.Object("_GunshipMissionTracker", root.transform), ("friendliesToTrack", vips));
			var chopper = Build.Object("Chopper", root.transform);
			chopper.transform.position = new Vector3(-40f, 15f, 20f);
			Build.Add<ChopperGroundDust>(chopper, ("DustEffect", Resources.Load<GameObject>("Effects/ChopperDust")));
			// The trigger spans x -50..-30, y 0..10 and z 10..30, beneath the chopper at height
			// 15.
			var quiet = Build.Object("RadioSilenceZone", root.transform, typeof(BoxCollider));
			quiet.GetComponent<BoxCollider>().isTrigger = true;
			quiet.GetComponent<BoxCollider>().size = new Vector3(20f, 10f, 20f);
			quiet.transform.position = new Vector3(-40f, 5f, 20f);
			Build.Add<SoundEffectBanTrigger>(quiet, ("banSounds", true));

			var objective = Build.Object("GunshipObjective", root.transform);
			// Completing this objective ends the game and is worth 3 stars.
			Build.Add<tactical.objectivesystem.BaseObjective>(objective, ("objectiveId", 0), ("completeEndsGame", true), ("objectiveDescription", "Destroy the enemy squad"), ("worthStars", 3));
			Build.Add<tactical.objectivesystem.activation.StartupObjectiveActivation>(objective);
			// killCount is 3, the length of GunshipEnemies.
			Build.Add<tactical.objectivesystem.completion.KillCountObjectiveCompletion>(objective, ("killCount", GunshipEnemies.Length));
			// Both the objects to evaluate and the count come from vips: 3 cars, count 3.
			Build.Add<tactical.objectivesystem.failure.ObjectStateObjectiveFailure>(objective, ("evaluationObjectArray", vips.ToArray()), ("numObjectsToComplete", vips.Count));
			// Only the debug hook runs for this level, not the other content hooks
			// BuildSniperLevel calls.
			AddLevelDebug(GunshipLevel, root);
		}

		/// <summary>
		/// Every cannon shares the impact effect, the shell prefab and the "gunship_impact" sound.
		/// Only the calibre, timings, damage, FOV and fire sound differ.
		/// </summary>
		static void OmCannon<T>(GameObject gunship, tactical.objects.weapons.GunshipCannonType type, float rate, float speed, float damage, float area, float fov, string sound) where T : tactical.objects.weapons.GunShipCannon =>
			Build.Add<T>(gunship, ("gunType", type), ("timeBetweenShots", rate), ("projectileSpeed", speed), ("damageAmount", damage), ("damageArea", area), ("cameraFov", fov),
				("particleImpact", Resources.Load<GameObject>("Effects/GunshipImpact")), ("projectileEffect", Resources.Load<GameObject>(Prefabs.GunshipShell)),
				("fireSound", sound), ("impactSound", "gunship_impact"));

		// the cannons' area damage finds soldiers by their colliders' tag
		static void OmTag(GameObject soldier, string tag)
		{
			// Passing true includes inactive children. Every collider found, body parts and the
			// DangerTrigger included, has its tag overwritten.
			foreach (var c in soldier.GetComponentsInChildren<Collider>(true))
				c.gameObject.tag = tag;
		}

		/// <summary>
		/// Built at the top level; the clip comes from Sounds/Music, loops and starts playing as
		/// soon as the scene is built. The volume is left at its default.
		/// </summary>
		static void OmMusic(string clip)
		{
			var music = Build.Object("Music", null, typeof(AudioSource), typeof(MusicController)).GetComponent<AudioSource>();
			music.clip = Resources.Load<AudioClip>("Sounds/Music/" + clip);
			music.loop = true;
			music.Play();
		}

		// ---- Missile and predator levels: the SceneCommon root of a SCENE_MISSILE level over the terrain, and its camera
		static GameObject OmFlightLevel(string scene, out CameraController controller)
		{
			var ground = Build.Object("Terrain", null, typeof(BoxCollider));
			ground.layer = LayerMask.NameToLayer("Terrain");
			// The ground is twice the gunship level's width, with its top face at y 0.
			ground.GetComponent<BoxCollider>().size = new Vector3(4000f, 1f, 4000f);
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			Build.Object("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem));
			// Any name other than MissileLevel, PredatorLevel included, gets the predator music.
			OmMusic(scene == MissileLevel ? "MissileMission" : "PredatorMission");
			var root = Build.Object("Level");
			// Both flight levels mark their root SCENE_MISSILE.
			Build.Add<tactical.scene.SceneCommon>(root, ("sceneType", tactical.scene.SceneCommon.SceneType.SCENE_MISSILE));
			CommonManagers(root);
			// Unlike the sniper level's, this _CameraShake child has no component.
			Child(root, "_CameraShake");
			PollingStations(root.transform);
			// The camera is created with no parent and no position; each caller sets its position,
			// initial state and state properties through the returned controller.
			var camera = Build.Object("Main Camera", null, typeof(Camera));
			camera.tag = "MainCamera";
			controller = Serialized(camera.AddComponent<CameraController>());
			return root;
		}

		/// <summary>
		/// The missile starts 50 above the origin.
		/// </summary>
		static readonly Vector3 MissileStart = new Vector3(0f, 50f, 0f);
		/// <summary>
		/// Their centre works out to (0, 1, 202): x = (-6 + 6)/2, z = (200 + 204)/2.
		/// </summary>
		public static readonly Vector3[] MissileTargets = { new Vector3(-6f, 1f, 200f), new Vector3(6f, 1f, 204f) };

		// ---- Guided missile: the missile with its sensors and HUD flies at the ships in the harbour; the camera follows it, then tours the hit
		static void BuildMissileLevel()
		{
			var root = OmFlightLevel(MissileLevel, out var controller);
			var camera = controller.GetComponent<Camera>();
			// Sums the targets and divides by their count to get the centre used for aiming, the
			// TargetCenter marker and the view points.
			var center = MissileTargets.Aggregate(Vector3.zero, (a, b) => a + b) / MissileTargets.Length;
			var missile = Build.Object("Missile", null, typeof(Rigidbody), typeof(CapsuleCollider));
			missile.transform.position = MissileStart;
			// The missile is pointed at the centre, along (0, -49, 202) from its start.
			missile.transform.rotation = Quaternion.LookRotation(center - MissileStart);
			var body = missile.GetComponent<Rigidbody>();
			// Kinematic and without gravity, so the physics engine does not move the missile on
			// its own.
			body.isKinematic = true;
			body.useGravity = false;
			var burners = new[] { Build.Object("Afterburner1", missile.transform, typeof(AudioSource)), Build.Object("Afterburner2", missile.transform, typeof(AudioSource)) };
			// The altitude check mask holds only the Terrain layer's bit, 1 << layer index.
			var m = Build.Add<tactical.objects.vehicles.missile.Missile>(missile, ("moveVelocity", 100f), ("orientationSpeed", new Vector3(40f, 40f, 40f)),
				("orientationAngularDampening", new Vector3(3f, 3f, 3f)), ("movementDisabled", false), ("altitudeCheckLayerMask", (LayerMask)(1 << LayerMask.NameToLayer("Terrain"))),
				("explosionRadius", 30f), ("explosionForce", 100f), ("explosionParticleSystemPrefab", Resources.Load<GameObject>("Effects/MissileExplosion")),
				("crashedParticleSystemPrefab", Resources.Load<GameObject>("Effects/MissileCrash")),
				("afterburner1", burners[0].GetComponent<AudioSource>()), ("afterburner2", burners[1].GetComponent<AudioSource>()));
			// A 25-radius trigger sphere; its sensor component gets no reference to the missile
			// here.
			var proximity = Build.Object("ProximitySensor", missile.transform, typeof(SphereCollider), typeof(tactical.objects.vehicles.missile.MissileProximitySensor));
			proximity.GetComponent<SphereCollider>().isTrigger = true;
			proximity.GetComponent<SphereCollider>().radius = 25f;
			// Keeps the default sphere radius, and is linked to the Missile component m.
			var collision = Build.Object("CollisionSensor", missile.transform, typeof(SphereCollider));
			collision.GetComponent<SphereCollider>().isTrigger = true;
			Build.Add<tactical.objects.vehicles.missile.MissileCollisionSensor>(collision, ("missile", m));

			// the targets (tagged for the missile, their centre tagged for the lock) and the view points the hit camera tours
			var targets = Build.Object("MissileTargets");
			for (int i = 0; i < MissileTargets.Length; i++)
			{
				// Each ship is a kinematic 6 × 4 × 20 box tagged "MissileTarget" with 1 health and
				// a damage scale of 0.05 per distance unit.
				var ship = Build.Object("TargetShip" + (i + 1), targets.transform, typeof(BoxCollider), typeof(Rigidbody));
				ship.tag = "MissileTarget";
				ship.transform.position = MissileTargets[i];
				ship.GetComponent<BoxCollider>().size = new Vector3(6f, 4f, 20f);
				ship.GetComponent<Rigidbody>().isKinematic = true;
				Build.Add<tactical.objects.MissileTarget>(ship, ("health", 1f), ("damageScalePerDistanceUnit", 0.05f));
			}
			// Created after the ships, so the Find on the next line returns this object.
			Build.Object("TargetCenter", targets.transform).tag = "MissileTargetCenter";
			targets.transform.Find("TargetCenter").position = center;
			var viewPoints = new List<CameraViewPoint>();
			// The first view point, at (40, 20, 170), looks along (-40, -19, 32) toward the
			// centre; each is held for 1 s.
			foreach (var at in new[] { new Vector3(40f, 20f, 170f), new Vector3(-40f, 12f, 240f) })
			{
				var vp = Build.Object("CameraViewPoint" + (viewPoints.Count + 1), targets.transform);
				vp.transform.position = at;
				vp.transform.rotation = Quaternion.LookRotation(center - at);
				viewPoints.Add(Build.Add<CameraViewPoint>(vp, ("duration", 1f)));
			}

			// the HUD: altitude, target distance, weapon status (minimal); target lock and warnings (extra); the rolling reticle and horizon
			var hudCanvas = Ui("MissileHud", null, typeof(Canvas));
			var minimal = Ui("Minimal", hudCanvas.transform);
			var extra = Ui("Extra", hudCanvas.transform);
			// The minimal group holds altitude, target distance and weapon status; the extra group
			// holds lock and warnings. The warning message passes empty strings for both states.
			var hud = Build.Add<tactical.hud.missile.MissileHud>(hudCanvas, ("minimalHudGroup", minimal), ("extraHudGroup", extra),
				("altitudeText", OmHudValue("AltitudeText", minimal.transform, "ALT ", " m")), ("distanceTargetText", OmHudValue("TargetDistanceText", minimal.transform, "TGT ", " m")),
				("weaponStatus", OmBlink("WeaponStatusText", minimal.transform, "ARMED", "SAFE")), ("targetLockText", OmBlink("TargetLockText", extra.transform, "LOCKED", "NO LOCK")),
				("warningText", OmBlink("WarningText", extra.transform, "WARNING", "")), ("warningMessage", OmBlink("WarningMessageText", extra.transform, "", "")));
			// The reticle and the horizon both follow the same missile, m.
			Build.Add<tactical.hud.missile.MissileHudRotateWithMissile>(Ui("Reticle", minimal.transform, typeof(Image)), ("missile", m));
			Build.Add<tactical.hud.missile.MissileHudRotateWithHorizon>(Ui("Horizon", extra.transform, typeof(Image)), ("missile", m));

			var mode = Build.Object("_MissileGameMode", root.transform);
			// Success needs 2 kills, one per target. The two TiltInput components sit on the mode
			// object, one for roll and one for pitch. The shot-down settings are a height
			// threshold of 100 and a time of 10.
			var gameMode = Build.Add<tactical.gamemode.missile.MissileGameMode>(mode, ("missile", m), ("killsForGameSuccess", MissileTargets.Length),
				("antiAirCannonPrefab", Resources.Load<GameObject>(Prefabs.AntiAirCannon)), ("rollTiltInput", mode.AddComponent<UnityStandardAssets.CrossPlatformInput.TiltInput>()),
				("pitchTiltInput", mode.AddComponent<UnityStandardAssets.CrossPlatformInput.TiltInput>()), ("heightThresholdShotDown", 100f), ("timeUntilShotDown", 10f));
			// The player component shares the mode object; neither passes through Serialized.
			mode.AddComponent<tactical.gamemode.missile.MissileGamePlayer>();

			Build.Set(controller, "initialState", CameraStateType.STATE_MISSILE_INFLIGHT);
			Build.Set(controller, "missileInFlightProperties", new CameraMissileInFlightState.MissileInFlightProperties { camera = camera, missile = m, followOffset = new Vector3(0f, 3f, -12f), lookOffset = new Vector3(0f, 0f, 30f), moveSpeed = 8f, lookSpeed = 8f });
			// Locking pulls the camera closer, to (0, 1.5, -6), with a transition speed of 2.
			Build.Set(controller, "missileLockTargetProperties", new CameraMissileLockTargetState.MissileLockTargetProperties { camera = camera, missile = m, followOffset = new Vector3(0f, 1.5f, -6f), lookOffset = new Vector3(0f, 0f, 40f), transitionSpeed = 2f, moveSpeed = 10f, lookSpeed = 10f });
			Build.Set(controller, "missileCrashedProperties", new CameraMissileCrashedState.MissileCrashedProperties { missileGameMode = gameMode, camera = camera, initialSpeed = 1f, drag = 3f });
			// After a hit, the camera tours the view points built above.
			Build.Set(controller, "missileExplodedProperties", new CameraMissileHitState.MissileHitProperties { missileGameMode = gameMode, camera = camera, missile = m, viewPoints = viewPoints });
			// This gives (0, 53, -12), 12 behind and 3 above the missile's start.
			camera.transform.position = MissileStart + new Vector3(0f, 3f, -12f);
			AddLevelDebug(MissileLevel, root);
		}

		/// <summary>
		/// Adds a Text child with a rounded-value display and the given prefix and postfix, e.g.
		/// "ALT " and " m".
		/// </summary>
		static tactical.hud.HudComponentRoundedValue OmHudValue(string name, Transform parent, string prefix, string postfix) =>
			Build.Add<tactical.hud.HudComponentRoundedValue>(Ui(name, parent, typeof(Text)), ("prefix", prefix), ("postfix", postfix));

		/// <summary>
		/// Each blinker toggles every 0.25 s and turns gray when inactive or off.
		/// </summary>
		static tactical.hud.HudComponentBlinkText OmBlink(string name, Transform parent, string on, string off) =>
			Build.Add<tactical.hud.HudComponentBlinkText>(Ui(name, parent, typeof(Text)), ("textToBlink", on), ("inactiveText", off), ("blinkInterval", 0.25f), ("inactiveAndOffColor", Color.gray));

		/// <summary>
		/// The drone starts 80 up; its camera begins at (0, 84, -15), the follow offset added.
		/// </summary>
		public static readonly Vector3 PredatorStart = new Vector3(0f, 80f, 0f);

		// ---- Predator drone: the drone flies over the mountains, the camera behind it; a mountain ridge ahead
		static void BuildPredatorLevel()
		{
			var root = OmFlightLevel(PredatorLevel, out var controller);
			// A kinematic body without gravity; the drone's own component moves it.
			var drone = Build.Object("Predator", null, typeof(Rigidbody), typeof(BoxCollider));
			drone.transform.position = PredatorStart;
			drone.GetComponent<Rigidbody>().isKinematic = true;
			drone.GetComponent<Rigidbody>().useGravity = false;
			drone.GetComponent<BoxCollider>().size = new Vector3(8f, 1f, 4f);
			drone.GetComponent<BoxCollider>().isTrigger = true; // Predator.OnTriggerEnter: it crashes into what it meets
			// Uses the missile's crash and explosion effects and the same speed and turning
			// values.
			var predator = Build.Add<tactical.objects.vehicles.Predator>(drone, ("moveVelocity", 100f), ("orientationSpeed", new Vector3(40f, 40f, 40f)),
				("orientationAngularDampening", new Vector3(3f, 3f, 3f)), ("movementDisabled", false), ("crashedParticleSystemPrefab", Resources.Load<GameObject>("Effects/MissileCrash")),
				("explosionParticleSystemPrefab", Resources.Load<GameObject>("Effects/MissileExplosion")));
			// The box spans y 0..120 and z 550..650, so it covers the drone's starting height of
			// 80.
			var ridge = Build.Object("MountainRidge", root.transform, typeof(BoxCollider));
			ridge.transform.position = new Vector3(0f, 60f, 600f);
			ridge.GetComponent<BoxCollider>().size = new Vector3(2000f, 120f, 100f);

			var mode = Build.Object("_PredatorGameMode", root.transform);
			// Sets a maximum height of 100, a 10 s shoot-down timer and 1 kill for success; the
			// height mask contains only the Terrain layer.
			Build.Add<tactical.gamemode.predator.PredatorGameMode>(mode, ("vehicle", predator), ("cameraController", controller), ("maximumHeight", 100f),
				("heightCheckLayerMask", (LayerMask)(1 << LayerMask.NameToLayer("Terrain"))), ("antiAirCannonPrefab", Resources.Load<GameObject>(Prefabs.AntiAirCannon)),
				("shootdownTimerMax", 10f), ("killsForSuccess", 1));
			mode.AddComponent<tactical.gamemode.predator.PredatorGamePlayer>();
			var camera = controller.GetComponent<Camera>();
			Build.Set(controller, "initialState", CameraStateType.STATE_PREDATOR);
			// The camera state gets the same game mode this method just added, fetched back from
			// the mode object.
			Build.Set(controller, "predatorProperties", new CameraPredatorState.PredatorProperties { camera = camera, vehicle = predator, predatorGameMode = mode.GetComponent<tactical.gamemode.predator.PredatorGameMode>(), followOffset = new Vector3(0f, 4f, -15f), lookOffset = new Vector3(0f, 0f, 30f), moveSpeed = 8f, lookSpeed = 8f });
			camera.transform.position = PredatorStart + new Vector3(0f, 4f, -15f);
			AddLevelDebug(PredatorLevel, root);
		}

		// the missile and predator summary: its camera, fader and a canvas (no script of its own reads the result)
		static void BuildMissileSummary()
		{
			// Tagged MainCamera so the summary scene has its own main camera.
			Build.Object("SummaryCamera", null, typeof(Camera)).tag = "MainCamera";
			var fader = Build.Object("_SummaryBlackScreen", null, typeof(Canvas), typeof(FullscreenFader));
			Build.Object("Image", fader.transform, typeof(Image));
			// The title canvas is top-level and holds one Text reading "Mission summary".
			Ui("Title", Ui("MissileSummaryCanvas", null, typeof(Canvas)).transform, typeof(Text)).GetComponent<Text>().text = "Mission summary";
		}
	}
}
