using UnityEngine;

namespace tactical.characters
{
	// Added to the ragdoll bodies of a soldier killed while prone: a stronger gravity keeps the body on the ground.
	public class RigidbodyGravityOverride : MonoBehaviour
	{
		[SerializeField]
		private float gravityMultiplier = 3f;

		private Rigidbody rigidbodyComponent;

		private void Awake()
		{
			rigidbodyComponent = GetComponent<Rigidbody>();
			if (rigidbodyComponent != null)
			{
				rigidbodyComponent.useGravity = false;
			}
		}

		private void FixedUpdate()
		{
			if (rigidbodyComponent != null && !rigidbodyComponent.isKinematic)
			{
				rigidbodyComponent.AddForce(Physics.gravity * gravityMultiplier, ForceMode.Acceleration);
			}
		}
	}
}
