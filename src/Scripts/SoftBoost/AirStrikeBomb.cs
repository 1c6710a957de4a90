/*
 * Drives one air-strike bomb: it snaps over its impact point, stays kinematic for EnableWaitTime
 * seconds, then falls straight down at FallVelocity. On any collision it notifies its
 * AirStrikeBoost, destroys itself through VehicleHealth with a tech-boosted blast radius and
 * removes the object half a second later. The properties must be set before Start runs.
 */
using UnityEngine;
using tactical.objects.vehicles;


namespace tactical.softboost
{
	public class AirStrikeBomb : MonoBehaviour
	{
		float enableWaitTimeLeft;
		Vector3 fallDirection;

		Rigidbody rigidbody;


		public float EnableWaitTime
		{
			get; set;
		}

		public Vector3 ImpactPosition
		{
			get; set;
		}

		public float FallVelocity
		{
			get; set;
		}

		public AirStrikeBoost CallbackReceiver
		{
			get; set;
		}
		
		void Start()
		{
			this.enableWaitTimeLeft = this.EnableWaitTime;
			this.fallDirection = -Vector3.up;
			
			// Only X and Z come from ImpactPosition, so the bomb keeps the height it spawned at.
			this.transform.position = new Vector3(this.ImpactPosition.x, this.transform.position.y, this.ImpactPosition.z);

			this.rigidbody = this.GetComponent<Rigidbody>();
			this.rigidbody.isKinematic = true;
		}
		
		
		void Update() 
		{
			// The clamp at -1 keeps the countdown from falling without bound. Once it reaches
			// zero, the velocity is reapplied every frame, which holds a constant fall speed.
			this.enableWaitTimeLeft = Mathf.Max(-1.0f, this.enableWaitTimeLeft - Time.deltaTime);
			if (this.enableWaitTimeLeft <= 0.0f)
			{
				this.rigidbody.isKinematic = false;
				
				this.rigidbody.velocity = this.fallDirection * this.FallVelocity;
			}
			
		}
		
		void OnCollisionEnter(Collision col)
		{
			this.CallbackReceiver.OnBombHit(this);

			VehicleHealth health = this.GetComponent<VehicleHealth>();
            // Adds the radius increase looked up by the player's air-strike AoE tech level;
            // GetDamageRadius adds the same term to the stored radius.
            health.radiusToDamageOnDeath = health.radiusToDamageOnDeath + TechModifiers.airStrikeAoEIncrease[tactical.gamemode.GamePlayerStats.TechAirStrikeAOE];
			health.TakeDamage(float.MaxValue, default(Vector3));

			GameObject.Destroy(this.gameObject, 0.5f);

		}

		public float GetDamageRadius()
		{
			VehicleHealth health = this.GetComponent<VehicleHealth>();
            return health.radiusToDamageOnDeath + TechModifiers.airStrikeAoEIncrease[tactical.gamemode.GamePlayerStats.TechAirStrikeAOE];
		}
	}
}
