/*
 * Turns a character into a ragdoll once. It stops the Animator and NavMeshAgent, frees every child
 * rigidbody with a push along trajectory, and pins the root body.
 */
using UnityEngine;

namespace tactical.characters.civilian
{
	// Turns a civilian-style character into a ragdoll in place when asked, pushed along the last hit trajectory.
	public class CivilianHelper : MonoBehaviour
	{
		/// <summary>
		/// Set from the inspector; Update clears it and calls EnableRagdoll.
		/// </summary>
		public bool activateRagdoll;

		public Vector3 trajectory;

		[SerializeField]
		private float hitVelocity = 5f;

		public bool IsRagdoll { get; private set; }

		private void Update()
		{
			if (activateRagdoll)
			{
				activateRagdoll = false;
				EnableRagdoll();
			}
		}

		public void EnableRagdoll()
		{
			if (IsRagdoll)
			{
				// Repeat calls do nothing, so the push is applied only once.
				return;
			}
			IsRagdoll = true;
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.enabled = false;
			}
			UnityEngine.AI.NavMeshAgent agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
			if (agent != null)
			{
				agent.enabled = false;
			}
			Rigidbody rootBody = GetComponent<Rigidbody>();
			// A zero trajectory gives no push. Otherwise each limb gains 5 units per second by
			// default.
			Vector3 push = trajectory.normalized * hitVelocity;
			foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
			{
				if (body == rootBody)
				{
					continue;
				}
				body.isKinematic = false;
				body.useGravity = true;
				body.velocity += push;
			}
			if (rootBody != null)
			{
				rootBody.isKinematic = true;
			}
		}
	}
}
