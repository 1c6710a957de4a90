/*
 * Spins the object about a local axis at rotationSpeed degrees per second, independent of frame
 * rate; 360 gives one turn per second.
 */
using UnityEngine;

namespace tactical.misc
{
	public class RotateObject : MonoBehaviour
	{
		[SerializeField]
		private float rotationSpeed = 360.0f;
		[SerializeField]
		private Vector3 rotationAxis = Vector3.forward;

		public float RotationSpeed { get { return rotationSpeed; } set { rotationSpeed = value; } }

		void Update()
		{
			transform.Rotate(rotationAxis, rotationSpeed * Time.deltaTime, Space.Self);
		}
	}
}
