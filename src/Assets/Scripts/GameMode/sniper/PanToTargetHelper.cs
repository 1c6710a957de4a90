/*
 * Holds one lazily created, shared record of the sniper camera's automatic pan: whether it runs,
 * its target, whether it is a softboost or hitman pan, and how long the camera has rested on the
 * target. CheckIfFree is true while no pan is active, and the softboost, at-target and shoot
 * queries all report false then. SetIsActive(false) clears everything but MaxTimeUntilShooting,
 * and Destroy drops the instance so the next access builds a fresh one.
 */
using UnityEngine;

namespace tactical.gamemode.sniper
{
	// Shared state of the sniper camera's automatic pan to a target (hitman taps, markers, the auto-aim softboost)
	public class PanToTargetHelper
	{
		private static PanToTargetHelper instance;

		public static PanToTargetHelper Instance
		{
			get
			{
				if (instance == null)
					instance = new PanToTargetHelper();
				return instance;
			}
		}

		public static void Destroy()
		{
			instance = null;
		}

		private bool isActive;
		private bool usedAsSoftboost;
		private bool atTarget;
		private Transform target;

		public bool IsHitmanCamera { get; set; }
		public float TimeUntilShooting { get; set; }
		public float MaxTimeUntilShooting { get; set; } = 1.0f;

		public bool GetIsActive()
		{
			return isActive;
		}

		public void SetIsActive(bool active)
		{
			isActive = active;
			if (!active)
			{
				target = null;
				atTarget = false;
				usedAsSoftboost = false;
				IsHitmanCamera = false;
				TimeUntilShooting = 0.0f;
			}
		}

		public bool IsUsedAsSoftboost()
		{
			return isActive && usedAsSoftboost;
		}

		public void SetUsedAsSoftboost(bool softboost)
		{
			usedAsSoftboost = softboost;
		}

		public Transform GetTarget()
		{
			return target;
		}

		public void SetTarget(Transform newTarget)
		{
			// Setting the same target again keeps the time already counted.
			if (newTarget != target)
			{
				atTarget = false;
				TimeUntilShooting = 0.0f;
			}
			target = newTarget;
		}

		public Vector3 GetTargetPosition()
		{
			return target != null ? target.position : Vector3.zero;
		}

		// Called every frame by the camera while it pans: the time at the target counts up to MaxTimeUntilShooting
		public void SetAtTarget(bool reached)
		{
			atTarget = reached;
			// Worked example: with MaxTimeUntilShooting 1 and deltaTime 0.25, the time goes 0.25,
			// 0.5, 0.75, 1, so ShouldShoot turns true on the fourth frame at the target; one frame
			// away resets it to 0.
			TimeUntilShooting = reached ? Mathf.Min(TimeUntilShooting + Time.deltaTime, MaxTimeUntilShooting) : 0.0f;
		}

		public bool IsAtTarget()
		{
			return isActive && atTarget;
		}

		public bool CheckIfFree()
		{
			return !isActive;
		}

		public bool ShouldShoot()
		{
			return isActive && atTarget && TimeUntilShooting >= MaxTimeUntilShooting;
		}
	}
}
