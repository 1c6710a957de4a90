/*
 * Grenade alerts enemies and maxes out its own VehicleHealth damage on its first collision.
 * DelayedShot is a plain record of a position, rotation and timer.
 */
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.objects.vehicles;
using UnityEngine;


namespace tactical.objects.weapons
{
	public class Grenade : MonoBehaviour
	{
		[Tooltip("Range within which characters in scene will be alerted on explosion")]
		[SerializeField]
		private float alertRange = 25.0f;

		private void OnCollisionEnter(Collision collision)
		{
			GameHelpers.AlertTargetsInRange(null, this.transform.position,
				this.alertRange, TeamIdentifier.Team.TEAM_ENEMY);

			// Requires a VehicleHealth on the same object. Passing the largest float as damage
			// exceeds any remaining health.
			VehicleHealth greanadeHealth = this.GetComponent<VehicleHealth>();
			greanadeHealth.TakeDamage(System.Single.MaxValue, default(Vector3));
		}

		void OnDrawGizmosSelected()
		{
			Gizmos.color = new Color(0, 0, 1, 0.25f);
			Gizmos.DrawSphere(this.transform.position, this.alertRange);
		}		
	}

	public class DelayedShot
	{
		public Vector3 position;
		public Quaternion rotation;
		public float timer = 0.0f;
	}
}
