/*
 * A civilian that loses health when hit, turns into a ragdoll on death, and otherwise panics and
 * flees from where the shot came from. TakeDamage builds a ray and routes through IsHitBy, which
 * falls through to IsShotAt when the civilian survives. The health, helper and animator components
 * are all optional.
 */
using tactical.gamemode.sniper;
using tactical.misc;
using UnityEngine;

namespace tactical.characters.civilian
{
	// A civilian: takes hits through its body parts, panics and runs away when shots land near it, falls as a ragdoll when killed.
	public class CivilianController : InteractiveObject
	{
		[SerializeField]
		private float fleeDistance = 15f;

		[SerializeField]
		private float ragdollHitVelocity = 10f;

		[SerializeField]
		private float explosionHitVelocity = 25f;

		private CharacterHealth healthComponent;

		private CivilianHelper civilianHelper;

		private Animator animatorComponent;

		private void Start()
		{
			healthComponent = GetComponent<CharacterHealth>();
			civilianHelper = GetComponent<CivilianHelper>();
			animatorComponent = GetComponent<Animator>();
			// Registers as an active target; the death path later deregisters it.
			IsAlive = true;
			GameHelpers.SetTargetActive(this);
		}

		public override void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, Vector3 targetPos, float hitDamage)
		{
			if (!IsAlive)
			{
				return;
			}
			if (healthComponent != null)
			{
				healthComponent.ReduceHealth(hitDamage);
			}
			// Without CharacterHealth, any positive hit kills. With it, death means health has
			// reached zero. Example: health 1 takes a hit of 0.4, leaving 0.6, so the civilian
			// flees; a second hit of 0.7 clamps to 0 and kills.
			if (healthComponent != null ? !healthComponent.IsAlive : hitDamage > 0f)
			{
				IsAlive = false;
				GameHelpers.SetTargetDeactive(this);
				if (civilianHelper != null)
				{
					// Set before EnableRagdoll, because the ragdoll push reads it.
					civilianHelper.trajectory = trajectoryRay.direction;
					civilianHelper.EnableRagdoll();
				}
				// Returns so that a dead civilian never runs the panic logic.
				return;
			}
			IsShotAt(interactiveObject, trajectoryRay.origin);
		}

		public override void TakeDamage(float damage, Vector3 damageSource = default(Vector3))
		{
			// The ray points from damageSource toward this civilian. The default source is the
			// world origin, and no attacker is passed.
			IsHitBy(null, new Ray(damageSource, transform.position - damageSource), transform.position, damage);
		}

		public void HandleReactionToRagdoll(MLSpace.BodyColliderScript bodyColliderScript, Vector3 hitDirection, bool isExplosion)
		{
			// While alive, a limb hit only plays the reaction animation. The velocity push applies
			// only after death.
			if (IsAlive)
			{
				if (animatorComponent != null)
				{
					animatorComponent.SetTrigger("HitReaction");
				}
				return;
			}
			Rigidbody body = bodyColliderScript != null ? bodyColliderScript.GetComponent<Rigidbody>() : null;
			if (body != null)
			{
				body.isKinematic = false;
				// Adds velocity to that limb alone, along the hit direction: 25 for explosions,
				// otherwise 10.
				body.velocity += hitDirection.normalized * (isExplosion ? explosionHitVelocity : ragdollHitVelocity);
			}
		}

		public override void IsShotAt(InteractiveObject interactiveObject, Vector3 dangerPosition)
		{
			if (!IsAlive)
			{
				return;
			}
			if (animatorComponent != null)
			{
				animatorComponent.SetBool("Panic", true);
			}
			UnityEngine.AI.NavMeshAgent agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
			Vector3 away = transform.position - dangerPosition;
			// Flattened so the flight stays horizontal. The size check skips a danger point
			// directly above or at the civilian. Example: at the origin, a shot from (3,5,4) gives
			// away (-3,0,-4) and a destination of (-9,0,-12) with fleeDistance 15.
			away.y = 0f;
			if (agent != null && agent.isActiveAndEnabled && away.sqrMagnitude > 0.0001f)
			{
				agent.SetDestination(transform.position + away.normalized * fleeDistance);
			}
		}
	}
}
