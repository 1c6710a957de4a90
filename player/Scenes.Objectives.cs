// What the sniper levels hold besides their kill objective: side objectives with their activation, completion and failure conditions,
// markers over the enemies and targets, the level scripting (notifiers and observers, triggers and timers) and the secrets the
// collector drone picks up. 001 (desert day): scan, radio tower, stay undetected, the informant; 002 (city night): the convoy, checkpoints.
using System;
using System.Collections.Generic;
using tactical.characters;
using tactical.characters.civilian;
using tactical.markersystem;
using tactical.misc;
using tactical.objectivesystem;
using tactical.objectivesystem.activation;
using tactical.objectivesystem.completion;
using tactical.objectivesystem.failure;
using tactical.objectivesystem.misc;
using tactical.objects.secrets;
using tactical.objects.vehicles;
using tactical.objects.vehicles.drone;
using tactical.triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		static partial void AddLevelObjectives(string scene, GameObject root)
		{
			if (scene != "001SniperDesertDay" && scene != "002SniperCityNight")
				return;
			bool night = scene == "002SniperCityNight";
			Build.Set(root.transform.Find("_MarkerSystem").GetComponent<MarkerSystem>(), "renderMode", night ? MarkerSystemRenderMode.RectMode : MarkerSystemRenderMode.CircleMode);
			var parameters = GameObject.Find("_SniperSceneParameters");
			if (!parameters.GetComponentInChildren<FollowTarget>())
				parameters.AddComponent<FollowTarget>();
			// a marker over each enemy soldier, the camera's pan target at its head; the first soldier is the officer
			Marker officer = null;
			foreach (Transform soldier in root.transform.Find("Enemies"))
			{
				At("AttackTransform", soldier, soldier.position + new Vector3(0f, 1.7f, 0f));
				var marker = AddMarker(soldier, 2.3f, MarkerTypes.MARKER_ENEMY_SOLDIER);
				officer ??= marker;
			}
			var objectives = Build.Object("Objectives", root.transform).transform;
			var drop = BuildSecrets(root.transform, new Vector3(night ? -12f : -10f, GroundY, night ? 40f : 35f), new Vector3(night ? 12f : 10f, GroundY, night ? 28f : 30f),
				new Vector3(night ? 4f : 3f, GroundY, night ? 20f : 22f));
			if (night)
				BuildCityNight(root.transform, objectives, drop);
			else
				BuildDesertDay(root.transform, objectives, drop, officer);
		}

		// 001: scan the officer, the radio tower (its notifier frees the supply drop), stay undetected or fall back, look at the extraction
		// point, keep the informant alive; a scout drone and a smoke signal on timers
		static void BuildDesertDay(Transform level, Transform objectives, GameObject supplyDrop, Marker officer)
		{
			var wreck = At("RadioWreck", level, new Vector3(-20f, GroundY + 0.5f, 90f));
			wreck.SetActive(false);
			var light = At("AlarmLight", level, new Vector3(-20f, GroundY + 9f, 90f), typeof(Light));
			var radioObserver = Observed("RadioObserver", level);
			Build.Add<ActivateOnNotified>(radioObserver, ("ListOfObjectsToActivate", new List<GameObject> { supplyDrop }), ("ListOfTimerToTheObjects", new List<float> { 1f }));
			Build.Add<DeactivateOnNotified>(radioObserver, ("ListOfObjectsToDeactivate", new List<GameObject> { light }), ("ListOfTimerToTheObjects", new List<float>()));
			var radio = Target("RadioTower", level, new Vector3(-20f, GroundY + 4f, 90f), new Vector3(2f, 8f, 2f), radioObserver);
			Build.Add<OnDisabled>(radio, ("activateList", new List<GameObject> { wreck }), ("deactivateList", new List<GameObject>()));
			AddMarker(radio.transform, 4.5f, MarkerTypes.MARKER_OBJECTIVE, "RADIO");

			var informant = Civilian("Informant", level, new Vector3(14f, GroundY, 45f));
			var extraction = At("ExtractionPoint", level, new Vector3(-25f, GroundY + 3f, 20f), typeof(BoxCollider));
			extraction.GetComponent<BoxCollider>().size = new Vector3(6f, 6f, 6f);
			AddMarker(extraction.transform, 1f, MarkerTypes.MARKER_OBJECTIVE, "EXTRACTION");

			var scan = Objective(objectives, "ScanOfficerObjective", 1, "Scan the enemy officer", state: true);
			Build.Add<StartupObjectiveActivation>(scan);
			Build.Add<ObjectMarkedObjectiveCompletion>(scan, ("evaluationMarkerList", new[] { officer }));
			var tower = Objective(objectives, "RadioTowerObjective", 2, "Destroy the radio tower", state: true);
			Build.Add<StartupObjectiveActivation>(tower);
			Build.Add<ObjectStateObjectiveCompletion>(tower, ("numObjectsToComplete", 1), ("evaluationObjectArray", new[] { radio }));
			var hidden = Objective(objectives, "UndetectedObjective", 3, "Stay undetected for 20 seconds", stars: 1);
			Build.Add<StartupObjectiveActivation>(hidden);
			Build.Add<TimedObjectiveCompletion>(hidden, ("duration", 20f));
			Build.Add<PlayerDetectedObjectiveFailure>(hidden);
			Build.Add<AlertObjectiveFailure>(hidden);
			var alive = Objective(objectives, "InformantObjective", 4, "Keep the informant alive", failEnds: true);
			var aliveState = Build.Object("InformantAlive", alive.transform);
			Build.Add<HPStateObjectiveFailure>(aliveState, ("obj", informant), ("minHealth", 1f));
			Build.Add<StartupObjectiveActivation>(alive);
			Build.Add<DisabledObjectiveCompletion>(alive);
			Build.Add<ObjectStateObjectiveFailure>(alive, ("evaluationObjectArray", new[] { aliveState }), ("numObjectsToComplete", 1));
			var look = Objective(objectives, "ExtractionObjective", 5, "Check the extraction point");
			Build.Add<CompletedObjectiveActivation>(look, ("objectiveId", 2));
			Build.Add<LookAtObjectiveCompletion>(look, ("evaluationCollider", extraction.GetComponent<Collider>()));
			Build.Add<TimedObjectiveFailure>(look, ("duration", 60f));
			var fallBack = Objective(objectives, "FallBackObjective", 6, "Stay in cover for 10 seconds");
			Build.Add<FailedObjectiveActivation>(fallBack, ("objectiveId", 3));
			Build.Add<TimedObjectiveCompletion>(fallBack, ("duration", 10f));

			var route = new GameObject[3];
			for (int i = 0; i < route.Length; i++)
				Build.Add<Waypoint>(route[i] = At("ScoutRoute" + (i + 1), level, new Vector3(-40f + 40f * i, 25f, 120f - 20f * i)), ("stopHereTime", 0f), ("maxTorque", 8f));
			var scout = At("ScoutDrone", level, new Vector3(-60f, 25f, 130f));
			Build.Add<FlyingVehicle>(scout, ("waypoints", route), ("maxVelocity", 8f));
			var smoke = At("SmokeSignal", level, new Vector3(30f, GroundY, 110f), typeof(ParticleSystem));
			var timers = Build.Object("Timers", level);
			Build.Add<ActivationByTime>(timers, ("objectsToActivate", new[] { new ActivationObjects { gameObject = scout, delayInSec = 5f } }));
			Build.Add<DeactivationByTime>(timers, ("objectsTodeActivate", new[] { new DeactivationObjects { gameObject = smoke, delayInSec = 10f } }));
		}

		// 002: sabotage the convoy (two sub-objectives; when both are done the camera warps to the rooftop and the supply drop comes), headshots only, a shot limit,
		// a manual objective, the informant's way to the safehouse and the checkpoint; the gate and the armored truck react to the generator;
		// the street's triggers (tunnel, mine, tripwire, roadblock, reinforcements, street light)
		static void BuildCityNight(Transform level, Transform objectives, GameObject supplyDrop)
		{
			var gate = Observed("Gate", level, typeof(Animator));
			Build.Add<SetBoolAnimationOnNotified>(gate, ("boolName", "Open"), ("ExpectedTriggerCount", 2));
			Build.Add<ActivateAnimationSequenceOnNotified>(gate, ("ExpectedTriggerCount", new[] { 1, 2 }));
			Build.Add<ActivateAnimationOnNotified>(gate);
			// once the generator is down it drives its road south past the road block
			var truck = Prefabs.VVehicle("ArmoredTruck", level, VGround(25f, 70f), Quaternion.LookRotation(Vector3.back), TeamIdentifier.Team.TEAM_ENEMY, 30f,
				VRoute(level, "TruckRoute", 200f, (VGround(25f, 30f), 0f, 8f)), InteractiveObject.InteractiveObjectType.TRUCK, 6f).gameObject;
			truck.AddComponent<Observer>();
			truck.tag = "Enemy";
			Build.Add<ActivateVehicleComponentOnNotified>(truck, ("waitForCount", true), ("ExpectedTriggerCount", 1), ("deacivateComponentOnStart", true));
			var generator = Target("Generator", level, new Vector3(-18f, GroundY + 1f, 75f), new Vector3(2f, 2f, 2f), gate, truck);
			var fuel = Target("FuelTruck", level, new Vector3(18f, GroundY + 1.5f, 85f), new Vector3(2.5f, 3f, 6f), gate);
			AddMarker(generator.transform, 2f, MarkerTypes.MARKER_OBJECTIVE, "GENERATOR");
			AddMarker(fuel.transform, 2.5f, MarkerTypes.MARKER_OBJECTIVE, "FUEL");
			var rooftop = At("Rooftop", level, new Vector3(15f, 12f, 10f));
			rooftop.transform.rotation = Quaternion.LookRotation(new Vector3(0f, GroundY, 80f) - rooftop.transform.position);
			var warp = Observed("CameraWarp", level);
			Build.Add<ActivateCameraWarpOnNotified>(warp, ("waitForCount", true), ("ExpectedTriggerCount", 1), ("warpLocation", rooftop), ("playerCam", GameObject.Find("Main Camera")));
			Build.Add<ActivateOnNotified>(warp, ("ListOfObjectsToActivate", new List<GameObject> { supplyDrop }), ("ListOfTimerToTheObjects", new List<float> { 4f }));
			var sabotaged = Build.Object("ConvoySabotaged", level);
			Build.Add<Notifier>(sabotaged, ("observers", new List<ObserverInfo> { new ObserverInfo { observer = warp.GetComponent<Observer>(), eventType = NotifierEvents.NOTIFIER_ENABLED } }));
			sabotaged.SetActive(false);

			var convoy = Objective(objectives, "ConvoyObjective", 1, "Sabotage the convoy", main: true);
			Build.Add<StartupObjectiveActivation>(convoy);
			Build.Add<SubObjectiveCompletion>(convoy, ("activationArray", new[] { sabotaged.transform }));
			int id = 2;
			foreach (var target in new[] { fuel, generator })
			{
				var sub = Objective(objectives, target.name + "Objective", id++, "Destroy the " + (target == fuel ? "fuel truck" : "generator"), parent: 1);
				Build.Add<SubObjectiveActivation>(sub);
				Build.Add<ObjectStateObjectiveCompletion>(sub, ("numObjectsToComplete", 1), ("evaluationObjectArray", new[] { target }));
			}
			var heads = Objective(objectives, "HeadshotsObjective", 4, "Headshots only");
			Build.Add<StartupObjectiveActivation>(heads, ("activationDelay", 8f));
			Build.Add<DisabledObjectiveCompletion>(heads);
			Build.Add<NoHeadshotKillObjectiveFailure>(heads);
			var shots = Objective(objectives, "ShotLimitObjective", 5, "Use no more than 10 shots");
			Build.Add<StartupObjectiveActivation>(shots, ("activationDelay", 8f));
			Build.Add<DisabledObjectiveCompletion>(shots);
			Build.Add<ShotCountObjectiveFailure>(shots, ("failShotCount", 11));
			var attention = Objective(objectives, "DiversionObjective", 6, "Draw the guards' attention");
			Build.Add<ManualObjectiveActivation>(attention);
			Build.Add<PlayerDetectedObjectiveCompletion>(attention);
			Build.Add<ManualObjectiveCompletion>(attention);
			Build.Add<ManualObjectiveFailure>(attention);
			Build.Add<TimedObjectiveFailure>(attention, ("duration", 60f));

			// the informant walks (root motion of the nav-agent walk) through the alley and the checkpoint into the safehouse, and back
			var informant = Civilian("Informant", level, new Vector3(-8f, GroundY, 30f));
			informant.AddComponent<Rigidbody>().useGravity = false;
			informant.AddComponent<CivilianHelper>(); // shot, he falls where he is
			informant.AddComponent<UnityEngine.AI.NavMeshAgent>();
			informant.AddComponent<Animator>().runtimeAnimatorController = NavTestAnimator;
			Build.Add<NavAgentMovementTest>(informant, ("moveSpeed", 0.4f), ("moveToTransform", Point(level, "InformantMoveTo", informant.transform.position)), ("lookAtTransform", Point(level, "InformantLookAt", informant.transform.position)),
				("waypointArray", new[] { Point(level, "InformantWaypoint1", Ground(-12f, 32f)), Point(level, "InformantWaypoint2", Ground(-22f, 34f)), Point(level, "InformantWaypoint3", Ground(-30f, 35f)) }));
			var safehouse = Zone("Safehouse", level, new Vector3(-30f, GroundY + 1.5f, 35f), new Vector3(4f, 3f, 4f));
			AddMarker(safehouse.transform, 1f, MarkerTypes.MARKER_OBJECTIVE, "SAFEHOUSE");
			// the armored truck driving past the road block starts the escort objective; an enemy at the checkpoint before him fails it
			var escort = Zone("SafehouseObjective", objectives, new Vector3(25f, GroundY + 1.5f, 45f), new Vector3(8f, 3f, 4f));
			Build.Add<BaseObjective>(escort, ("objectiveId", 7), ("isMainObjective", false), ("failEndsGame", false), ("objectiveDescription", "Get the informant to the safehouse"));
			Build.Add<TriggerObjectiveActivation>(escort, ("evaluationObject", truck));
			Serialized(Build.Add<TriggerObjectiveCompletion>(escort, ("numObjectsToComplete", 1), ("evaluationObjectArray", new[] { informant }), ("externalTrigger", safehouse.GetComponent<Collider>())));
			var checkpoint = Zone("CheckpointObjective", objectives, new Vector3(-22f, GroundY + 1.5f, 34f), new Vector3(2f, 3f, 6f));
			Build.Add<BaseObjective>(checkpoint, ("objectiveId", 8), ("isMainObjective", false), ("failEndsGame", false), ("objectiveDescription", "Get the informant through the checkpoint"));
			Build.Add<StartupObjectiveActivation>(checkpoint, ("activationDelay", 8f));
			Build.Add<DisabledObjectiveCompletion>(checkpoint);
			Build.Add<TriggerObjectiveFailure>(checkpoint, ("numObjectsToComplete", 1), ("trackedObjectTag", "Enemy"));
			Build.Add<CompleteObjectiveOnTrigger>(checkpoint, ("evaluationObjectList", new List<GameObject> { informant }), ("objectiveId", 8));

			Build.Add<TeleportGameObject>(Zone("Tunnel", level, new Vector3(35f, GroundY + 2f, 60f), new Vector3(6f, 4f, 4f))).destination = At("TunnelExit", level, new Vector3(35f, GroundY + 1.5f, 20f));
			var mine = Zone("Mine", level, new Vector3(30f, GroundY + 0.25f, 68f), new Vector3(3f, 0.5f, 3f));
			Serialized(Build.Add<VehicleHealth>(mine, ("health", 1f), ("radiusToDamageOnDeath", 6f), ("explosiveDamageToDealOnDeath", 40f)));
			Build.Add<MineTrigger>(mine).clip = Resources.Load<AudioClip>("Sounds/missile_explosion_combined");
			Build.Add<DetectPlayerTrigger>(Zone("Tripwire", level, new Vector3(-6f, GroundY + 0.5f, 78f), new Vector3(8f, 1f, 1f)));
			var roadblock = At("Roadblock", level, new Vector3(25f, GroundY + 1f, 40f), typeof(BoxCollider));
			var reinforcements = At("Reinforcements", level, new Vector3(-10f, GroundY, 95f));
			var streetLight = At("StreetLight", level, new Vector3(20f, GroundY + 5f, 50f), typeof(Light));
			var street = Zone("StreetTrigger", level, new Vector3(25f, GroundY + 1.5f, 50f), new Vector3(8f, 3f, 4f));
			Build.Add<ActivationTrigger>(street, ("objectsToActivate", new[] { new ActivationObject { gameObject = roadblock, delayInSec = 0.5f } }), ("tagThatActivates", "Enemy"));
			Build.Add<DeActivationTrigger>(street, ("objectsToDeActivate", new[] { streetLight }), ("colliderToThatTriggers", truck.GetComponent<Collider>()));
			Build.Add<ActivationTriggerByObject>(Zone("Alley", level, new Vector3(-12f, GroundY + 1.5f, 32f), new Vector3(3f, 3f, 3f)),
				("objectsToActivate", new[] { new ActivationObject { gameObject = reinforcements, delayInSec = 2f } }), ("objectsThatActivates", new[] { informant }));
		}

		/// <summary>The secrets: "_Secrets" (outside the level root, so it sees the summary) holds the SecretHelper with its observer, key
		/// counter, the collector drone and its waypoints; under LEVEL a crate hiding key 0 (shoot it open), the supply drop with key 1,
		/// inactive until the level's scripting switches it on (the drone picks it up at once), and a second crate with key 2. Returns the supply drop.</summary>
		static GameObject BuildSecrets(Transform level, Vector3 crateAt, Vector3 dropAt, Vector3 crate2At)
		{
			// the helper's Update runs before the drone's (it sees a delivered key destroyed)
			var helper = Build.Object("_Secrets", null, typeof(Observer), typeof(SecretHelper));
			var spawn = At("DroneSpawn", helper.transform, new Vector3(-8f, 4f, 4f));
			var deliver = At("DroneDeliver", helper.transform, new Vector3(-5f, 3f, 6f));
			var waypoints = Build.Object("DroneWaypoints", helper.transform);
			var controller = Build.Add<DroneWaypointController>(waypoints);
			foreach (var p in new[] { new Vector3(-5f, 4f, 6f), new Vector3(-15f, 8f, 35f), new Vector3(15f, 8f, 35f) })
				Serialized(Build.Add<DroneWaypoint>(At("Waypoint", waypoints.transform, p)));
			var drone = At("SecretDrone", helper.transform, spawn.transform.position, typeof(Rigidbody), typeof(SphereCollider));
			drone.layer = LayerMask.NameToLayer("Drone");
			drone.GetComponent<Rigidbody>().useGravity = false;
			Build.Add<TeamIdentifier>(drone, ("teamId", TeamIdentifier.Team.TEAM_FRIENDLY));
			Serialized(Build.Add<VehicleHealth>(drone, ("health", 10f)));
			Build.Add<SecretHoverEffect>(Build.Object("DroneBody", drone.transform, typeof(Animator), typeof(MeshRenderer)));
			Serialized(Build.Add<SecretDroneController>(drone, ("waypointController", controller), ("forceStrength", 8f), ("accelerationPerSec", 4f), ("timeTakenToPickUp", 1f),
				("flightYCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 2f), new Keyframe(1f, 0f))), ("objectType", InteractiveObject.InteractiveObjectType.DRONE), ("attackTransform", drone.transform), ("headTransform", drone.transform)));
			var secrets = helper.GetComponent<SecretHelper>();
			Build.Set(secrets, "uncoverSound", Resources.Load<AudioClip>("Sounds/secret"));
			Build.Set(secrets, "deliverSound", Resources.Load<AudioClip>("Sounds/reward_gained"));
			Build.Set(secrets, "spawnPoint", spawn.transform);
			Build.Set(secrets, "deliverPoint", deliver.transform);
			Build.Add<GainKeyOnNotified>(helper);
			Secret(level, "SecretCrate", 0, crateAt, false, true);
			Secret(level, "SecretCrate2", 2, crate2At, false, true);
			return Secret(level, "SecretSupplyDrop", 1, dropAt, true, false);
		}

		// a secret (tagged HiddenObject): child 0 the cover (shot open, it switches on child 1, whose ActivateDronePickup calls the drone), then the key
		static GameObject Secret(Transform level, string name, short id, Vector3 at, bool pickUpOnActive, bool activeOnStart)
		{
			var secret = At(name, level, at);
			secret.tag = "HiddenObject";
			var cover = At("Cover", secret.transform, at + new Vector3(0f, 0.5f, 0f), typeof(BoxCollider), typeof(MeshRenderer));
			var uncovered = Build.Object("Uncovered", secret.transform, typeof(ActivateDronePickup));
			uncovered.SetActive(false);
			Serialized(Build.Add<VehicleHealth>(cover, ("health", 1f), ("objectsToActivateOnDeath", new[] { uncovered })));
			var key = At("Key", secret.transform, at + new Vector3(0f, 0.2f, 0f), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(GiveKeyOnDestroy));
			key.GetComponent<Rigidbody>().isKinematic = true;
			key.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
			Build.Add<HiddenIdentifier>(secret, ("ID", id), ("key", key), ("pickUpOnActive", pickUpOnActive), ("activeOnStart", activeOnStart));
			return secret;
		}

		/// <summary>A Marker over TARGET (HEIGHT up) with its icon "MarkerIcon", whose button pans the camera to the target, and the scan meter.</summary>
		static Marker AddMarker(Transform target, float height, MarkerTypes type, string text = "")
		{
			var go = At("Marker", target, target.position + new Vector3(0f, height, 0f));
			var marker = Build.Add<Marker>(go, ("markerType", type), ("markerText", text), ("SliderCanvas", Resources.Load<GameObject>(Prefabs.MarkerScanMeter)));
			Ui("MarkerIcon", go.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(marker.StartPanToTarget);
			return marker;
		}

		static GameObject Objective(Transform under, string name, int id, string text, bool main = false, bool failEnds = false, int stars = 0, bool state = false, int parent = -1)
		{
			var go = Build.Object(name, under);
			Build.Add<BaseObjective>(go, ("objectiveId", id), ("parentObjectiveId", parent), ("isMainObjective", main), ("failEndsGame", failEnds), ("worthStars", stars),
				("includeStateInText", state), ("objectiveDescription", text));
			return go;
		}

		static GameObject At(string name, Transform parent, Vector3 position, params Type[] components)
		{
			var go = Build.Object(name, parent, components);
			go.transform.position = position;
			return go;
		}

		// a trigger volume
		static GameObject Zone(string name, Transform parent, Vector3 position, Vector3 size)
		{
			var box = At(name, parent, position, typeof(BoxCollider)).GetComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = true;
			box.gameObject.layer = 2; // Ignore Raycast: sight lines and shots pass through, as in the level files
			return box.gameObject;
		}

		// a shootable object (a box collider with one hit point) that notifies the OBSERVERS when it is destroyed (switched off)
		static GameObject Target(string name, Transform parent, Vector3 position, Vector3 size, params GameObject[] observers)
		{
			var go = At(name, parent, position, typeof(BoxCollider), typeof(MeshRenderer));
			go.GetComponent<BoxCollider>().size = size;
			Serialized(Build.Add<VehicleHealth>(go, ("health", 1f)));
			var infos = new List<ObserverInfo>();
			foreach (var o in observers)
				infos.Add(new ObserverInfo { observer = o.GetComponent<Observer>(), eventType = NotifierEvents.NOTIFIER_DEACTIVATED });
			Build.Add<Notifier>(go, ("observers", infos));
			return go;
		}

		static GameObject Observed(string name, Transform parent, params Type[] components)
		{
			var go = Build.Object(name, parent, components);
			go.AddComponent<Observer>();
			return go;
		}

		// a civilian: his body's collider (for the triggers he enters; shots pass it) and the hitboxes the rifle damages him through
		static GameObject Civilian(string name, Transform parent, Vector3 position)
		{
			var go = At(name, parent, position, typeof(BoxCollider), typeof(CharacterHealth));
			go.layer = 2;
			go.GetComponent<BoxCollider>().center = new Vector3(0f, 0.9f, 0f);
			go.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1.8f, 0.4f);
			Body(go.transform, 0, true);
			Build.Set(go.GetComponent<CharacterHealth>(), "health", 2f);
			Build.Add<CivilianController>(go, ("objectType", InteractiveObject.InteractiveObjectType.CIVILIAN), ("attackTransform", go.transform), ("headTransform", go.transform));
			return go;
		}
	}
}
