/*
 * Static registry and queries for sniper levels. Targets join their team's list through
 * SetTargetActive and leave through SetTargetDeactive, which also files dead soldiers into the
 * dead lists. Covers and visibility points are searched for the nearest or a random match, and
 * line-of-sight tests use the bullet layer mask. The scene's component copies its inspector fields
 * into static fields in Awake, so static queries use this level's values only after that Awake.
 * Awake also prunes destroyed entries and resets per-level flags. Update runs the countdown that
 * StartHoldBreath begins.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using tactical.misc;
using tactical.characters;
using tactical.objects.vehicles;
using tactical.objectivesystem;


namespace tactical.gamemode.sniper
{
	public class GameHelpers : MonoBehaviour
	{
		/// <summary>
		/// The default is every layer except 2, Unity's built-in Ignore Raycast layer.
		/// </summary>
		[SerializeField]
		private LayerMask bulletCollisionLayerMask = ~(1 << 2);
		[SerializeField]
		private Transform[] visibilityPoints;
		[SerializeField]
		private BoxCollider[] perceptionRestrictedAreas;

		/// <summary>
		/// These static fields outlive scenes. They keep their defaults, or the previous level's
		/// values, until Awake overwrites them.
		/// </summary>
		private static List<CoverObject> coverObjects = new List<CoverObject>();
		private static Transform[] visibilityPointList = new Transform[0];
		private static BoxCollider[] perceptionRestrictedAreaList = new BoxCollider[0];
		private static int bulletMask = ~(1 << 2);

		public static List<InteractiveObject> AllFriendlyTargetsList = new List<InteractiveObject>();
		public static List<InteractiveObject> AllEnemyTargetsList = new List<InteractiveObject>();
		public static List<InteractiveObject> DeadEnemySoldierList = new List<InteractiveObject>();
		public static List<InteractiveObject> DeadEnemySniperList = new List<InteractiveObject>();
		public static List<InteractiveObject> DeadFriendlySoldierList = new List<InteractiveObject>();
		public static List<InteractiveObject> AllDeadSoldiersList = new List<InteractiveObject>();

		public static GameObject LastKilledEnemy { get; set; }
		public static bool IsWaveLevel { get; set; }
		public static bool IsMinigunLevel { get; set; }
		public static bool TouchIsMoving { get; set; }
		public static bool HoldingFireButtonDown { get; set; }
		public static bool IsZooming { get; set; }
		public static bool IsHoldingBreath { get; set; }
		/// <summary>
		/// Starting at -10 keeps frameCount minus this above 1, so the getter is false before any
		/// press.
		/// </summary>
		private static int buttonPressedFrame = -10;
		private const float HoldBreathTime = 2.0f; // game time: 4 s at half speed
		private const float HoldBreathTimeScale = 0.5f;
		private static float holdBreathTimeLeft;

		// a UI button press hides touches from the camera and zoom for the frame of the press and the next one
		public static bool ButtonPressedLastFrame
		{
			get { return Time.frameCount - buttonPressedFrame <= 1; }
			set { buttonPressedFrame = value ? Time.frameCount : -10; }
		}
		public static int BulletCollisionLayerMask { get { return bulletMask; } }
		public static float TimeScaleIndependentDeltaTime { get { return Time.unscaledDeltaTime; } }
		/// <summary>
		/// NameToLayer is looked up on each read. It gives -1 if no layer has that name.
		/// </summary>
		public static int DangerObjectPhysicsLayer { get { return LayerMask.NameToLayer("DangerObject"); } }

		public static int EnemiesInScene
		{
			get
			{
				int count = 0;
				foreach (InteractiveObject target in AllEnemyTargetsList)
				{
					// Destroyed entries fail the implicit bool test. Vehicles and other
					// non-characters are not counted.
					if (target && target.IsCharacter && !IsDead(target))
						count++;
				}
				return count;
			}
		}

		void Awake()
		{
			// objects of the previous level are destroyed by now; this level's may have registered already
			foreach (List<InteractiveObject> list in new[] { AllFriendlyTargetsList, AllEnemyTargetsList, DeadEnemySoldierList, DeadEnemySniperList, DeadFriendlySoldierList, AllDeadSoldiersList })
				list.RemoveAll(t => !t);
			coverObjects.RemoveAll(c => !c);
			LastKilledEnemy = null;
			IsHoldingBreath = false;
			IsZooming = false;
			TouchIsMoving = false;
			HoldingFireButtonDown = false;
			bulletMask = bulletCollisionLayerMask;
			visibilityPointList = visibilityPoints ?? new Transform[0];
			perceptionRestrictedAreaList = perceptionRestrictedAreas ?? new BoxCollider[0];
			// A level counts as a wave level only if it has a wave controller and no objective.
			IsWaveLevel = FindObjectOfType<EnemyWaveController>() != null && FindObjectOfType<BaseObjective>() == null;
		}

		// holding breath slows time (steadying the sway) for a while, longer with the hold breath tech
		public static void StartHoldBreath()
		{
			if (IsHoldingBreath)
				return;
			IsHoldingBreath = true;
			// For example, if the entry for the current tech level is 0.5, the hold lasts 2 + 2 ×
			// 0.5 = 3.
			holdBreathTimeLeft = HoldBreathTime + HoldBreathTime * TechModifiers.holdBreathIncrease[GamePlayerStats.TechHoldBreathLevel];
			TimeScaleManager.SetTimeScale(HoldBreathTimeScale);
		}

		void Update()
		{
			if (IsHoldingBreath)
			{
				// Counts scaled time.
				holdBreathTimeLeft -= Time.deltaTime;
				if (holdBreathTimeLeft <= 0f)
					StopHoldBreath(true);
			}
		}

		public static void StopHoldBreath(bool playSound)
		{
			// The time scale is restored only if a hold was running, so a call with no hold leaves
			// any other time scale alone.
			if (IsHoldingBreath)
				TimeScaleManager.SetTimeScale(1f);
			IsHoldingBreath = false;
		}

		private static List<InteractiveObject> GetTeamList(TeamIdentifier.Team team)
		{
			// Every team other than friendly maps to the enemy list.
			return team == TeamIdentifier.Team.TEAM_FRIENDLY ? AllFriendlyTargetsList : AllEnemyTargetsList;
		}

		private static TeamIdentifier GetTeam(InteractiveObject target)
		{
			TeamIdentifier teamId = target.GetComponent<TeamIdentifier>();
			// The team may sit on the target or on any parent.
			return teamId ? teamId : target.GetComponentInParent<TeamIdentifier>();
		}

		/// <summary>
		/// Checks in order: CharacterHealth, then the vehicle's health component, and falls back to
		/// IsAlive only if neither exists.
		/// </summary>
		private static bool IsDead(InteractiveObject target)
		{
			CharacterHealth health = target.GetComponent<CharacterHealth>();
			if (health)
				return health.Health <= 0f;
			Vehicle vehicle = target as Vehicle;
			if (vehicle && vehicle.HealthComponent)
				return vehicle.HealthComponent.health <= 0f;
			return !target.IsAlive;
		}

		public static void SetTargetActive(InteractiveObject target)
		{
			TeamIdentifier teamId = GetTeam(target);
			if (!teamId)
				return;
			List<InteractiveObject> list = GetTeamList(teamId.TeamId);
			// The Contains check stops repeated activation from adding duplicates.
			if (!list.Contains(target))
				list.Add(target);
		}

		public static void SetTargetDeactive(InteractiveObject target)
		{
			if (!target)
				return;
			// The non-short-circuit | runs both removals.
			bool wasListed = AllEnemyTargetsList.Remove(target) | AllFriendlyTargetsList.Remove(target);
			// Only a listed, dead target is filed. A second call finds it unlisted, so it is never
			// added twice.
			if (!wasListed || !IsDead(target))
				return;
			InteractiveObject.InteractiveObjectType type = target.ObjectType;
			bool isSniper = type == InteractiveObject.InteractiveObjectType.SNIPER;
			// Only the sniper, soldier, dodger and heavy types go into the dead lists.
			if (!isSniper && type != InteractiveObject.InteractiveObjectType.SOLDIER && type != InteractiveObject.InteractiveObjectType.DODGER &&
				type != InteractiveObject.InteractiveObjectType.HEAVY)
				return;
			AllDeadSoldiersList.Add(target);
			TeamIdentifier teamId = GetTeam(target);
			// A target with no team id is filed as an enemy and becomes LastKilledEnemy.
			if (teamId && teamId.TeamId == TeamIdentifier.Team.TEAM_FRIENDLY)
			{
				DeadFriendlySoldierList.Add(target);
				return;
			}
			(isSniper ? DeadEnemySniperList : DeadEnemySoldierList).Add(target);
			LastKilledEnemy = target.gameObject;
		}

		public static void AddCoverObject(CoverObject cover)
		{
			if (!coverObjects.Contains(cover))
				coverObjects.Add(cover);
		}

		public static void RemoveCoverObject(CoverObject cover)
		{
			coverObjects.Remove(cover);
		}

		private static bool IsFreeCover(CoverObject cover, CoverObject.TypeOfCover type)
		{
			// Skips destroyed, inactive, wrong-type and full covers.
			return cover && cover.isActiveAndEnabled && cover.IsOfType(type) && !cover.IsFull;
		}

		private static bool InAllAreas(Vector3 point, SphereArea[] areas)
		{
			foreach (SphereArea area in areas)
			{
				// Squared distances avoid a square root. With an empty area array every cover
				// passes.
				if ((point - area.Center).sqrMagnitude > area.Radius * area.Radius)
					return false;
			}
			return true;
		}

		public static void GetCoversInBox(BoxCollider box, List<CoverObject> result, CoverObject.TypeOfCover type)
		{
			foreach (CoverObject cover in coverObjects)
			{
				// Matches are appended, and result is not cleared first.
				if (IsFreeCover(cover, type) && MathHelpers.PointInOrientedBounds(cover.transform.position, box))
					result.Add(cover);
			}
		}

		public static void GetCoversInRange(SphereArea[] areas, List<CoverObject> result, CoverObject.TypeOfCover type)
		{
			foreach (CoverObject cover in coverObjects)
			{
				if (IsFreeCover(cover, type) && InAllAreas(cover.transform.position, areas))
					result.Add(cover);
			}
		}

		private static CoverObject Nearest(Vector3 position, List<CoverObject> covers)
		{
			CoverObject nearest = null;
			// On a tie the first cover found wins. An empty list returns null.
			float best = float.MaxValue;
			foreach (CoverObject cover in covers)
			{
				float distance = (cover.transform.position - position).sqrMagnitude;
				if (distance < best)
				{
					best = distance;
					nearest = cover;
				}
			}
			return nearest;
		}

		public static CoverObject FindNearestCover(Vector3 position, SphereArea[] areas, CoverObject.TypeOfCover type)
		{
			List<CoverObject> covers = new List<CoverObject>();
			GetCoversInRange(areas, covers, type);
			return Nearest(position, covers);
		}

		public static CoverObject FindNearestCoverInBox(Vector3 position, BoxCollider box, CoverObject.TypeOfCover type)
		{
			List<CoverObject> covers = new List<CoverObject>();
			GetCoversInBox(box, covers, type);
			return Nearest(position, covers);
		}

		public static Transform FindNearestVisibilityPoint(Vector3 position)
		{
			Transform nearest = null;
			float best = float.MaxValue;
			foreach (Transform point in visibilityPointList)
			{
				if (!point)
					continue;
				float distance = (point.position - position).sqrMagnitude;
				if (distance < best)
				{
					best = distance;
					nearest = point;
				}
			}
			return nearest;
		}

		public static Transform GetVisibilityPointWithinRange(Vector3 position, float range)
		{
			List<Transform> points = new List<Transform>();
			foreach (Transform point in visibilityPointList)
			{
				// The range is inclusive. The pick is uniform among the points in range, or null
				// if none.
				if (point && (point.position - position).sqrMagnitude <= range * range)
					points.Add(point);
			}
			return points.Count > 0 ? points[Random.Range(0, points.Count)] : null;
		}

		public static Transform GetRandomVisibilityPoint()
		{
			return visibilityPointList.Length > 0 ? visibilityPointList[Random.Range(0, visibilityPointList.Length)] : null;
		}

		public static bool PointInPerceptionRestrictedArea(Vector3 point)
		{
			foreach (BoxCollider area in perceptionRestrictedAreaList)
			{
				if (area && MathHelpers.PointInOrientedBounds(point, area))
					return true;
			}
			return false;
		}

		private static bool IsValidTarget(InteractiveObject target, Vector3 position, float range)
		{
			// Both IsAlive and the health-based IsDead must agree that the target is alive.
			return target && target.gameObject.activeInHierarchy && target.IsAlive && !IsDead(target) &&
				(target.transform.position - position).sqrMagnitude <= range * range;
		}

		public static void FindTargetsInRange(Vector3 position, float range, TeamIdentifier.Team team, ArrayList result)
		{
			foreach (InteractiveObject target in GetTeamList(team))
			{
				if (IsValidTarget(target, position, range))
					result.Add(target);
			}
		}

		public static void FindSoldiersInRange(Vector3 position, float range, TeamIdentifier.Team team, ArrayList result)
		{
			foreach (InteractiveObject target in GetTeamList(team))
			{
				if (target is SoldierBaseController && IsValidTarget(target, position, range))
					result.Add(target);
			}
		}

		private static T FindNearest<T>(Vector3 position, float range, TeamIdentifier.Team team) where T : InteractiveObject
		{
			T nearest = null;
			float best = float.MaxValue;
			foreach (InteractiveObject target in GetTeamList(team))
			{
				// Targets of another type are skipped by the as-cast.
				T candidate = target as T;
				if (candidate == null || !IsValidTarget(target, position, range))
					continue;
				float distance = (target.transform.position - position).sqrMagnitude;
				if (distance < best)
				{
					best = distance;
					nearest = candidate;
				}
			}
			return nearest;
		}

		public static SoldierBaseController FindNearestSoldierInRange(Vector3 position, float range, TeamIdentifier.Team team)
		{
			return FindNearest<SoldierBaseController>(position, range, team);
		}

		public static Vehicle FindNearestVehicleInRange(Vector3 position, float range, TeamIdentifier.Team team)
		{
			return FindNearest<Vehicle>(position, range, team);
		}

		public static void GetPrioritySortedTargetList(ArrayList targets, SortedLinkedList<InteractiveObject> sortedList, TargetPriority priority)
		{
			// Each target is ranked by the priority of its object type.
			foreach (InteractiveObject target in targets)
				sortedList.Add(target, priority.GetTargetPriority(target.ObjectType));
		}

		public static void AlertTargetsInRange(InteractiveObject alertingObject, Vector3 position, float range, TeamIdentifier.Team team)
		{
			// Loops over a snapshot, so changes to the team list during IsShotAt don't break the
			// enumeration.
			foreach (InteractiveObject target in GetTeamList(team).ToArray())
			{
				if (target != alertingObject && IsValidTarget(target, position, range))
					target.IsShotAt(alertingObject, position);
			}
		}

		public static void AlertTargetsInRangeBlocked(InteractiveObject alertingObject, Vector3 position, Vector3 normal, float range, TeamIdentifier.Team team)
		{
			// Starts 0.05 off the surface along its normal, so the linecast doesn't hit the
			// surface it starts on.
			Vector3 start = position + normal * 0.05f;
			foreach (InteractiveObject target in GetTeamList(team).ToArray())
			{
				if (target == alertingObject || !IsValidTarget(target, position, range))
					continue;
				Vector3 end = target.AttackTransform ? target.AttackTransform.position : target.transform.position;
				if (HasLineOfSightToObject(start, end, target.gameObject))
					target.IsShotAt(alertingObject, position);
			}
		}

		public static bool HasLineOfSightToObject(Vector3 from, Vector3 to, GameObject target)
		{
			RaycastHit hit;
			// Sight is clear if nothing on the mask is hit, or if the hit collider belongs to the
			// target or one of its children.
			return !Physics.Linecast(from, to, out hit, bulletMask) || ObjectIsParent(target, hit.collider.gameObject);
		}

		public static bool HasCameraLineOfSight(Vector3 position, GameObject target)
		{
			Camera camera = Camera.main;
			return camera && HasLineOfSightToObject(camera.transform.position, position, target);
		}

		public static bool ObjectIsParent(GameObject parent, GameObject child)
		{
			if (!parent || !child)
				return false;
			// Walks up from child, so an object counts as its own parent.
			for (Transform t = child.transform; t != null; t = t.parent)
			{
				if (t == parent.transform)
					return true;
			}
			return false;
		}

		public static GameObject FindChildRecursive(GameObject root, string name, bool includeInactive = true)
		{
			// Depth-first search. When includeInactive is false, an inactive child's whole branch
			// is skipped.
			foreach (Transform child in root.transform)
			{
				if (!includeInactive && !child.gameObject.activeSelf)
					continue;
				if (child.name == name)
					return child.gameObject;
				GameObject found = FindChildRecursive(child.gameObject, name, includeInactive);
				if (found)
					return found;
			}
			return null;
		}

		public static GameObject FindParentRecursive(GameObject child, string name)
		{
			// Checks child itself first, then each ancestor up to the root.
			for (Transform t = child.transform; t != null; t = t.parent)
			{
				if (t.name == name)
					return t.gameObject;
			}
			return null;
		}

		public static int ConvertBitArrayToInt(BitArray bits)
		{
			int value = 0;
			// Bit i adds 1 << i; for example, true, false, true gives 5. Bits past 31 are ignored,
			// and bit 31 makes the result negative.
			for (int i = 0; i < bits.Length && i < 32; i++)
			{
				if (bits[i])
					value |= 1 << i;
			}
			return value;
		}
	}
}
