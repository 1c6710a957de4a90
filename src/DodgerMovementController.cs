/*
 * Move turns the body toward the move direction unless an attack target is set. It then moves the
 * body, by velocity on a non-kinematic rigidbody or otherwise by translation, and feeds the
 * animator. SetAttackTarget switches into aiming, where each Aim call turns toward the target and
 * checks line of sight with a linecast. StopAiming clears the target.
 */
using UnityEngine;

namespace tactical.characters.dodger
{
	// Moves, turns and aims the dodger's body for DodgerController (animator "Forward"/"Turn"/"Aim"/"Attack").
	public class DodgerMovementController : MonoBehaviour
	{
		[SerializeField]
		private float movingTurnSpeed = 360f;

		[SerializeField]
		private float stationaryTurnSpeed = 180f;

		[SerializeField]
		private float aimTurnSpeed = 5f;

		[SerializeField]
		private float stoppedSpeed = 0.5f;

		[SerializeField]
		private Transform aimFromTransform;

		private Animator animatorComponent;

		private Rigidbody rigidbodyComponent;

		private Transform attackTarget;

		private bool isCrouching;

		private void Awake()
		{
			animatorComponent = GetComponent<Animator>();
			rigidbodyComponent = GetComponent<Rigidbody>();
		}

		public void Move(Vector3 move, bool crouch, bool jump)
		{
			isCrouching = crouch;
			Vector3 localMove = transform.InverseTransformDirection(Vector3.ProjectOnPlane(move, Vector3.up));
			// Inputs below this size give no turn at all.
			float turnAmount = localMove.sqrMagnitude > 0.0001f ? Mathf.Atan2(localMove.x, localMove.z) : 0f;
			float forwardAmount = localMove.z;
			if (attackTarget == null)
			{
				// A move behind the body gives a negative forwardAmount, which Clamp01 turns into
				// 0, so it uses the stationary turn speed.
				float turnSpeed = Mathf.Lerp(stationaryTurnSpeed, movingTurnSpeed, Mathf.Clamp01(forwardAmount));
				transform.Rotate(0f, turnAmount * turnSpeed * Time.deltaTime, 0f);
			}
			Vector3 planarMove = new Vector3(move.x, 0f, move.z);
			if (rigidbodyComponent != null && !rigidbodyComponent.isKinematic)
			{
				// The vertical velocity is kept so that gravity and jumps still act; only the
				// horizontal part is set from move, which counts as units per second.
				rigidbodyComponent.velocity = new Vector3(planarMove.x, rigidbodyComponent.velocity.y, planarMove.z);
			}
			else
			{
				transform.position += planarMove * Time.deltaTime;
			}
			if (jump && rigidbodyComponent != null && !rigidbodyComponent.isKinematic)
			{
				// A jump adds 5 upward as an instant velocity change, and only with a
				// non-kinematic rigidbody.
				rigidbodyComponent.AddForce(Vector3.up * 5f, ForceMode.VelocityChange);
			}
			if (animatorComponent != null)
			{
				animatorComponent.SetFloat("Forward", forwardAmount, 0.1f, Time.deltaTime);
				animatorComponent.SetFloat("Turn", turnAmount, 0.1f, Time.deltaTime);
				animatorComponent.SetBool("Crouch", isCrouching);
			}
		}

		public void SetAttackTarget(Transform target)
		{
			attackTarget = target;
			if (animatorComponent != null)
			{
				animatorComponent.SetBool("Aim", target != null);
			}
		}

		public void Aim(ref bool hasTarget, ref bool isBlocked)
		{
			Vector3 velocity = rigidbodyComponent != null ? rigidbodyComponent.velocity : Vector3.zero;
			// isBlocked is set before the target test, so it is updated even when there is no
			// target. It is true when the horizontal speed is at or below stoppedSpeed.
			isBlocked = new Vector3(velocity.x, 0f, velocity.z).magnitude <= stoppedSpeed;
			// An inactive target counts as no target, but attackTarget itself is kept.
			if (attackTarget == null || !attackTarget.gameObject.activeInHierarchy)
			{
				hasTarget = false;
				return;
			}
			Vector3 toTarget = attackTarget.position - transform.position;
			toTarget.y = 0f;
			if (toTarget.sqrMagnitude > 0.0001f)
			{
				// This turns a fraction of the way each call; at aimTurnSpeed 5 and 0.016 s, that
				// is 8% of the remaining angle.
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toTarget), Time.deltaTime * aimTurnSpeed);
			}
			// Without aimFromTransform, the line starts 1.5 units above this object's pivot.
			Vector3 from = aimFromTransform != null ? aimFromTransform.position : transform.position + Vector3.up * 1.5f;
			RaycastHit hit;
			// The target counts as visible when nothing is hit, or when the hit is the target, one
			// of its children or one of its parents, or part of this object's own hierarchy. When
			// Linecast is false, the short-circuit means hit is not read.
			hasTarget = !Physics.Linecast(from, attackTarget.position, out hit) || hit.transform == attackTarget || hit.transform.IsChildOf(attackTarget)
				|| attackTarget.IsChildOf(hit.transform) || hit.transform.IsChildOf(transform);
		}

		public void StartAttacking()
		{
			if (animatorComponent != null)
			{
				animatorComponent.SetBool("Attack", true);
			}
		}

		public void StopAttacking()
		{
			if (animatorComponent != null)
			{
				animatorComponent.SetBool("Attack", false);
			}
		}

		public void StopAiming()
		{
			SetAttackTarget(null);
		}
	}
}
