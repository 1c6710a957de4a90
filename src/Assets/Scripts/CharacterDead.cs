using UnityEngine;

namespace tactical.characters
{
	// Sits on the root of a ragdoll (dead body); the corpse manager sinks and removes it when there are too many.
	public class CharacterDead : MonoBehaviour
	{
		[SerializeField]
		private float sinkSpeed = 0.5f;

		[SerializeField]
		private float sinkTime = 2f;

		private float sinkTimeLeft = -1f;

		private void Start()
		{
			if (FindObjectOfType<CorpseDisposalManager>() != null)
			{
				CorpseDisposalManager.AddCorpse(this);
			}
		}

		public void StartDisposal()
		{
			foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
			{
				body.isKinematic = true;
			}
			foreach (Collider bodyCollider in GetComponentsInChildren<Collider>())
			{
				bodyCollider.enabled = false;
			}
			sinkTimeLeft = sinkTime;
		}

		private void Update()
		{
			if (sinkTimeLeft < 0f)
			{
				return;
			}
			transform.position += Vector3.down * sinkSpeed * Time.deltaTime;
			sinkTimeLeft -= Time.deltaTime;
			if (sinkTimeLeft <= 0f)
			{
				Destroy(gameObject);
			}
		}
	}
}
