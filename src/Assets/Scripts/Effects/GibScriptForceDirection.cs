/*
 * On start, gives each child rigidbody one impulse of forceDirection times force, 10 by default.
 */
using UnityEngine;

namespace tactical.effects
{
	public class GibScriptForceDirection : MonoBehaviour
	{
		public Vector3 forceDirection;
		[SerializeField]
		private float force = 10.0f;

		void Start()
		{
			foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
				body.AddForce(forceDirection * force, ForceMode.Impulse);
		}
	}
}
