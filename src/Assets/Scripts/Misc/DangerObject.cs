/*
 * Tracks how fast this object moves and reports a scaled impact velocity. Speed is measured each
 * physics step from the change in position, or taken from a parent rigidbody when physics moves
 * it.
 */
using UnityEngine;

namespace tactical.misc
{
	// An object (vehicle, debris) on the danger layer that knocks characters over when it hits them.
	public class DangerObject : MonoBehaviour
	{
		[SerializeField]
		private float impactVelocityFactor = 1f;

		private Rigidbody rigidbodyComponent;

		private Vector3 lastPosition;

		private Vector3 velocity;

		private void Start()
		{
			rigidbodyComponent = GetComponentInParent<Rigidbody>();
			lastPosition = transform.position;
		}

		private void FixedUpdate()
		{
			// Moving 0.2 units in a 0.02 s step gives 10 units per second.
			velocity = (transform.position - lastPosition) / Time.fixedDeltaTime;
			lastPosition = transform.position;
		}

		public Vector3 GetImpactVelocity()
		{
			Vector3 impactVelocity = velocity;
			if (rigidbodyComponent != null && !rigidbodyComponent.isKinematic)
			{
				impactVelocity = rigidbodyComponent.velocity;
			}
			return impactVelocity * impactVelocityFactor;
		}
	}
}
