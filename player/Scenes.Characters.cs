// The characters of the sniper levels, under "Level/Characters", all within the rifle's view (25 degrees either side of ahead) and
// apart from the level's own enemies. Desert day (001): an enemy sniper walking to its post, a dodger, civilians and deer. City night
// (002): friendly riflemen with covers meeting an enemy patrol, two static sentries (one behind a wall), two scripted soldiers with their
// events, and off to the side the older squad soldiers with their trigger, the nav-agent test pair and the tactical game mode.
using System.Collections.Generic;
using System.Reflection;
using tactical.characters;
using tactical.characters.civilian;
using tactical.characters.dodger;
using tactical.characters.sniper;
using tactical.characters.soldier;
using tactical.characters.soldier2;
using tactical.eventsystem;
using tactical.eventsystem.enemyevents;
using tactical.gamemode;
using tactical.misc;
using tactical.objects.maptriggers;
using UnityEngine;
using UnityEngine.AI;
using MoveSpeed = tactical.characters.soldier2.actions.scripted.MoveToPositionAction.MovementSpeed;
using PatrolWaypoint = tactical.characters.soldier2.actions.patrol.PatrolAction.WaypointInfo;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// The two scene names AddLevelCharacters compares against; any other scene still gets an
		/// empty "Characters" object, because that object is built before the comparison.
		/// </summary>
		public const string CharactersDay = "001SniperDesertDay", CharactersNight = "002SniperCityNight";
		/// <summary>
		/// State paths shared by the rifleman animator's states, transitions, throw events and
		/// root-motion lookup; the root-motion lambda matches TurnL and TurnR by IsName, so a path
		/// changed in one place only would leave the turns without rotation.
		/// </summary>
		const string TurnL = "Base Layer.Standing.Static Rotation.Turn L 90", TurnR = "Base Layer.Standing.Static Rotation.Turn R 90", Throw = "Base Layer.Standing.ThrowGrenade";

		/// <summary>
		/// Builds the "Characters" child of root and fills it for the day or night scene; in the
		/// night branch OldSquad must run after Battle, because it gathers the friendly riflemen
		/// that Battle has already placed under the same parent.
		/// </summary>
		static partial void AddLevelCharacters(string scene, GameObject root)
		{
			// Every builder below receives this transform as its level parent, so all characters,
			// waypoints, covers and triggers end up beneath it.
			var t = Build.Object("Characters", root.transform).transform;
			if (scene == CharactersDay)
			{
				// The day builders share nothing but this parent, so their order only decides the
				// order of the children under "Characters".
				EnemySniper(t);
				Dodger(t);
				Civilians(t);
				Deer(t);
				// covers from the player beside the level's soldiers: alerted, they run there and fire from them
				var covers = Build.Object("Covers", t).transform;
				// A player cover is not COVER_FROM_ENEMY, so Cover puts its wall on the −z side;
				// PlayerCover1 at (4, 62) gets its wall at z 60.5, and its soldiers crouch while
				// PlayerCover2 leaves them standing.
				Cover(covers, "PlayerCover1", Ground(4f, 62f), CoverObject.TypeOfCover.COVER_FROM_PLAYER, true);
				Cover(covers, "PlayerCover2", Ground(-10f, 84f), CoverObject.TypeOfCover.COVER_FROM_PLAYER, false);
			}
			else if (scene == CharactersNight)
			{
				// the night level keeps few bodies: the corpse manager removes the oldest unseen one beyond three
				if (root.transform.Find("_CorpseDisposalManager")?.GetComponent<CorpseDisposalManager>() is CorpseDisposalManager corpses)
					corpses.maxCorpseCount = 3;
				// Battle has to come before OldSquad, whose TacticalGameMode lists the friendly
				// Soldier2Controllers found under the level at that moment.
				Battle(t);
				Sentries(t);
				ScriptedSoldiers(t);
				OldSquad(t);
			}
		}

		/// <summary>
		/// All placements share the height GroundY, so Ground(4f, 62f) gives (4, GroundY, 62);
		/// points above the ground add an offset to this.
		/// </summary>
		static Vector3 Ground(float x, float z) => new Vector3(x, GroundY, z);

		/// <summary>
		/// Sets the world position and rotation, so the result does not depend on the parent's
		/// transform.
		/// </summary>
		static void Place(Transform t, Vector3 position, Quaternion rotation)
		{
			t.position = position;
			t.rotation = rotation;
		}

		/// <summary>
		/// Creates a named empty child at a world position; a zero facing, the default, keeps the
		/// rotation the object was created with instead of passing a zero vector to LookRotation.
		/// </summary>
		static Transform Point(Transform parent, string name, Vector3 at, Vector3 facing = default)
		{
			var p = Build.Object(name, parent).transform;
			// The position is set after parenting and in world space, so later moves of the parent
			// carry the point along.
			p.position = at;
			if (facing != Vector3.zero)
				p.rotation = Quaternion.LookRotation(facing);
			return p;
		}

		// the riflemen's animator: the level soldiers' stances and hit reaction, standing turns on the facing angle, the grenade throw
		// with its two animation events, and the root motion of the locomotion (Horizontal/Vertical) and of the turns
		static readonly RuntimeAnimatorController RiflemanAnimator = Stance(Stance(new RuntimeAnimatorController().State("Base Layer.Standing.Idle"), "Crouching", "Crouch", "IsCrouching"), "Proning", "Prone", "IsProning")
			.State(TurnL, 0.75f).State(TurnR, 0.75f).State(Throw, 1.2f)
			.Transition("Base Layer.Standing.Idle", TurnL, a => a.GetFloat("InputMagnitude") == 0f && a.GetFloat("HorizontalFacingAngle") <= -60f)
			.Transition("Base Layer.Standing.Idle", TurnR, a => a.GetFloat("InputMagnitude") == 0f && a.GetFloat("HorizontalFacingAngle") >= 60f)
			.Transition(TurnL, "Base Layer.Standing.Idle", null).Transition(TurnR, "Base Layer.Standing.Idle", null)
			.Transition(null, Throw, a => a.GetBool("IsGrenade")).Transition(Throw, "Base Layer.Standing.Idle", null)
			.Event(Throw, 0.3f, "ThrowGrenade", "Spawn").Event(Throw, 0.6f, "ThrowGrenade", "Release")
			.State("HitReaction.Empty").State("HitReaction.TakeDamage", 0.4f)
			.Transition(null, "HitReaction.TakeDamage", a => a.GetBool("StartHitReaction"), 6).Transition("HitReaction.TakeDamage", "HitReaction.Empty", null, 6)
			.RootMotion(a => new Vector3(a.GetFloat("Horizontal"), 0f, a.GetFloat("Vertical")) * 3f,
				a => a.GetCurrentAnimatorStateInfo(0).IsName(TurnL) ? -120f : a.GetCurrentAnimatorStateInfo(0).IsName(TurnR) ? 120f : 0f);

		/// <summary>A rifleman of the level builder's kind, facing FACING, starting BEHAVIOUR, seeing other soldiers within 30 m, walking by
		/// root motion, with a ragdoll (BuildSoldier's).</summary>
		public static Soldier2Controller Rifleman(Transform parent, string name, Vector3 at, Vector3 facing, TeamIdentifier.Team team, Soldier2BehaviourType behaviour)
		{
			// BuildSoldier creates the object; the lines below fetch its Animator,
			// Soldier2Controller and MovementController, so they expect BuildSoldier to have added
			// all three.
			var go = BuildSoldier(parent, name, at, team);
			// facing must be non-zero for LookRotation; the callers here pass only Vector3.forward
			// or Vector3.back.
			go.transform.rotation = Quaternion.LookRotation(facing);
			// Every rifleman shares the one RiflemanAnimator; a standing turn starts only from
			// Idle with InputMagnitude at 0 and HorizontalFacingAngle at or beyond ±60.
			go.GetComponent<Animator>().runtimeAnimatorController = RiflemanAnimator;
			var soldier = go.GetComponent<Soldier2Controller>();
			// startBehaviour chooses the behaviour the soldier begins in; this file uses patrol
			// for the battle, static for the sentries and scripted for the scripted pair.
			Build.Set(soldier, "startBehaviour", behaviour);
			// Every rifleman gets the same 30 m radius; Battle places its patrol points with this
			// figure in mind.
			Build.Set(soldier, "perceptionRadius", 30f);
			// Resources.Load returns null when nothing exists at the path, and in that case the
			// soldier gets no muzzle flash object.
			Build.Set(soldier, "muzzleFlashEffect", Resources.Load<GameObject>(Prefabs.MuzzleFlash));
			var movement = go.GetComponent<MovementController>();
			// Sprint is set to three times the walk value, 1.5 against 0.5.
			Build.Set(movement, "walkMovementSpeed", 0.5f);
			Build.Set(movement, "sprintMovementSpeed", 1.5f);
			return soldier;
		}

		/// <summary>
		/// Reads a private instance field by reflection; GetField returns null when the name
		/// matches no such field, and GetValue then throws, so "patrolBehaviour" and
		/// "scriptedBehaviour" must match Soldier2Controller exactly.
		/// </summary>
		static object Behaviour(Soldier2Controller s, string field) => typeof(Soldier2Controller).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s);

		// the body that replaces a killed character: bones named after its hit colliders (the upper arms linked to the upper body),
		// slowed by drag as the stand-in physics has no ground; the character's RagdollHelper switches to it
		static readonly string[] RagdollBones = { "Head", "UpperBody", "LowerBody", "UpperArm", "UpperArmL", "LowerArm", "LowerArmL", "UpperLeg", "UpperLegL", "LowerLeg", "LowerLegL" };

		/// <summary>
		/// Builds the ragdoll body and hands it to the character's RagdollHelper; when no parent is
		/// given the body becomes a sibling of the character. It must run after Body, because each
		/// bone copies the position of the hitbox child with the same name.
		/// </summary>
		static void Ragdoll(GameObject character, Transform parent = null)
		{
			// The name gains "Ragdoll", so the sniper's body is named "SniperRagdoll".
			var body = Build.Object(character.name + "Ragdoll", parent ?? character.transform.parent, typeof(CharacterDead), typeof(CharacterBoneInfo));
			// The body starts in the character's pose at build time, which matches the bone
			// positions copied below, since those are local to each object.
			Place(body.transform, character.transform.position, character.transform.rotation);
			Build.Object("Mesh", body.transform, typeof(SkinnedMeshRenderer));
			var bones = new Dictionary<string, Transform>();
			foreach (var name in RagdollBones)
			{
				// TrimEnd('L') maps a left bone to its right-side hitbox: "UpperArmL" looks up
				// "UpperArm". Transform.Find searches only direct children, which is where Hitbox
				// puts them.
				var source = character.transform.Find(name.TrimEnd('L'));
				var bone = Build.Object(name, body.transform).transform;
				// Left bones mirror x: UpperLegL copies UpperLeg's (0.12, 0.6, 0) as (−0.12, 0.6,
				// 0). Body adds no arm hitboxes, so all four arm bones find no source and sit 1 m
				// up.
				bone.localPosition = source == null ? Vector3.up : name.EndsWith("L") ? Vector3.Scale(source.localPosition, new Vector3(-1f, 1f, 1f)) : source.localPosition;
				bones[name] = bone;
				// The two upper arms get neither a Rigidbody nor BulletCameraRagdollFix, so nine
				// of the eleven bones carry them; the arms are linked to UpperBody instead.
				if (name.StartsWith("UpperArm"))
					continue;
				var rb = bone.gameObject.AddComponent<Rigidbody>();
				rb.useGravity = false;
				rb.drag = 4f;
				bone.gameObject.AddComponent<BulletCameraRagdollFix>();
			}
			foreach (var arm in new[] { "UpperArm", "UpperArmL" })
				Build.Add<RagdollBodyPartLink>(bones[arm].gameObject, ("routeTarget", bones["UpperBody"]));
			var info = body.GetComponent<CharacterBoneInfo>();
			// CharacterBoneInfo names the right side explicitly (lowerLegR is "LowerLeg") and the
			// left side with the L bones; all eleven bones are assigned.
			foreach (var (field, bone) in new[] { ("lowerLegL", "LowerLegL"), ("upperLegL", "UpperLegL"), ("lowerLegR", "LowerLeg"), ("upperLegR", "UpperLeg"), ("lowerBody", "LowerBody"),
				("upperBody", "UpperBody"), ("lowerArmL", "LowerArmL"), ("upperArmL", "UpperArmL"), ("lowerArmR", "LowerArm"), ("upperArmR", "UpperArm"), ("head", "Head") })
				Build.Set(info, field, bones[bone]);
			// The body stays inactive, so its rigidbodies do not move while the character is
			// alive.
			body.SetActive(false);
			// Runs last, so RagdollHelper receives a body whose bones and links are all complete.
			Build.Add<RagdollHelper>(character, ("ragdollObject", body));
		}

		/// <summary>
		/// Adds one box hitbox as a child of owner, at a local centre, tagged with its body part
		/// id; only civilians also get MLSpace.BodyColliderScript.
		/// </summary>
		static void Hitbox(Transform owner, string name, BodyPart.BodyPartId id, Vector3 center, Vector3 size, int layer = 0, bool civilian = false)
		{
			var go = Build.Object(name, owner, typeof(BoxCollider));
			// The layer is set on each part, so the enemy sniper's hitboxes sit on the "Enemy"
			// layer while civilians keep layer 0.
			go.layer = layer;
			go.transform.localPosition = center;
			go.GetComponent<BoxCollider>().size = size;
			// The hitbox is registered as a BODYPART interactive object carrying its part id.
			Build.Add<BodyPart>(go, ("BodyPartType", id), ("objectType", InteractiveObject.InteractiveObjectType.BODYPART));
			if (civilian)
				go.AddComponent<MLSpace.BodyColliderScript>();
		}

		/// <summary>
		/// Five boxes over a figure about 1.8 m tall: head centred at 1.7, upper body at 1.3, lower
		/// body at 0.95, upper leg at 0.6 and lower leg at 0.2; there are no arm boxes and only one
		/// leg.
		/// </summary>
		static void Body(Transform owner, int layer = 0, bool civilian = false)
		{
			Hitbox(owner, "Head", BodyPart.BodyPartId.BODYPART_HEAD, new Vector3(0f, 1.7f, 0f), new Vector3(0.25f, 0.25f, 0.25f), layer, civilian);
			Hitbox(owner, "UpperBody", BodyPart.BodyPartId.BODYPART_UPPER_BODY, new Vector3(0f, 1.3f, 0f), new Vector3(0.5f, 0.5f, 0.3f), layer, civilian);
			Hitbox(owner, "LowerBody", BodyPart.BodyPartId.BODYPART_LOWER_BODY, new Vector3(0f, 0.95f, 0f), new Vector3(0.45f, 0.25f, 0.3f), layer, civilian);
			Hitbox(owner, "UpperLeg", BodyPart.BodyPartId.BODYPART_UPPER_LEG, new Vector3(0.12f, 0.6f, 0f), new Vector3(0.18f, 0.4f, 0.18f), layer, civilian);
			Hitbox(owner, "LowerLeg", BodyPart.BodyPartId.BODYPART_LOWER_LEG, new Vector3(-0.12f, 0.2f, 0f), new Vector3(0.15f, 0.4f, 0.15f), layer, civilian);
		}

		// ---- desert day -------------------------------------------------------------------------------------------------------

		// the sniper's animator: walking (root motion forward), turning on the spot, going prone, reloading while prone
		static readonly RuntimeAnimatorController SniperAnimator = new RuntimeAnimatorController().State("Rifle_Idle").State("Rifle_StandToProne", 1f).State("Rifle_Prone").State("Rifle_Prone_Reload", 2f)
			.Transition("Rifle_Idle", "Rifle_StandToProne", a => a.GetBool("Prone")).Transition("Rifle_StandToProne", "Rifle_Prone", null)
			.Transition("Rifle_Idle", "Rifle_Prone", a => a.GetBool("ImmediateProne")).Transition("Rifle_Prone", "Rifle_Prone_Reload", a => a.GetBool("Reload"))
			.Transition("Rifle_Prone_Reload", "Rifle_Prone", null)
			.RootMotion(a => a.GetBool("WalkForward") && a.GetCurrentAnimatorStateInfo(0).IsName("Rifle_Idle") ? new Vector3(0f, 0f, 1.2f) : Vector3.zero,
				a => a.GetBool("TurnLeft") ? -45f : a.GetBool("TurnRight") ? 45f : 0f);

		/// <summary>
		/// The post lies 16 m along +z from the start (z 109 to 125), with the two waypoints at z
		/// 115 and 120 between them.
		/// </summary>
		public static readonly Vector3 SniperStart = Ground(-45f, 109f), SniperPost = Ground(-45f, 125f);

		// the enemy sniper: team, health and the body it leaves on the root "EnemySniper"; the controller, its aim transform, rifle,
		// laser and flare on the child "Sniper", which walks from its start along three waypoints to its post and lies down facing the player
		static void EnemySniper(Transform level)
		{
			// Team and health sit on the root, while the controller, animator and hitboxes sit on
			// its child "Sniper".
			var root = Build.Object("EnemySniper", level, typeof(TeamIdentifier));
			// Health 2.
			Build.Add<CharacterHealth>(root, ("health", 2f));
			var go = Build.Object("Sniper", root.transform, typeof(LineRenderer));
			// Identity rotation faces +z, which points the sniper at its first waypoint.
			Place(go.transform, SniperStart, Quaternion.identity);
			var animator = go.AddComponent<Animator>();
			animator.runtimeAnimatorController = SniperAnimator;
			// Root motion is on, so the animator's 1.2 forward step while WalkForward is set in
			// Rifle_Idle is what moves the sniper.
			animator.applyRootMotion = true;
			// The LineRenderer starts disabled.
			go.GetComponent<LineRenderer>().enabled = false;
			// The aim point is set 0.5 m up and 0.6 m along +z in world space, which is straight
			// ahead only because the sniper faces +z at this moment.
			var aim = Point(go.transform, "AimTransform", SniperStart + new Vector3(0f, 0.5f, 0.6f));
			var rifle = Point(go.transform, "AssaultRifle", aim.position);
			Build.Object("Mesh", rifle, typeof(MeshRenderer));
			// The muzzle sits 0.8 m beyond the aim point along the same +z line.
			Point(rifle, "Muzzle", aim.position + new Vector3(0f, 0f, 0.8f));
			Point(go.transform, "AimLaserHitTransform", aim.position + Vector3.forward);
			// The flare starts disabled.
			Build.Object("AimFlare", go.transform, typeof(LensFlare)).GetComponent<LensFlare>().enabled = false;
			// LayerMask.NameToLayer looks up the "Enemy" layer by its name.
			Body(go.transform, LayerMask.NameToLayer("Enemy"));
			// The waypoints go under the level, not under the sniper, because children of the
			// sniper would move with it as it walks.
			var waypoints = Build.Object("SniperWaypoints", level).transform;
			// The two waypoints face +z; the post faces −z, so the sniper turns around when it
			// reaches its post.
			var path = new[] { Point(waypoints, "Waypoint1", Ground(-45f, 115f), Vector3.forward), Point(waypoints, "Waypoint2", Ground(-45f, 120f), Vector3.forward), Point(waypoints, "Post", SniperPost, Vector3.back) };
			// The sway curves run opposite ways over 5 s: X eases from −1 to 1 and Y from 1 to −1.
			var sniper = Serialized(Build.Add<SniperSoldierController>(go, ("objectType", InteractiveObject.InteractiveObjectType.SNIPER), ("attackTransform", aim), ("headTransform", aim),
				("aimFromTransform", aim), ("muzzleFlashEffect", Resources.Load<GameObject>(Prefabs.MuzzleFlash)), ("laserEffect", Resources.Load<GameObject>(Prefabs.SniperLaser)),
				("aimSwayCurveX", AnimationCurve.EaseInOut(0f, -1f, 5f, 1f)), ("aimSwayCurveY", AnimationCurve.EaseInOut(0f, 1f, 5f, -1f))));
			sniper.OutputDebugInformation = true; // its actions show in the log
			sniper.moveToPositionProperties.WaypointArray = path;
			sniper.moveToPositionProperties.RotationFactor = 3f;
			// Idle for 1 s, look for 1–2 s, aim for 2–3 s.
			sniper.idleProperties.IdleTime = 1f;
			sniper.waitProperties.MinLookTime = 1f;
			sniper.waitProperties.MaxLookTime = 2f;
			sniper.aimProperties.MinAimTime = 2f;
			sniper.aimProperties.MaxAimTime = 3f;
			Build.Set(sniper, "fireAccuracy", 1f);
			// Accuracy 1 with a clip of two rounds.
			Build.Set(sniper, "clipSize", 2);
			// Ragdoll runs after Body so that its bones can copy the hitbox positions; under the
			// root, the ragdoll lies outside the "Sniper" child.
			Ragdoll(go, root.transform);
		}

		public static readonly Vector3 DodgerStart = Ground(20f, 80f);

		// the dodger: patrols between two points inside its dodge box; hides and side-steps when the scope rests on it, shoots back
		static void Dodger(Transform level)
		{
			var go = Build.Object("Dodger", level, typeof(Rigidbody), typeof(NavMeshAgent), typeof(CapsuleCollider), typeof(Animator));
			// The dodger faces +x, toward its second patrol point at x 26.
			Place(go.transform, DodgerStart, Quaternion.LookRotation(Vector3.right));
			var rb = go.GetComponent<Rigidbody>();
			// No gravity, 80 kg, and frozen rotation, so collisions cannot tip the body over.
			rb.useGravity = false;
			rb.mass = 80f;
			rb.constraints = RigidbodyConstraints.FreezeRotation;
			var capsule = go.GetComponent<CapsuleCollider>();
			// The capsule runs from the ground up to 1.8 m, with its centre at 0.9.
			capsule.center = new Vector3(0f, 0.9f, 0f);
			capsule.height = 1.8f;
			capsule.radius = 0.35f;
			Build.Add<TeamIdentifier>(go, ("teamId", TeamIdentifier.Team.TEAM_ENEMY));
			Build.Add<CharacterHealth>(go, ("health", 2f));
			// The dodger carries a CivilianHelper, like the civilians.
			Build.Add<CivilianHelper>(go);
			// MovementController is added but disabled.
			go.AddComponent<MovementController>().enabled = false;
			// The attack point is 1.5 m up; it serves as the attack, head and aim-from transform.
			var aim = Point(go.transform, "AttackPoint", DodgerStart + new Vector3(0f, 1.5f, 0f));
			Serialized(Build.Add<DodgerMovementController>(go, ("aimFromTransform", aim)));
			Build.Object("Body", go.transform, typeof(SkinnedMeshRenderer));
			var rifle = Build.Object("Rifle", go.transform, typeof(MeshRenderer));
			// The muzzle sits 0.6 m along +x from the attack point, which is ahead of the dodger
			// as it faces now.
			Point(rifle.transform, "Muzzle", aim.position + new Vector3(0.6f, 0f, 0f));
			// The ankles sit 0.1 m to either side along z and are passed in as particlePositions.
			var ankles = new[] { Point(go.transform, "LeftAnkle", DodgerStart + new Vector3(0f, 0.1f, -0.1f)), Point(go.transform, "RightAnkle", DodgerStart + new Vector3(0f, 0.1f, 0.1f)) };
			var box = Build.Object("DodgeBox", level, typeof(BoxCollider));
			// Layer 2 is Unity's built-in Ignore Raycast layer, which the default raycast mask
			// skips.
			box.layer = 2;
			// The box is centred at (23, GroundY + 1, 80) and spans x 11–35 and z 72–88, so both
			// patrol points, at x 20 and 26, fall inside it.
			box.transform.position = Ground(23f, 80f) + Vector3.up;
			var boxCollider = box.GetComponent<BoxCollider>();
			boxCollider.size = new Vector3(24f, 4f, 16f);
			boxCollider.isTrigger = true;
			var patrol = new[] { Ground(20f, 80f), Ground(26f, 80f) };
			var waypoints = new DodgerController.WaypointInfo[patrol.Length];
			// The patrol points are children of the box; the dodger idles 1–2 s at each one.
			for (int i = 0; i < patrol.Length; i++)
				waypoints[i] = new DodgerController.WaypointInfo { WaypointTransform = Point(box.transform, "PatrolPoint" + (i + 1), patrol[i]), MinIdleTime = 1f, MaxIdleTime = 2f };
			// The dodger deals 1 damage per shot, shoots every 3 s and sees up to 50 m;
			// "visionDistans" is the field name as it stands.
			Serialized(Build.Add<DodgerController>(go, ("objectType", InteractiveObject.InteractiveObjectType.DODGER), ("attackTransform", aim), ("headTransform", aim),
				("patrolPositions", waypoints), ("DodgeBox", boxCollider), ("dodgeFlashEffect", Resources.Load<GameObject>(Prefabs.DodgeFlash)),
				("muzzleFlashEffect", Resources.Load<GameObject>(Prefabs.MuzzleFlash)), ("particlePositions", ankles), ("damage", 1f), ("visionDistans", 50f), ("timeBetweenShots", 3f)));
		}

		// civilians standing by a market stall: shot at, they panic and run from the danger; their body parts take the player's hits
		static void Civilians(Transform level)
		{
			// Two civilians, at x −18 and −15 on z 50, both facing −z.
			for (int i = 0; i < 2; i++)
			{
				var go = Build.Object("Civilian" + (i + 1), level, typeof(NavMeshAgent), typeof(Animator), typeof(Rigidbody));
				Place(go.transform, Ground(-18f + 3f * i, 50f), Quaternion.LookRotation(Vector3.back));
				// Kinematic, so physics forces do not move them; their NavMeshAgent, at speed 3,
				// does.
				go.GetComponent<Rigidbody>().isKinematic = true;
				go.GetComponent<NavMeshAgent>().speed = 3f;
				// Civilians carry TEAM_ENEMY and have health 1.
				Build.Add<TeamIdentifier>(go, ("teamId", TeamIdentifier.Team.TEAM_ENEMY));
				Build.Add<CharacterHealth>(go, ("health", 1f));
				Build.Add<CivilianHelper>(go);
				// The attack point is 1.3 m up, at the height of the upper-body hitbox.
				var attack = Point(go.transform, "AttackPoint", go.transform.position + new Vector3(0f, 1.3f, 0f));
				Build.Add<CivilianController>(go, ("objectType", InteractiveObject.InteractiveObjectType.CIVILIAN), ("attackTransform", attack), ("headTransform", attack));
				// Layer 0 with the civilian flag, so every hitbox also gets BodyColliderScript.
				Body(go.transform, 0, true);
				// Each of the five hitboxes gets a kinematic Rigidbody with drag 10.
				foreach (var part in go.GetComponentsInChildren<BodyPart>())
				{
					var body = part.gameObject.AddComponent<Rigidbody>();
					body.isKinematic = true;
					body.drag = 10f;
				}
			}
		}

		// two deer wandering between three waypoints; a grass patch at the second makes them graze; a reload scares them off
		static void Deer(Transform level)
		{
			var herd = Build.Object("Herd", level).transform;
			var waypoints = new List<GameObject>();
			// Names come from the count before each Add, giving DeerWaypoint1 to DeerWaypoint3.
			foreach (var at in new[] { Ground(-20f, 150f), Ground(-10f, 160f), Ground(-20f, 170f) })
				waypoints.Add(Point(herd, "DeerWaypoint" + (waypoints.Count + 1), at).gameObject);
			// The escape point is far off at (−60, 220).
			var escape = Point(herd, "EscapeWaypoint", Ground(-60f, 220f));
			var grass = Build.Object("GrazingArea", herd, typeof(BoxCollider), typeof(DeerWPGraceTrigger));
			grass.layer = 2;
			// The grass sits exactly on DeerWaypoint2 at (−10, 160).
			grass.transform.position = Ground(-10f, 160f);
			grass.GetComponent<BoxCollider>().isTrigger = true;
			// The box is centred at ground height, so its 3 m height spans 1.5 m below and above
			// the ground.
			grass.GetComponent<BoxCollider>().size = new Vector3(4f, 3f, 4f);
			// graceTime is set to 5.
			Build.Set(grass.GetComponent<DeerWPGraceTrigger>(), "graceTime", 5f);
			for (int i = 0; i < 2; i++)
			{
				var go = Build.Object("Deer" + (i + 1), herd, typeof(NavMeshAgent), typeof(Animator), typeof(CapsuleCollider), typeof(Rigidbody));
				// The deer start at x −22 and −19 on z 148, next to the first waypoint at (−20,
				// 150).
				go.transform.position = Ground(-22f + 3f * i, 148f);
				go.GetComponent<Rigidbody>().isKinematic = true;
				go.GetComponent<NavMeshAgent>().speed = 1.5f;
				go.GetComponent<CapsuleCollider>().center = new Vector3(0f, 0.8f, 0f);
				// Each deer gets its own copy of the waypoint list, so changes one deer makes to
				// its list leave the other's alone; only Deer2 randomises its waypoints.
				Build.Add<DeerBrain>(go, ("waypoints", new List<GameObject>(waypoints)), ("waypointsStorage", new List<GameObject>()), ("escapeWaypoint", escape.gameObject),
					("walkingBoolName", "walk"), ("runBoolName", "run"), ("minIdle", 6f), ("maxIdle", 10f), ("RandomiseWPs", i == 1));
			}
		}

		// ---- city night --------------------------------------------------------------------------------------------------------

		public static readonly Vector3[] Friendlies = { Ground(-44f, 200f), Ground(-40f, 200f) }, EnemyPatrol = { Ground(-44f, 235f), Ground(-38f, 238f) };

		// two friendly riflemen with covers in front of them, and an enemy patrol walking its waypoints towards them, with covers of its own:
		// they meet when the patrol comes forward
		static void Battle(Transform level)
		{
			var friends = Build.Object("Friendlies", level).transform;
			// The friendlies face +z toward the patrol and start in patrol behaviour, but no
			// waypoints are given to them here.
			for (int i = 0; i < Friendlies.Length; i++)
				Rifleman(friends, "FriendlySoldier" + (i + 1), Friendlies[i], Vector3.forward, TeamIdentifier.Team.TEAM_FRIENDLY, Soldier2BehaviourType.BEHAVIOUR_PATROL);
			var enemies = Build.Object("EnemyPatrol", level).transform;
			for (int i = 0; i < EnemyPatrol.Length; i++)
			{
				// The enemy riflemen face −z, toward the friendlies.
				var s = Rifleman(enemies, "EnemyRifleman" + (i + 1), EnemyPatrol[i], Vector3.back, TeamIdentifier.Team.TEAM_ENEMY, Soldier2BehaviourType.BEHAVIOUR_PATROL);
				var patrol = (Soldier2PatrolBehaviour)Behaviour(s, "patrolBehaviour");
				// Each patrol goes 6 m toward the friendlies, idles 1–2 s, then returns to its
				// start. EnemyRifleman1's forward point (−44, 229) is 29 m from FriendlySoldier1,
				// inside the 30 m radius, while its start is 35 m away.
				patrol.patrolProperties.WaypointArray = new[] { new PatrolWaypoint { WaypointTransform = Point(enemies, "PatrolPoint" + (i + 1), EnemyPatrol[i] + new Vector3(0f, 0f, -6f)), MinIdleTime = 1f, MaxIdleTime = 2f },
					new PatrolWaypoint { WaypointTransform = Point(enemies, "ReturnPoint" + (i + 1), EnemyPatrol[i]) } };
				// Ping-pong sends the patrol back along the same two points instead of looping.
				patrol.patrolProperties.pathType = tactical.characters.soldier2.actions.patrol.PatrolAction.PatrolProperties.PathMovementType.PATH_PINGPONG;
			}
			var covers = Build.Object("Covers", level).transform;
			// Friendly covers are COVER_FROM_ENEMY, so their walls go on the +z side, toward the
			// patrol; the enemy covers at z 226 put theirs on −z.
			Cover(covers, "FriendlyCover1", Ground(-46f, 206f), CoverObject.TypeOfCover.COVER_FROM_ENEMY, true);
			Cover(covers, "FriendlyCover2", Ground(-38f, 206f), CoverObject.TypeOfCover.COVER_FROM_ENEMY, false);
			Cover(covers, "EnemyCover1", Ground(-44f, 226f), CoverObject.TypeOfCover.COVER_FROM_FRIENDLY, true);
			Cover(covers, "EnemyCover2", Ground(-37f, 226f), CoverObject.TypeOfCover.COVER_FROM_FRIENDLY, false);
		}

		// a cover spot: its bounds (a trigger the bullets pass) with two attack positions beside it, and a low wall on the danger side
		static CoverObject Cover(Transform parent, string name, Vector3 at, CoverObject.TypeOfCover type, bool crouch)
		{
			var go = Build.Object(name, parent, typeof(BoxCollider));
			go.layer = 2;
			// The bounds are centred 1 m up; their 4 m height spans from 1 m below the ground to 3
			// m above it.
			go.transform.position = at + Vector3.up;
			var bounds = go.GetComponent<BoxCollider>();
			bounds.isTrigger = true;
			bounds.size = new Vector3(2f, 4f, 2f);
			// Only COVER_FROM_ENEMY gets +z; every other type, including FROM_PLAYER and
			// FROM_FRIENDLY, puts the wall on −z.
			float side = type == CoverObject.TypeOfCover.COVER_FROM_ENEMY ? 1f : -1f;
			var wall = Build.Object("Wall", go.transform, typeof(BoxCollider));
			// The wall stands 1.5 m from the cover's centre; it is 1 m tall and centred 0.5 m up,
			// so it runs from the ground to 1 m.
			wall.transform.position = at + new Vector3(0f, 0.5f, side * 1.5f);
			wall.GetComponent<BoxCollider>().size = new Vector3(2.5f, 1f, 0.3f);
			// There are two attack spots 1.8 m to either side, but numCoverSpots is set to 1.
			var spots = new[] { Point(go.transform, "AttackLeft", at + new Vector3(-1.8f, 0.5f, 0f)), Point(go.transform, "AttackRight", at + new Vector3(1.8f, 0.5f, 0f)) };
			return Build.Add<CoverObject>(go, ("coverType", type), ("attackTransformList", spots), ("crouchInCover", crouch), ("numCoverSpots", 1));
		}

		public static readonly Vector3 SentryPost = Ground(20f, 110f), BlindSentryPost = Ground(-20f, 110f);

		// static sentries: one in sight, alerted by shots landing near it, and one behind a wall that knows the player is there after a few
		// seconds but cannot see him
		static void Sentries(Transform level)
		{
			var sentries = Build.Object("Sentries", level).transform;
			// The visible sentry stands at (20, 110), facing −z.
			Rifleman(sentries, "Sentry", SentryPost, Vector3.back, TeamIdentifier.Team.TEAM_ENEMY, Soldier2BehaviourType.BEHAVIOUR_STATIC);
			var blind = Rifleman(sentries, "BlindSentry", BlindSentryPost, Vector3.back, TeamIdentifier.Team.TEAM_ENEMY, Soldier2BehaviourType.BEHAVIOUR_STATIC);
			// Only the blind sentry gets autoDetectPlayerTime, set to 3.
			Build.Set(blind, "autoDetectPlayerTime", 3f);
			var wall = Build.Object("SentryWall", sentries, typeof(BoxCollider));
			// The wall stands 2 m on the −z side, the side the sentry faces; it is 4 m wide and
			// runs from the ground to 3 m.
			wall.transform.position = BlindSentryPost + new Vector3(0f, 1.5f, -2f);
			wall.GetComponent<BoxCollider>().size = new Vector3(4f, 3f, 0.4f);
		}

		/// <summary>
		/// The box centre lies 10 m along −z from ScriptedStart2, the second soldier's run, and 10
		/// m along +x from ScriptedStart.
		/// </summary>
		public static readonly Vector3 ScriptedStart = Ground(20f, 170f), ScriptedStart2 = Ground(30f, 180f), WaitBoxCenter = Ground(30f, 170f);

		// two scripted soldiers: the first walks forward, turns, throws a grenade (beyond the 25 m its blast alerts), lies prone for a
		// while, waits for the second to enter the trigger box and syncs with it; the second runs into the box and syncs; both then look around
		static void ScriptedSoldiers(Transform level)
		{
			var group = Build.Object("ScriptedSquad", level).transform;
			var first = Rifleman(group, "ScriptedSoldier1", ScriptedStart, Vector3.back, TeamIdentifier.Team.TEAM_ENEMY, Soldier2BehaviourType.BEHAVIOUR_SCRIPTED);
			// Only the first scripted soldier logs.
			first.OutputDebugInformation = true; // its behaviours and actions show in the log
			var second = Rifleman(group, "ScriptedSoldier2", ScriptedStart2, Vector3.back, TeamIdentifier.Team.TEAM_ENEMY, Soldier2BehaviourType.BEHAVIOUR_SCRIPTED);
			// Every event in the script aims at this point, 20 m along −z from ScriptedStart.
			var lookAt = Point(group, "Crossroads", Ground(20f, 150f));
			// The box, on layer 2, spans 4 × 4 m and the first 2 m above the ground; BoxPoint, the
			// second soldier's destination, lies at its centre.
			var box = Build.Object("TriggerBox", group, typeof(BoxCollider));
			box.layer = 2;
			box.transform.position = WaitBoxCenter + Vector3.up;
			box.GetComponent<BoxCollider>().isTrigger = true;
			box.GetComponent<BoxCollider>().size = new Vector3(4f, 2f, 4f);

			// Progression must run before the Event calls, which add children to the object it
			// returns in call order.
			var events = Progression(group, first);
			// The checkpoint is at (20, 164), 6 m along −z from the start, reached at walking
			// speed.
			Event<MoveToPositionEvent>(events, "MoveForward", ("destinationTransform", Point(group, "Checkpoint", ScriptedStart + new Vector3(0f, 0f, -6f))), ("movementSpeed", MoveSpeed.MOVEMENT_WALK), ("aimTargetArray", new[] { lookAt }));
			Event<TurnTowardsPositionEvent>(events, "TurnToCrossroads", ("aimTarget", lookAt), ("minTimeToAim", 1f), ("maxTimeToAim", 1.5f));
			// The grenade target (5, 140) is √(15² + 24²) ≈ 28.3 m from the checkpoint, beyond 25
			// m.
			Event<ThrowGrenadeEvent>(events, "ThrowGrenade", ("impactTransform", Point(group, "GrenadeTarget", Ground(5f, 140f))), ("airTime", 1f));
			Event<IdleProningEvent>(events, "LieProne", ("attackTransform", lookAt), ("minIdleTime", 1.5f), ("maxIdleTime", 2f));
			// Waits until the second soldier's object enters the trigger box.
			Event<WaitTriggerEvent>(events, "WaitForPartner", ("aimTargetTransform", lookAt), ("boxTrigger", box.GetComponent<BoxCollider>()), ("triggerObject", second.gameObject));
			// Both SyncEvents carry id 1; the value is cast to short so that it boxes as a short
			// rather than an int.
			Event<SyncEvent>(events, "Sync", ("eventId", (short)1), ("aimTargetTransform", lookAt));
			Event<LookAroundEvent>(events, "LookAround", ("aimTarget", lookAt));

			events = Progression(group, second);
			// Minimum and maximum are both 6, so the second soldier always waits 6 s before
			// running.
			Event<IdleProningEvent>(events, "Wait", ("attackTransform", lookAt), ("minIdleTime", 6f), ("maxIdleTime", 6f));
			Event<MoveToPositionEvent>(events, "RunToBox", ("destinationTransform", Point(group, "BoxPoint", WaitBoxCenter)), ("movementSpeed", MoveSpeed.MOVEMENT_RUN), ("aimTargetArray", new[] { lookAt }));
			Event<SyncEvent>(events, "Sync", ("eventId", (short)1), ("aimTargetTransform", lookAt));
			Event<LookAroundEvent>(events, "LookAround", ("aimTarget", lookAt));
		}

		/// <summary>
		/// Creates "&lt;soldier&gt;Events" with an EventProgression that controls the soldier,
		/// hands it to the private scriptedBehaviour, and sets the grenade's throw origin to the
		/// child "AimFrom"; Find returns null when that child is absent.
		/// </summary>
		static Transform Progression(Transform parent, Soldier2Controller soldier)
		{
			var go = Build.Object(soldier.name + "Events", parent);
			Build.Add<EventProgression>(go, ("objectToControl", soldier.gameObject));
			Build.Set(Behaviour(soldier, "scriptedBehaviour"), "eventProgression", go.GetComponent<EventProgression>());
			soldier.ScriptedBehaviour.throwGrenadeProperties.ThrowFromTransform = soldier.transform.Find("AimFrom");
			return go.transform;
		}

		/// <summary>
		/// Adds one event of type T on a new child named name, with its fields set from the tuples;
		/// the callers here ignore the returned component.
		/// </summary>
		static T Event<T>(Transform progression, string name, params (string field, object value)[] fields) where T : BaseEvent
		{
			var go = Build.Object(name, progression);
			return Build.Add<T>(go, fields);
		}

		// the older prototype soldiers: a squad of two patrolling by root motion between waypoints, a trigger that sends the squad on,
		// the nav-agent test pair walking their loop, and the tactical game mode that knows the friendly soldiers
		public static readonly Vector3 SquadStart = Ground(150f, 60f);

		/// <summary>
		/// Forward root motion is the Forward parameter times 3.
		/// </summary>
		static readonly RuntimeAnimatorController OldSoldierAnimator = new RuntimeAnimatorController().State("Grounded").RootMotion(a => new Vector3(0f, 0f, a.GetFloat("Forward") * 3f));
		/// <summary>
		/// Locomotion root motion is Horizontal and Vertical times 3, the same as the riflemen's.
		/// </summary>
		static readonly RuntimeAnimatorController NavTestAnimator = new RuntimeAnimatorController().State("Locomotion").RootMotion(a => new Vector3(a.GetFloat("Horizontal"), 0f, a.GetFloat("Vertical")) * 3f);

		static void OldSquad(Transform level)
		{
			// The Squad component sits on the parent of the soldiers; SquadTrigger is given this
			// component.
			var squad = Build.Object("Squad", level, typeof(Squad)).transform;
			// The route runs to (150, 70), then to (160, 70).
			var route = new[] { Point(squad, "SquadWaypoint1", SquadStart + new Vector3(0f, 0f, 10f)), Point(squad, "SquadWaypoint2", SquadStart + new Vector3(10f, 0f, 10f)) };
			for (int i = 0; i < 2; i++)
			{
				var go = Build.Object("SquadSoldier" + (i + 1), squad, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator));
				// The soldiers start at x 150 and 152.
				go.transform.position = SquadStart + new Vector3(2f * i, 0f, 0f);
				go.GetComponent<Rigidbody>().useGravity = false;
				var capsule = go.GetComponent<CapsuleCollider>();
				capsule.center = new Vector3(0f, 0.9f, 0f);
				capsule.height = 1.8f;
				go.GetComponent<Animator>().runtimeAnimatorController = OldSoldierAnimator;
				// Both soldiers hold the same route array, so a change to it affects both; each
				// starts idle for 0.5–1 s.
				var soldier = Build.Add<SoldierController>(go, ("groundCheckDistance", 0.3f), ("startAction", tactical.characters.soldier.actions.ActionType.ACTION_IDLE),
					("idleProperties", new tactical.characters.soldier.actions.IdleAction.IdleProperties { MinIdleTime = 0.5f, MaxIdleTime = 1f }),
					("patrolProperties", new tactical.characters.soldier.actions.PatrolAction.PatrolProperties { waypointArray = route }));
				// The first soldier built leads.
				soldier.isLeader = i == 0;
			}
			var trigger = Build.Object("SquadTrigger", level, typeof(BoxCollider));
			trigger.layer = 2;
			// The trigger sits on SquadWaypoint1 at (150, 70), 3 × 3 m; the rally point is 30 m
			// along +z from SquadStart.
			trigger.transform.position = SquadStart + new Vector3(0f, 1f, 10f);
			trigger.GetComponent<BoxCollider>().isTrigger = true;
			trigger.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 3f);
			Build.Add<SquadTrigger>(trigger, ("squad", squad.GetComponent<Squad>()), ("targetPosition", Point(level, "SquadRallyPoint", SquadStart + new Vector3(0f, 0f, 30f))));

			var agents = Build.Object("NavAgentTest", level).transform;
			// The loop runs through (170, 60), (170, 72) and (180, 66).
			var loop = new[] { Point(agents, "LoopPoint1", SquadStart + new Vector3(20f, 0f, 0f)), Point(agents, "LoopPoint2", SquadStart + new Vector3(20f, 0f, 12f)), Point(agents, "LoopPoint3", SquadStart + new Vector3(30f, 0f, 6f)) };
			for (int i = 0; i < 2; i++)
			{
				var go = Build.Object("NavTestAgent" + (i + 1), agents, typeof(Rigidbody), typeof(NavMeshAgent), typeof(Animator));
				// The agents start at (166, 56) and (169, 56).
				go.transform.position = SquadStart + new Vector3(16f + 3f * i, 0f, -4f);
				go.GetComponent<Rigidbody>().useGravity = false;
				go.GetComponent<Animator>().runtimeAnimatorController = NavTestAnimator;
				// The move-to and look-at points start at each agent's own position; the second
				// agent walks the loop in the same cycle but starts at LoopPoint3.
				Build.Add<NavAgentMovementTest>(go, ("moveToTransform", Point(agents, "MoveTo" + (i + 1), go.transform.position)), ("lookAtTransform", Point(agents, "LookAt" + (i + 1), go.transform.position)),
					("waypointArray", i == 0 ? loop : new[] { loop[2], loop[0], loop[1] }));
			}

			var friendlies = new List<GameObject>();
			// The true argument also finds inactive soldiers; each one found must carry a
			// TeamIdentifier, or the team check throws.
			foreach (var f in level.GetComponentsInChildren<Soldier2Controller>(true))
				if (f.GetComponent<TeamIdentifier>().TeamId == TeamIdentifier.Team.TEAM_FRIENDLY)
					friendlies.Add(f.gameObject);
			// With the characters built here, the list holds the two FriendlySoldiers from Battle,
			// since every other Soldier2Controller in the level is TEAM_ENEMY.
			Build.Add<TacticalGameMode>(Build.Object("_TacticalGameMode", level), ("friendlySoldiers", friendlies.ToArray()));
		}
	}
}
