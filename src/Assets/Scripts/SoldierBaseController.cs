/*
 * Subclasses act on flags and positions that this base maintains. UpdatePerception and
 * SelectTarget fill in the perception state and choose a target, and HasLineOfSightToObject
 * decides visibility with a raycast sorted by distance. TakeDamage and the override of IsHitBy
 * both end in the body-part overload, which scales the damage and then either kills through
 * OnCharacterDied or raises the alert state through IsShotAt. Components are looked up when first
 * needed and then cached. Start sizes the velocity pool, marks the soldier alive and registers it
 * as an active target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using tactical.gamemode.sniper;
using tactical.map;
using tactical.misc;
using tactical.objects.weapons;
using tactical.scene;
using tactical.sound;

namespace tactical.characters
{
	// Base of the AI soldiers: components, perception and target selection, line of sight, movement area, hits and death.
	public abstract class SoldierBaseController : InteractiveObject
	{
		/// <summary>
		/// Keeps the 32 newest entries, each prefixed with Time.time to two decimals, as in "12.35:
		/// text"; when it is full, the oldest entry is dropped.
		/// </summary>
		public class EventQueue
		{
			private const int MaxEvents = 32;

			private readonly Queue<string> events = new Queue<string>();

			public void AddEvent(string eventText)
			{
				if (events.Count >= MaxEvents)
				{
					events.Dequeue();
				}
				events.Enqueue(Time.time.ToString("0.00") + ": " + eventText);
			}

			public void PrintEventQueue()
			{
				foreach (string eventText in events)
				{
					Debug.Log(eventText);
				}
			}
		}

		public bool OutputDebugInformation;

		public bool UseHistoryQueue;

		[SerializeField]
		private Transform aimTransform;

		[SerializeField]
		private Transform aimFromTransform;

		/// <summary>
		/// Radius for target searches; it also sets the camera detection distance when it is larger
		/// than playerTargetRange.
		/// </summary>
		[SerializeField]
		private float perceptionRadius = 100f;

		/// <summary>
		/// Full width of the view cone in degrees, with half of it on each side of forward.
		/// </summary>
		[SerializeField]
		private float perceptionAngle = 180f;

		[SerializeField]
		private float playerTargetRange = 150f;

		[SerializeField]
		private float maxCoverRange = 30f;

		/// <summary>
		/// Area the soldier must stay in; InValidMovementArea checks only its horizontal extent.
		/// </summary>
		[SerializeField]
		private BoxCollider movementRestrictionCollider;

		[SerializeField]
		private TargetPriority targetPriority = new TargetPriority();

		[SerializeField]
		protected float autoDetectPlayerTime = -1f;

		[SerializeField]
		protected bool alwaysKeepPlayerTarget;

		protected InteractiveObject targetObject;

		protected bool hasLineOfSightToTarget;

		protected bool hasLineOfSightToCamera;

		protected bool isAimingAtTarget;

		protected bool startHitReaction;

		protected bool isTakingDamage;

		/// <summary>
		/// The pool starts with 10 entries and is reallocated in Start to
		/// simulatedVelocityPoolSize.
		/// </summary>
		protected int simulatedVelocityPoolSize = 10;

		protected int currentSimulatedVelocityPoolIndex;

		protected Vector3[] simulatedVelocityPool = new Vector3[10];

		protected Vector3 simulatedVelocity = Vector3.zero;

		private Animator animatorComponent;

		private Rigidbody rigidbodyComponent;

		private TeamIdentifier teamIdComponent;

		private CharacterHealth healthComponent;

		private MovementController movementControllerComponent;

		private readonly EventQueue eventHistoryQueue = new EventQueue();

		/// <summary>
		/// Reused by every SelectTarget call: it starts with 10 pooled nodes and grows by 5.
		/// </summary>
		private readonly SortedLinkedList<InteractiveObject> sortedTargetsList = new SortedLinkedList<InteractiveObject>(10, 5);

		/// <summary>
		/// Set when an enemy's shot reaches IsShotAt; once set, UpdatePerception reports the
		/// soldier as perceived on every later call.
		/// </summary>
		private bool isShotAtByEnemy;

		public Animator AnimatorComponent
		{
			// Each getter looks the component up once and caches it. Unity's null check also
			// starts a new lookup if the cached component was destroyed. Team and health are
			// searched upward through the parents.
			get { return animatorComponent != null ? animatorComponent : (animatorComponent = GetComponent<Animator>()); }
		}

		public Rigidbody RigidbodyComponent
		{
			get { return rigidbodyComponent != null ? rigidbodyComponent : (rigidbodyComponent = GetComponent<Rigidbody>()); }
		}

		public TeamIdentifier TeamIdComponent
		{
			get { return teamIdComponent != null ? teamIdComponent : (teamIdComponent = GetComponentInParent<TeamIdentifier>()); }
		}

		public CharacterHealth HealthComponent
		{
			get { return healthComponent != null ? healthComponent : (healthComponent = GetComponentInParent<CharacterHealth>()); }
		}

		public MovementController MovementControllerComponent
		{
			get { return movementControllerComponent != null ? movementControllerComponent : (movementControllerComponent = GetComponent<MovementController>()); }
		}

		public CoverObject OwnedCover { get; set; }

		public EventQueue EventHistoryQueue
		{
			get { return eventHistoryQueue; }
		}

		public Transform AimTransform
		{
			get { return aimTransform; }
		}

		public Transform AimFromTransform
		{
			get { return aimFromTransform; }
		}

		public InteractiveObject TargetObject
		{
			get { return targetObject; }
		}

		public bool HasTarget
		{
			get { return targetObject != null; }
		}

		public Vector3 DangerPosition { get; set; }

		public bool AboutToPerceptPlayer { get; set; }

		public bool PerceptedPlayer { get; set; }

		public bool IsPerceptedByEnemy { get; private set; }

		public float PlayerTargetRange
		{
			get { return playerTargetRange; }
			set { playerTargetRange = value; }
		}

		public float MaxCoverRange
		{
			get { return maxCoverRange; }
		}

		public BoxCollider MovementRestrictionCollider
		{
			get { return movementRestrictionCollider; }
		}

		public bool HasLineOfSightToTarget
		{
			get { return hasLineOfSightToTarget; }
		}

		public bool HasLineOfSightToCamera
		{
			get { return hasLineOfSightToCamera; }
		}

		public bool IsTakingDamage
		{
			get { return isTakingDamage; }
		}

		public Ray LastHitRay { get; private set; }

		public Vector3 AlertPosition { get; private set; }

		public bool AlertPositionHandled { get; set; }

		public Vector3 InvestigatePosition { get; private set; }

		public bool ShouldInvestigate { get; set; }

		public Vector3 SimulatedVelocity
		{
			get { return simulatedVelocity; }
		}

		protected virtual void Start()
		{
			// Sized from simulatedVelocityPoolSize, so a value set before this runs takes effect.
			simulatedVelocityPool = new Vector3[simulatedVelocityPoolSize];
			currentSimulatedVelocityPoolIndex = 0;
			// True means no alert is pending; IsShotAt sets it back to false.
			AlertPositionHandled = true;
			// Starts one unit ahead, so a danger direction exists before any threat appears.
			DangerPosition = transform.position + transform.forward;
			IsAlive = true;
			GameHelpers.SetTargetActive(this);
		}

		private Vector3 EyePosition
		{
			// Falls back to 1.6 units above the pivot when no aim transform is set.
			get { return aimTransform != null ? aimTransform.position : transform.position + Vector3.up * 1.6f; }
		}

		/// <summary>
		/// Checks the nearest relevant hit between the eye and targetPosition. Own colliders are
		/// skipped. A hit on the destination, or on an object that GameHelpers.ObjectIsParent
		/// relates to it, means visible. Another soldier's body part means visible only if that
		/// soldier is the destination, and any other collider blocks the view. No hit at all counts
		/// as visible.
		/// </summary>
		public bool HasLineOfSightToObject(GameObject destinationObject, Vector3 targetPosition)
		{
			Vector3 origin = EyePosition;
			Vector3 direction = targetPosition - origin;
			// The ray stops 0.05 short, so a surface at the target point does not block it;
			// RaycastAll returns hits in no set order, which is why they are sorted.
			RaycastHit[] hits = Physics.RaycastAll(origin, direction.normalized, direction.magnitude - 0.05f);
			System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
			foreach (RaycastHit hit in hits)
			{
				GameObject hitObject = hit.collider.gameObject;
				if (hitObject.transform.IsChildOf(transform))
				{
					continue;
				}
				if (hitObject == destinationObject || GameHelpers.ObjectIsParent(destinationObject, hitObject))
				{
					return true;
				}
				BodyPart bodyPart = hitObject.GetComponent<BodyPart>();
				if (bodyPart != null && bodyPart.SoldierController != null)
				{
					// Own body parts are skipped even when the child check did not catch them.
					if (bodyPart.SoldierController == this)
					{
						continue;
					}
					return bodyPart.SoldierController.gameObject == destinationObject;
				}
				return false;
			}
			return true;
		}

		public Quaternion GetRandomInsideCone(float coneAngle)
		{
			// Rotates by a uniform random angle of up to coneAngle degrees about a random axis; a
			// negative angle is clamped to 0, which gives no rotation.
			return Quaternion.AngleAxis(Random.Range(0f, Mathf.Max(0f, coneAngle)), Random.onUnitSphere);
		}

		public bool InValidMovementArea(float offset = 0f)
		{
			// With no area, or an inactive one, every position is valid.
			if (movementRestrictionCollider == null || !movementRestrictionCollider.gameObject.activeInHierarchy)
			{
				return true;
			}
			Transform area = movementRestrictionCollider.transform;
			Vector3 local = area.InverseTransformPoint(transform.position) - movementRestrictionCollider.center;
			Vector3 scale = area.lossyScale;
			Vector3 halfSize = movementRestrictionCollider.size * 0.5f;
			// Both sides are scaled to world units, so offset shrinks the box by a world distance,
			// and height is ignored. With size.x 10, scale.x 2, local x 4 and offset 1, the test
			// is 8 <= 9, so the position is inside.
			return Mathf.Abs(local.x) * Mathf.Abs(scale.x) <= halfSize.x * Mathf.Abs(scale.x) - offset
				&& Mathf.Abs(local.z) * Mathf.Abs(scale.z) <= halfSize.z * Mathf.Abs(scale.z) - offset;
		}

		protected void UpdatePerception()
		{
			// The player becomes about to be perceived once the game mode reports detection, the
			// camera is in sight, and it is within the larger of perceptionRadius and
			// playerTargetRange (150 with the defaults).
			if (!AboutToPerceptPlayer && !PerceptedPlayer && SniperGameMode.Instance != null && SniperGameMode.PlayerDetected && hasLineOfSightToCamera && Camera.main != null
				&& Vector3.Distance(transform.position, Camera.main.transform.position) <= Mathf.Max(perceptionRadius, playerTargetRange))
			{
				AboutToPerceptPlayer = true;
			}
			bool percepted = isShotAtByEnemy;
			if (!percepted && TeamIdComponent != null)
			{
				// An enemy-team soldier looks through the friendly targets and the other way
				// round; being any living soldier's current target counts as being perceived.
				List<InteractiveObject> enemies = TeamIdComponent.IsEnemy ? GameHelpers.AllFriendlyTargetsList : GameHelpers.AllEnemyTargetsList;
				foreach (InteractiveObject enemy in enemies)
				{
					SoldierBaseController soldier = enemy as SoldierBaseController;
					if (soldier != null && soldier.IsAlive && soldier.TargetObject == this)
					{
						percepted = true;
						break;
					}
				}
			}
			IsPerceptedByEnemy = percepted;
		}

		protected InteractiveObject SelectTarget(bool ignoreLineOfSight)
		{
			if (TeamIdComponent == null)
			{
				return null;
			}
			ArrayList targetList = new ArrayList();
			GameHelpers.FindTargetsInRange(transform.position, perceptionRadius, TeamIdComponent.OtherTeamId, targetList);
			// Cleared first because the list is reused; Clear sends its nodes back to the pool.
			sortedTargetsList.Clear();
			GameHelpers.GetPrioritySortedTargetList(targetList, sortedTargetsList, targetPriority);
			// An alerted soldier sees all around. Otherwise, candidates outside the cone are
			// skipped: with the default of 180 degrees, that is anything more than 90 degrees from
			// forward.
			bool alerted = targetObject != null || AboutToPerceptPlayer || PerceptedPlayer || IsPerceptedByEnemy;
			for (SortedLinkedList<InteractiveObject>.ListItem item = sortedTargetsList.RootItem; item != null; item = item.Next)
			{
				InteractiveObject candidate = item.Data;
				if (candidate == null || candidate == this || !candidate.IsAlive)
				{
					continue;
				}
				// Line of sight aims at the AttackTransform when there is one.
				Vector3 candidatePosition = candidate.AttackTransform != null ? candidate.AttackTransform.position : candidate.transform.position;
				if (!alerted && Vector3.Angle(transform.forward, candidate.transform.position - transform.position) > perceptionAngle * 0.5f)
				{
					continue;
				}
				if (GameHelpers.PointInPerceptionRestrictedArea(candidate.transform.position))
				{
					continue;
				}
				if (!ignoreLineOfSight && !HasLineOfSightToObject(candidate.gameObject, candidatePosition))
				{
					continue;
				}
				// Returns the first candidate that passes every test, in ascending sort-value
				// order.
				return candidate;
			}
			return null;
		}

		public void Investigate(Vector3 position)
		{
			if (!IsAlive)
			{
				return;
			}
			InvestigatePosition = position;
			ShouldInvestigate = true;
		}

		/// <summary>
		/// Scales the damage by the factor for the body part that was hit; NOT_SET and any unlisted
		/// id use 1, so the damage passes through unchanged.
		/// </summary>
		public float CalculateHealthReduction(BodyPart.BodyPartId bodyPartType, float damage)
		{
			float factor;
			switch (bodyPartType)
			{
			case BodyPart.BodyPartId.BODYPART_UPPER_LEG:
				factor = DamageZones.UpperLegDamageFactor;
				break;
			case BodyPart.BodyPartId.BODYPART_LOWER_LEG:
				factor = DamageZones.LowerLegDamageFactor;
				break;
			case BodyPart.BodyPartId.BODYPART_UPPER_BODY:
				factor = DamageZones.UpperBodyDamageFactor;
				break;
			case BodyPart.BodyPartId.BODYPART_LOWER_BODY:
				factor = DamageZones.LowerBodyDamageFactor;
				break;
			case BodyPart.BodyPartId.BODYPART_UPPER_ARM:
				factor = DamageZones.UpperArmDamageFactor;
				break;
			case BodyPart.BodyPartId.BODYPART_LOWER_ARM:
				factor = DamageZones.LowerArmDamageFactor;
				break;
			case BodyPart.BodyPartId.BODYPART_HEAD:
				factor = DamageZones.HeadDamageFactor;
				break;
			default:
				factor = 1f;
				break;
			}
			return damage * factor;
		}

		public void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, float hitDamage, BodyPart.BodyPartId bodyPartId = BodyPart.BodyPartId.BODYPART_NOT_SET)
		{
			if (!IsAlive)
			{
				return;
			}
			// Stored before health changes, even for the killing hit.
			LastHitRay = trajectoryRay;
			if (HealthComponent != null)
			{
				HealthComponent.ReduceHealth(CalculateHealthReduction(bodyPartId, hitDamage));
			}
			// Without a health component, any positive damage kills.
			if (HealthComponent != null ? !HealthComponent.IsAlive : hitDamage > 0f)
			{
				// A killing hit returns early, with no hit reaction and no call to IsShotAt.
				OnCharacterDied(trajectoryRay);
				// The body-part hit counter is skipped in gunship scenes.
				if (SceneCommon.Instance != null && SceneCommon.Instance.CurrentSceneType != SceneCommon.SceneType.SCENE_GUNSHIP && SniperGamePlayer.bodypartHitCounter != null)
				{
					SniperGamePlayer.bodypartHitCounter.AddBodypartCounter(bodyPartId);
				}
				return;
			}
			// A zero-damage hit skips the reaction but still raises an alert through IsShotAt,
			// with the ray origin as the danger position.
			if (hitDamage > 0f)
			{
				startHitReaction = true;
			}
			IsShotAt(interactiveObject, trajectoryRay.origin);
		}

		public override void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, Vector3 targetPos, float hitDamage)
		{
			// targetPos is not used; NOT_SET gives a damage factor of 1.
			IsHitBy(interactiveObject, trajectoryRay, hitDamage, BodyPart.BodyPartId.BODYPART_NOT_SET);
		}

		public override void TakeDamage(float damage, Vector3 damageSource = default(Vector3))
		{
			// No attacker is passed, so IsShotAt takes its unknown-shooter path; the ray runs from
			// damageSource (the world origin by default) to the soldier.
			IsHitBy(null, new Ray(damageSource, transform.position - damageSource), damage, BodyPart.BodyPartId.BODYPART_NOT_SET);
		}

		public override void IsShotAt(InteractiveObject firingObject, Vector3 dangerPosition)
		{
			if (!IsAlive)
			{
				return;
			}
			// The alert position is set for every shot, including the ones ignored below.
			AlertPosition = dangerPosition;
			AlertPositionHandled = false;
			// An unknown shooter raises AboutToPerceptPlayer unless the player is already
			// perceived.
			if (firingObject == null)
			{
				if (!PerceptedPlayer)
				{
					AboutToPerceptPlayer = true;
				}
				return;
			}
			TeamIdentifier firingTeam = firingObject.GetComponentInParent<TeamIdentifier>();
			// Own shots, missing teams and shots from the soldier's own team stop here.
			if (firingObject == this || TeamIdComponent == null || firingTeam == null || firingTeam.TeamId == TeamIdComponent.TeamId)
			{
				return;
			}
			isShotAtByEnemy = true;
			IsPerceptedByEnemy = true;
			// An existing target is kept; the shooter becomes the target only when none is set.
			if (targetObject == null && firingObject.IsAlive)
			{
				targetObject = firingObject;
			}
		}

		protected virtual void OnCharacterDied(Ray trajectoryRay)
		{
			// Cleared first so that later hits and shots on the dead body return early.
			IsAlive = false;
			targetObject = null;
			if (OwnedCover != null)
			{
				OwnedCover.LeaveCover();
				OwnedCover = null;
			}
			// The soldier is no longer registered as an active target.
			GameHelpers.SetTargetDeactive(this);
			RagdollHelper ragdollHelper = GetComponent<RagdollHelper>();
			if (ragdollHelper != null)
			{
				ragdollHelper.EnableRagdollMode(false);
				ragdollHelper.ApplySoldierHitEffect(trajectoryRay);
			}
			// The kill sound is skipped while the bullet camera is showing.
			if (SoundManager.instance != null && (ActiveSniperRifle.Instance == null || !ActiveSniperRifle.Instance.InBulletCamera))
			{
				SoundManager.instance.PlaySound("soldier_killed", 0.5f, 128);
			}
		}
	}
}
