/*
 * Drives a physics-based humanoid from a movement vector and runs a small set of behaviour
 * actions. Each Update feeds MovementVector into MoveCharacter, which turns the body, checks the
 * ground, handles jumping or extra gravity, and sets animator parameters. OnAnimatorMove then
 * turns the animator's root motion into rigidbody velocity while grounded. After movement, the
 * active action updates and may switch actions through StartAction. Start must run first, because
 * it builds the action array, caches components and starts startAction.
 */
using UnityEngine;

using tactical.characters.soldier.actions;

namespace tactical.characters.soldier {
	public class SoldierController : MonoBehaviour {
		[SerializeField]
		private float movingTurnSpeed = 3600;

		[SerializeField]
		private float stationaryTurnSpeed = 1800;

		[SerializeField]
		private float jumpForce = 12f;

		[SerializeField]
		private float gravityMultiplier = 2f;

		[SerializeField]
		private float runCycleLegOffset = 0.2f;

		[SerializeField]
		private float moveSpeedMultiplier = 1f;

		[SerializeField]
		private float animSpeedMultiplier = 1f;

		[SerializeField]
		private float groundCheckDistance = 0.1f;

		[SerializeField]
		private float initialCharacterHealth = 1f;

		public ActionType startAction;
		public float WalkVelocity = 0.5f;
		public float RunVelocity = 1.0f;

		public Squad mySquad { get; set; }

		public Vector3 MovementVector { get; set; }

		public float currentHealth { get; set; }

		[HideInInspector]
		public Animator AnimatorComponent;

		[HideInInspector]
		public Rigidbody RigidbodyComponent;

		[HideInInspector]
		private CapsuleCollider capsuleCollider;

		private bool isGrounded;
		private bool isCrouching;

		private float turnAmount;
		private float forwardAmount;

		private float capsuleHeight;
		private Vector3 capsuleCenter;

		private Vector3 groundNormal;
		private float originalGroundCheckDistance;

		public Vector3 targetPosition;
		public bool isLeader;
		private LineRenderer lineRenderer;

		private Vector3 v3FrontTopLeft;
		private Vector3 v3FrontTopRight;
		private Vector3 v3FrontBottomLeft;
		private Vector3 v3FrontBottomRight;
		private Vector3 v3BackTopLeft;
		private Vector3 v3BackTopRight;
		private Vector3 v3BackBottomLeft;
		private Vector3 v3BackBottomRight;

		private BaseAction[] actionArray;
		private BaseAction activeAction;

		public IdleAction.IdleProperties idleProperties;
		public PatrolAction.PatrolProperties patrolProperties;
		
		private void Start () {
			// StartAction indexes these slots by ActionType value, so every enum value used must
			// map to a filled slot. Slots 2 and 3 stay null and are skipped below.
			actionArray = new BaseAction[4];
			actionArray[0] = new IdleAction ();
			actionArray[1] = new PatrolAction ();


			((IdleAction)actionArray[0]).Properties = idleProperties;
			((PatrolAction)actionArray[1]).Properties = patrolProperties;

			foreach (BaseAction action in actionArray) {
				if (action == null)
					continue;
				action.SoldierController = this;
				action.Initialize ();
			}

			AnimatorComponent = GetComponent <Animator> ();
			RigidbodyComponent = GetComponent<Rigidbody> ();
			capsuleCollider = GetComponent<CapsuleCollider> ();
			capsuleHeight = capsuleCollider.height;
			capsuleCenter = capsuleCollider.center;
			originalGroundCheckDistance = groundCheckDistance;

			RigidbodyComponent.constraints = RigidbodyConstraints.FreezeRotation;

			lineRenderer = GetComponent<LineRenderer>();

			currentHealth = initialCharacterHealth;

			StartAction (startAction);
		}

		public void StepWaypoint () {
			// Assumes slot 1 holds the patrol action, as set in Start.
			PatrolAction patrolAction = (PatrolAction)actionArray [1];
			patrolAction.StepWaypoint ();
		}

		public void MoveCharacter (Vector3 movementVector, bool isCrouching, bool isJumping) {
			// Input is clamped to unit length so oversized input cannot raise speed; shorter
			// vectors keep their length.
			if (movementVector.magnitude > 1f)
				movementVector.Normalize ();
			
			movementVector = transform.InverseTransformDirection (movementVector);
			CheckGroundStatus ();
			movementVector = Vector3.ProjectOnPlane (movementVector, groundNormal);
			// Example: local input (1, 0, 0) gives a turnAmount of about 1.571 radians and a
			// forwardAmount of 0. ApplyExtraTurnRotation then uses the 1800 stationary speed and
			// turns about 56.5 degrees in a 0.02 s frame.
			turnAmount = Mathf.Atan2 (movementVector.x, movementVector.z);
			forwardAmount = movementVector.z;

			ApplyExtraTurnRotation ();

			if (isGrounded)
				HandleGroundedMovement (isCrouching, isJumping);
			else
				HandleAirborneMovement ();

			ScaleCapsuleForCrouching (isCrouching);
			UpdateAnimation (movementVector);
		}

		private void ScaleCapsuleForCrouching (bool crouch) {
			if (isGrounded && crouch) {
				// The isCrouching guard makes the capsule shrink only once, for example from a
				// height of 1.8 to 0.9.
				if (this.isCrouching)
					return;
				capsuleCollider.height = capsuleCollider.height / 2f;
				capsuleCollider.center = capsuleCollider.center / 2f;
				this.isCrouching = true;
			} else {
			}
		}

		private void PreventStandingInLowHeadroom () {
			if (!isCrouching) {
				// Sphere-casts upward from half a radius above the base across the standing
				// height, and marks the soldier as crouched if anything overhead would block
				// standing.
				Ray crouchRay = new Ray(RigidbodyComponent.position + Vector3.up * capsuleCollider.radius * 0.5f, Vector3.up);
				float crouchRayLength = capsuleHeight - capsuleCollider.radius * 0.5f;
				if (Physics.SphereCast (crouchRay, capsuleCollider.radius * 0.5f, crouchRayLength))
					isCrouching = true;
			}
		}
		
		private void HandleAirborneMovement () {
			// Adds gravity times (multiplier - 1) on top of normal gravity, so with a multiplier
			// of 2 the soldier falls at double gravity.
			Vector3 extraGravityForce = (Physics.gravity * gravityMultiplier) - Physics.gravity;
			RigidbodyComponent.AddForce (extraGravityForce);
			// While rising, the check shrinks to 0.01 so a fresh jump isn't re-grounded at once;
			// falling restores the configured distance.
			groundCheckDistance = RigidbodyComponent.velocity.y < 0f ? originalGroundCheckDistance : 0.01f;
		}

		private void HandleGroundedMovement (bool crouch, bool jump) {
			if (jump && !crouch) {
				// Jumps only from the animator's Grounded state. Update always passes false for
				// both jump and crouch.
				if (AnimatorComponent.GetCurrentAnimatorStateInfo (0).IsName ("Grounded")) {
					RigidbodyComponent.velocity = new Vector3 (RigidbodyComponent.velocity.x, jumpForce, RigidbodyComponent.velocity.z);
					isGrounded = false;
					AnimatorComponent.applyRootMotion = false;
					groundCheckDistance = 0.1f;
				}
			}
		}

		private void ApplyExtraTurnRotation () {
			// forwardAmount is the Lerp factor and is clamped to 0..1, so backward input turns at
			// the stationary speed.
			float turnSpeed = Mathf.Lerp (stationaryTurnSpeed, movingTurnSpeed, forwardAmount);
			transform.Rotate (0f, turnAmount * turnSpeed * Time.deltaTime, 0f);
		}

		private void CheckGroundStatus () {
			RaycastHit raycastHit;
			// The ray starts 0.1 above the feet and reaches groundCheckDistance downward. With the
			// 0.1 default it only hits ground between foot level and 0.1 above it.
			if (Physics.Raycast (transform.position + Vector3.up * 0.1f, Vector3.down, out raycastHit, groundCheckDistance)) {
				groundNormal = raycastHit.normal;
				isGrounded = true;
				// Root motion is enabled only while grounded; in the air, the rigidbody alone
				// moves the body.
				AnimatorComponent.applyRootMotion = true;
			} else {
				isGrounded = false;
				groundNormal = Vector3.up;
				AnimatorComponent.applyRootMotion = false;
			}
		}

		private void UpdateAnimation (Vector3 moveVector) {
			AnimatorComponent.SetFloat ("Forward", forwardAmount, 0.1f, Time.deltaTime);
			AnimatorComponent.SetFloat ("Turn", turnAmount, 0.1f, Time.deltaTime);
			AnimatorComponent.SetBool ("Crouch", isCrouching);
			AnimatorComponent.SetBool ("OnGround", isGrounded);

			if (!isGrounded) {
				AnimatorComponent.SetFloat ("Jump", RigidbodyComponent.velocity.y);
			}
			
			// Example: a normalizedTime of 1.4 plus 0.2 wraps to 0.6, so jumpLeg becomes
			// -forwardAmount.
			float runCycle = Mathf.Repeat (AnimatorComponent.GetCurrentAnimatorStateInfo (0).normalizedTime + runCycleLegOffset, 1f);
			float jumpLeg = (runCycle < 0.5f ? 1 : -1) * forwardAmount;

			if (isGrounded)
				AnimatorComponent.SetFloat ("JumpLeg", jumpLeg);

			if (isGrounded && moveVector.magnitude > 0f)
				AnimatorComponent.speed = animSpeedMultiplier;
			else
				AnimatorComponent.speed = 1f;
		}

		public void OnAnimatorMove() {
			// Checking Time.deltaTime avoids a division by zero when the game is paused. The
			// rigidbody's vertical velocity is kept so gravity and jumps still apply.
			if (isGrounded && Time.deltaTime > 0) {
				Vector3 v = (AnimatorComponent.deltaPosition * moveSpeedMultiplier) / Time.deltaTime;
				v.y = RigidbodyComponent.velocity.y;
				RigidbodyComponent.velocity = v;
			}
		}

		public void StartAction (ActionType type) {
			// The previous action is stopped before the new one starts, and restarting the same
			// type stops it and starts it again.
			if (activeAction != null)
				activeAction.Stop ();

			activeAction = actionArray [(int)type];
			activeAction.Start ();
		}

		private void Update () {
			MoveCharacter (MovementVector, false, false);

			// Transitions are checked after the action's own update, so they see this frame's
			// results.
			if (activeAction != null) {
				activeAction.Update ();
				activeAction.HandleStateTransition ();
			}
		}

		public void OnHit (Ray bulletRay) {
			// Each hit removes 1 health. With the default initial health of 1, the first hit
			// triggers the ragdoll, and every later hit repeats the ragdoll calls.
			currentHealth -= 1f;
			if (currentHealth <= 0f) {
				RagdollHelper ragdollHelper = GetComponent<RagdollHelper> ();
				if (ragdollHelper) {
					ragdollHelper.EnableRagdollMode (false);
					ragdollHelper.ApplySoldierHitEffect (bulletRay);
				}
			}
		}
	}
}
