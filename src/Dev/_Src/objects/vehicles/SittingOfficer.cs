/*
 * Watches this object's VehicleHealth each frame. The first time health is zero or below, it sets
 * the animator's Death parameter to 0.5 and hides the objective object.
 */
using UnityEngine;

namespace tactical.objects.vehicles
{
	public class SittingOfficer : MonoBehaviour
	{

		[SerializeField]
		private GameObject objectiveObject;
		[SerializeField]
		private Animator animator;

		private VehicleHealth health;

		private float deathAnim = -1.0f;

		private void Start()
		{

			this.health = this.GetComponent<VehicleHealth>();

		}

		private void Update()
		{

			if (health.health <= 0.0f && deathAnim < 0.0f)
			{

				// deathAnim starts at -1 and gets a value from 0 to 3 here, so it acts as a
				// one-shot flag.
				deathAnim = Random.Range(0.0f, 3.0f);
				this.animator.SetFloat("Death", 0.5f);

				this.objectiveObject.SetActive(false);

			}

		}

	}

}
