/*
 * Jitters the local position randomly within magnitude for duration seconds, then puts it back.
 */
using UnityEngine;

namespace tactical.misc
{
	public class ShakeObject : MonoBehaviour
	{
		[SerializeField]
		private float duration = 0.3f;
		[SerializeField]
		private float magnitude = 0.1f;

		private float timeLeft;
		private Vector3 restPosition;

		public void Shake()
		{
			// The rest position is captured only when idle, so a new shake during a shake does not
			// store a displaced position.
			if (timeLeft <= 0.0f)
				restPosition = transform.localPosition;
			timeLeft = duration;
		}

		void Update()
		{
			if (timeLeft <= 0.0f)
				return;
			timeLeft -= Time.deltaTime;
			transform.localPosition = timeLeft > 0.0f ? restPosition + Random.insideUnitSphere * magnitude : restPosition;
		}
	}
}
